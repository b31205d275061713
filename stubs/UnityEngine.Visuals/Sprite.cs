// Stand-in for the Unity engine (UnityEngine.Sprite, Texture, Texture2D, RenderTexture, Material): image and look assets as named data with their sizes; no pixels are kept.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        public Rect rect { get; private set; }

        /// <summary>A sprite cut from <paramref name="rect"/> of the texture (pivot and scale only matter to drawing).</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite { rect = rect };
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public sealed class Texture2D : Texture { }

    public sealed class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
        }

        /// <summary>A new texture with the size and depth of <paramref name="textureToCopy"/>.</summary>
        public RenderTexture(RenderTexture textureToCopy) : this(textureToCopy.width, textureToCopy.height, textureToCopy.depth) { }

        public int depth { get; set; }

        /// <summary>Frees the texture's pixels on the graphics card; the stand-in holds none.</summary>
        public void Release() { }
    }

    public class Material : Object { }
}
