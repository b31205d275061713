// Stand-in for the TextMeshPro plug-in (TMPro.TMP_TextInfo, TMP_CharacterInfo, TMP_LinkInfo, TMP_MeshInfo, TMP_TextUtilities): what a text holds once parsed.
using UnityEngine;

namespace TMPro
{
    public class TMP_TextInfo
    {
        public int linkCount;
        public TMP_CharacterInfo[] characterInfo;
        public TMP_LinkInfo[] linkInfo;
        public TMP_MeshInfo[] meshInfo;
    }

    public struct TMP_CharacterInfo
    {
        public char character;
        public int lineNumber;
        public int columnNumber;
        public int materialReferenceIndex;
        /// <summary>Index of the first of the character's four vertices in its mesh.</summary>
        public int vertexIndex;
    }

    public struct TMP_LinkInfo
    {
        internal string linkId;
        public int linkTextfirstCharacterIndex;
        public int linkTextLength;

        public string GetLinkID() => linkId;
    }

    public struct TMP_MeshInfo
    {
        public Color32[] colors32;
    }

    public static class TMP_TextUtilities
    {
        /// <summary>
        /// Index of the link whose characters lie under the screen position, or -1. Character
        /// boxes come from the text's grid layout, from the top left corner of its rect inside the margins.
        /// </summary>
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            RectTransform rectTransform = text.rectTransform;
            if (rectTransform == null
                || !RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, position, camera, out Vector2 local))
                return -1;

            TMP_TextInfo info = text.textInfo;
            Rect rect = rectTransform.rect;
            float width = text.fontSize * TMP_Text.CharacterWidthRatio;
            float height = text.fontSize * TMP_Text.LineHeightRatio;
            for (int link = 0; link < info.linkCount; link++)
            {
                TMP_LinkInfo linkInfo = info.linkInfo[link];
                for (int i = linkInfo.linkTextfirstCharacterIndex; i < linkInfo.linkTextfirstCharacterIndex + linkInfo.linkTextLength; i++)
                {
                    TMP_CharacterInfo character = info.characterInfo[i];
                    float left = rect.xMin + text.margin.x + character.columnNumber * width;
                    float top = rect.yMax - text.margin.y - character.lineNumber * height;
                    if (local.x >= left && local.x < left + width && local.y <= top && local.y > top - height)
                        return link;
                }
            }
            return -1;
        }
    }
}
