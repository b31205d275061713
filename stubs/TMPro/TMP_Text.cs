// Stand-in for the TextMeshPro plug-in (TMPro.TMP_Text, TextMeshProUGUI, TMP_FontAsset): text components that keep their settings; nothing is drawn.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// Keeps the text settings and lays the text out on a fixed grid so that textInfo and link
    /// lookups have answers; setting text, color, fontSize or margin drops the cached textInfo,
    /// which the next read rebuilds through ForceMeshUpdate.
    /// </summary>
    [System.Flags]
    public enum TMP_VertexDataUpdateFlags
    {
        /// <summary>
        /// Only All is declared here, while TextMesh Pro also names the single vertex parts, such
        /// as Colors32.
        /// </summary>
        All = 255,
    }

    public class TMP_FontAsset : ScriptableObject
    {
    }

    /// <summary>
    /// Base of the text components. The text is laid out on a plain grid (every character
    /// fontSize/2 wide, lines 1.2 fontSize high, wrapped to the rect's width less the margins)
    /// to answer the computed members: textInfo and the links under a point.
    /// </summary>
    public abstract class TMP_Text : MaskableGraphic
    {
        internal const float CharacterWidthRatio = 0.5f;
        internal const float LineHeightRatio = 1.2f;

        private static readonly Regex TagRegex = new Regex("<(/?)([a-zA-Z-]+|#[0-9a-fA-F]{3,8})(?:=\"?([^\">]*)\"?)?[^>]*>");

        [SerializeField] protected string m_text = string.Empty;
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected TMP_FontAsset m_fontAsset;
        [SerializeField] protected Material m_sharedMaterial;
        [SerializeField] protected float m_fontSizeMax = 72f;
        [SerializeField] protected Vector4 m_margin;

        private TMP_TextInfo m_textInfo;

        public virtual string text
        {
            get => m_text;
            set
            {
                m_text = value;
                m_textInfo = null;
            }
        }

        public override Color color
        {
            get => base.color;
            set
            {
                base.color = value;
                m_textInfo = null;
            }
        }

        public float fontSize
        {
            get => m_fontSize;
            set
            {
                m_fontSize = value;
                m_textInfo = null;
            }
        }

        public TMP_FontAsset font
        {
            get => m_fontAsset;
            set => m_fontAsset = value;
        }

        /// <summary>The material the text is drawn with.</summary>
        public virtual Material fontMaterial
        {
            // In TextMesh Pro, reading fontMaterial makes an instance copy of the shared material;
            // here both properties use one field, so setting either changes the other.
            get => m_sharedMaterial;
            set => m_sharedMaterial = value;
        }

        public virtual Material fontSharedMaterial
        {
            get => m_sharedMaterial;
            set => m_sharedMaterial = value;
        }

        /// <summary>Largest size auto-sizing may use.</summary>
        public float fontSizeMax
        {
            get => m_fontSizeMax;
            set => m_fontSizeMax = value;
        }

        /// <summary>Space kept free inside the rect: left, top, right, bottom.</summary>
        public virtual Vector4 margin
        {
            get => m_margin;
            set
            {
                m_margin = value;
                m_textInfo = null;
            }
        }

        /// <summary>Characters, links and vertex colours of the current text (rebuilt after a change).</summary>
        public TMP_TextInfo textInfo
        {
            get
            {
                if (m_textInfo == null)
                    ForceMeshUpdate();
                return m_textInfo;
            }
        }

        /// <summary>Rebuilds textInfo from the current text.</summary>
        public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
        {
            m_textInfo = Parse();
        }

        /// <summary>Hands the edited vertex data to the renderer: nothing is drawn here, the data stays in textInfo.</summary>
        public void UpdateVertexData(TMP_VertexDataUpdateFlags flags)
        {
        }

        private TMP_TextInfo Parse()
        {
            var info = new TMP_TextInfo();
            var characters = new List<TMP_CharacterInfo>();
            var links = new List<TMP_LinkInfo>();
            int openLink = -1;
            float maxWidth = rectTransform != null ? rectTransform.rect.width - m_margin.x - m_margin.z : 0f;
            float characterWidth = m_fontSize * CharacterWidthRatio;
            int line = 0;
            int column = 0;
            int vertexCount = 0;

            int position = 0;
            string source = m_text ?? string.Empty;
            while (position < source.Length)
            {
                Match tag = TagRegex.Match(source, position);
                if (tag.Success && tag.Index == position)
                {
                    // Only link and br tags affect the result; every other tag matching the
                    // pattern is skipped with no effect, while TextMesh Pro applies such tags to
                    // the layout.
                    string name = tag.Groups[2].Value.ToLowerInvariant();
                    if (name == "link")
                    {
                        if (tag.Groups[1].Value == "/")
                        {
                            if (openLink != -1)
                            {
                                TMP_LinkInfo closed = links[openLink];
                                closed.linkTextLength = characters.Count - closed.linkTextfirstCharacterIndex;
                                links[openLink] = closed;
                                openLink = -1;
                            }
                        }
                        else
                        {
                            links.Add(new TMP_LinkInfo { linkId = tag.Groups[3].Value, linkTextfirstCharacterIndex = characters.Count });
                            openLink = links.Count - 1;
                        }
                    }
                    else if (name == "br")
                    {
                        line++;
                        column = 0;
                    }
                    position += tag.Length;
                    continue;
                }

                char c = source[position++];
                if (c == '\n')
                {
                    line++;
                    column = 0;
                    continue;
                }
                if (maxWidth > 0f && column > 0 && (column + 1) * characterWidth > maxWidth)
                {
                    line++;
                    column = 0;
                }
                bool visible = !char.IsWhiteSpace(c);
                characters.Add(new TMP_CharacterInfo
                {
                    character = c,
                    lineNumber = line,
                    columnNumber = column,
                    materialReferenceIndex = 0,
                    vertexIndex = visible ? vertexCount : 0,
                });
                if (visible)
                    vertexCount += 4;
                column++;
            }
            if (openLink != -1)
            {
                TMP_LinkInfo unclosed = links[openLink];
                unclosed.linkTextLength = characters.Count - unclosed.linkTextfirstCharacterIndex;
                links[openLink] = unclosed;
            }

            info.characterInfo = characters.ToArray();
            info.linkInfo = links.ToArray();
            info.linkCount = links.Count;
            var colors = new Color32[vertexCount];
            Color32 vertexColor = color;
            for (int i = 0; i < colors.Length; i++)
                colors[i] = vertexColor;
            info.meshInfo = new[] { new TMP_MeshInfo { colors32 = colors } };
            return info;
        }
    }

    /// <summary>The text component of UI canvases.</summary>
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
