// Stand-in for the Unity engine (UnityEngine.UI): layout groups, Mask, GraphicRaycaster and LayoutRebuilder as components keeping their settings; no layout is computed, since nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();

        public RectOffset padding
        {
            get => m_Padding;
            set => m_Padding = value;
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup { }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class GridLayoutGroup : LayoutGroup { }

    public class Mask : UIBehaviour { }

    public class GraphicRaycaster : BaseRaycaster { }

    public static class LayoutRebuilder
    {
        /// <summary>Layout positions are what the callers set: there is no layout pass to run.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
