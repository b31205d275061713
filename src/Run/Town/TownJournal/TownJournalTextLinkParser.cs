/*
 * Highlights the link under the pointer in a TextMeshPro text and forwards clicks on a link to the
 * town journal's link-action handler. Pointer enter and exit set a hovered flag, remember the
 * camera and register or unregister this component as the HUD's CurrentHoveredTextLinkParser.
 * UpdateHoveredTextLink runs the hit test against Input.mousePosition each time it is invoked;
 * nothing in this class calls it. Before a link is recolored, a copy of its mesh's vertex colors
 * is stored under the link index, and removing the highlight reads the colors back from that copy,
 * so a highlight must always precede its restore. After the text changes, the two reset methods
 * drop the stored index and colors and re-register at the end of the frame.
 */
namespace Kingdom.Run.Town.TownJournal
{
    using Kingdom.Application.Generic;
    using System.Collections;
    using System.Collections.Generic;
    using TMPro;
    using TPLib;
    using UnityEngine;
    using UnityEngine.EventSystems;

    public class TownJournalTextLinkParser : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField]
        private bool changeLinkColorOnHover = true;
        [SerializeField]
        private TextMeshProUGUI text;
        [SerializeField]
        private DataColor hoveredLinkColor;

        /// <summary>
        /// True from pointer enter until pointer exit or disable, and only set when
        /// changeLinkColorOnHover is on; the per-call hit test runs only while it is true.
        /// </summary>
        private bool textHovered;

        /// <summary>
        /// Captured from the enter event because UpdateHoveredTextLink has no event data of its own
        /// to take a camera from.
        /// </summary>
        private UnityEngine.Camera linkedCamera;

        /// <summary>
        /// Link indices index text.textInfo.linkInfo; -1 means no link. lastHoveredLinkIndex is the
        /// link currently drawn in the hover color.
        /// </summary>
        private int hoveredLinkIndex = -1;
        private int lastHoveredLinkIndex = -1;

        /// <summary>
        /// Per link index, a snapshot of a mesh's whole colors32 array taken just before the first
        /// recolor; the entry is removed once the link is restored.
        /// </summary>
        private Dictionary<int, Color32[]> storedLinksOriginalColors = new Dictionary<int, Color32[]>();

        #region Public Methods
        public void OnPointerClick(PointerEventData eventData)
        {
            // Clicks do nothing while the HUD reports that text links cannot be clicked.
            if(!TPSingleton<UILinker>.Instance.TownJournalHUD.CanClickOnTextLinks)
            {
                return;
            }

            // Returns -1 when no link lies under the click position.
            int linkIndex = TMP_TextUtilities.FindIntersectingLink(text, eventData.position, eventData.pressEventCamera);
            
            if (linkIndex != -1)
            {
                TMP_LinkInfo linkInfo = text.textInfo.linkInfo[linkIndex];

                // The link ID is the ID written in the link markup; the journal owner is passed so
                // the handler can act on it.
                TPSingleton<TownManager>.Instance.TownJournalOwner.TextLinkItems.TryToTriggerLinkAction(linkInfo.GetLinkID(), TPSingleton<TownManager>.Instance.TownJournalOwner);
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if(!changeLinkColorOnHover)
            {
                return;
            }

            SetTextHovered(true);

            // Needed later by UpdateHoveredTextLink, which tests Input.mousePosition with this
            // camera.
            linkedCamera = eventData.enterEventCamera;

            TPSingleton<UILinker>.Instance.TownJournalHUD.CurrentHoveredTextLinkParser = this;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (!changeLinkColorOnHover)
            {
                return;
            }

            SetTextHovered(false);

            // Unregisters unconditionally, even if another parser registered itself in between.
            TPSingleton<UILinker>.Instance.TownJournalHUD.CurrentHoveredTextLinkParser = null;
        }

        public void UpdateHoveredTextLink()
        {
            if (!changeLinkColorOnHover)
            {
                return;
            }

            if (textHovered)
            {
                // Re-queried on each call, so the highlight follows the mouse only as often as
                // this method is invoked.
                hoveredLinkIndex = TMP_TextUtilities.FindIntersectingLink(text, Input.mousePosition, linkedCamera);

                //The mouse move links, no longer hovers the last one.
                if (lastHoveredLinkIndex != -1 
                    && lastHoveredLinkIndex != hoveredLinkIndex)
                {
                    SetCurrentLinkHighlighted(false, lastHoveredLinkIndex);
                }

                //The mouse moved on a new link
                if (hoveredLinkIndex != lastHoveredLinkIndex)
                {
                    // Example: moving from link 2 to link 5 restores 2, records 5 and highlights
                    // 5; then moving onto plain text restores 5, records -1 and highlights
                    // nothing. Staying on link 5 changes nothing, so colors are not snapshotted
                    // twice.
                    lastHoveredLinkIndex = hoveredLinkIndex;

                    if (hoveredLinkIndex != -1)
                    {
                        SetCurrentLinkHighlighted(true, hoveredLinkIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Acts only when the text is hovered with a link highlighted; otherwise there is no
        /// highlight state to reset.
        /// </summary>
        public void CheckAfterTextContentChanged()
        {
            if(!textHovered || lastHoveredLinkIndex == -1)
            {
                return;
            }

            // The index and snapshots are dropped without recoloring, so no stored colors from
            // before the change are written back into the text's vertex colors.
            lastHoveredLinkIndex = -1;
            storedLinksOriginalColors.Clear();
            // Unregistered here and registered again by the coroutine at the end of the frame.
            TPSingleton<UILinker>.Instance.TownJournalHUD.CurrentHoveredTextLinkParser = null;

            StartCoroutine(WaitToUpdateHoveredLink());
        }

        /// <summary>
        /// Same reset as CheckAfterTextContentChanged, but runs even when nothing is hovered or
        /// highlighted.
        /// </summary>
        public void ForceAfterTextContentChanged()
        {
            lastHoveredLinkIndex = -1;
            storedLinksOriginalColors.Clear();
            TPSingleton<UILinker>.Instance.TownJournalHUD.CurrentHoveredTextLinkParser = null;

            StartCoroutine(WaitToUpdateHoveredLink());
        }

        /// <summary>
        /// After the frame ends, this parser re-registers only if the pointer is still over the
        /// text and no link has been highlighted since the reset.
        /// </summary>
        protected IEnumerator WaitToUpdateHoveredLink()
        {
            yield return new WaitForEndOfFrame();

            if (textHovered && lastHoveredLinkIndex == -1)
            {
                TPSingleton<UILinker>.Instance.TownJournalHUD.CurrentHoveredTextLinkParser = this;
            }
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// The array is copied element by element so later in-place recoloring does not alter the
        /// snapshot. Only the first snapshot per link is kept: later characters of the same link
        /// pass an array already partly recolored, and those are ignored.
        /// </summary>
        protected void AddLinkStoredColor(int linkIndex, Color32[] vertexColors)
        {
            Color32[] storedVertexColors = new Color32[vertexColors.Length];

            for (int i = 0; i < vertexColors.Length; i++)
            {
                storedVertexColors[i] = vertexColors[i];
            }

            if (!storedLinksOriginalColors.ContainsKey(linkIndex))
            {
                storedLinksOriginalColors.Add(linkIndex, storedVertexColors);
            }
        }

        /// <summary>
        /// Each visible glyph is a quad of four vertices starting at its vertexIndex; for example,
        /// vertexIndex 8 recolors vertices 8 to 11.
        /// </summary>
        protected void ChangeLinkVerticesColor(int linkIndex, int startingVertexIndex, Color32[] vertexColors, bool mustHighlight)
        {
            int endVertexIndex = startingVertexIndex + 4;

            for (int i = startingVertexIndex; i < endVertexIndex; i++)
            {
                vertexColors[i] = ChangeLinkVertexColor(linkIndex, i, vertexColors[i], mustHighlight);
            }
        }

        /// <summary>
        /// Highlighting returns the configured hover color. Restoring returns the snapshot color at
        /// the same vertex index; if no snapshot exists or it is too short, a warning is logged and
        /// opaque black is returned.
        /// </summary>
        protected Color32 ChangeLinkVertexColor(int linkIndex, int vertexIndex, Color32 color, bool mustHighlight)
        {
            if (mustHighlight)
            {
                return hoveredLinkColor._Color;
            }

            // Else, return the link stored color
            if (storedLinksOriginalColors.ContainsKey(linkIndex)
                && storedLinksOriginalColors[linkIndex].Length > vertexIndex)
            {
                return storedLinksOriginalColors[linkIndex][vertexIndex];
            }

            Debug.LogWarning("Trying to return a link to original color, stored color not found !");

            return new Color32(0, 0, 0, 255);
        }

        /// <summary>
        /// Removing the snapshot after a restore makes the next highlight of this link take a fresh
        /// copy of the current colors.
        /// </summary>
        protected void ClearLinkStoredColor(int linkIndex)
        {
            if (storedLinksOriginalColors.ContainsKey(linkIndex))
            {
                storedLinksOriginalColors.Remove(linkIndex);
            }
        }

        /// <summary>
        /// Scales red, green and blue and keeps alpha; the byte cast truncates fractions, e.g.
        /// (200, 101, 50) with 0.5 becomes (100, 50, 25).
        /// </summary>
        protected Color32 MultiplyColor32RGB(Color32 color, float multiplier)
        {
            float red = color.r * multiplier;
            float green = color.g * multiplier;
            float blue = color.b * multiplier;

            return new Color32((byte)red, (byte)green, (byte)blue, color.a);
        }

        protected void SetCurrentLinkHighlighted(bool mustHighlight, int linkIndex)
        {
            // -1 means no link, so there is nothing to recolor.
            if (linkIndex == -1)
            {
                return;
            }

            TMP_LinkInfo linkInfo = text.textInfo.linkInfo[linkIndex];

            int startCharacterIndex = linkInfo.linkTextfirstCharacterIndex;
            // End index is exclusive: a link starting at character 10 with length 4 covers
            // characters 10 to 13.
            int endCharacterIndex = startCharacterIndex + linkInfo.linkTextLength;

            int currentMaterialIndex = 0;
            int newVertexIndex = 0;

            Color32[] vertexColors = null;

            // Iterate through each character of the link text
            for (int i = startCharacterIndex; i < endCharacterIndex; i++)
            {
                // A character's vertices live in the mesh of its material, so the color array is
                // looked up per character and edited in place.
                currentMaterialIndex = text.textInfo.characterInfo[i].materialReferenceIndex;
                newVertexIndex = text.textInfo.characterInfo[i].vertexIndex;

                vertexColors = text.textInfo.meshInfo[currentMaterialIndex].colors32;

                if (text.textInfo.characterInfo[i].character != ' ') //Empty space has no vertex
                {
                    if (mustHighlight)
                    {
                        // Taken before this character's quad is recolored, so the first
                        // character's call captures the pre-highlight colors.
                        AddLinkStoredColor(linkIndex, vertexColors);
                    }

                    ChangeLinkVerticesColor(linkIndex, newVertexIndex, vertexColors, mustHighlight);
                }
            }

            // Pushes the edited colors to the rendered mesh; without it the in-place changes would
            // not show.
            text.UpdateVertexData(TMP_VertexDataUpdateFlags.All);

            // If not hovered, we clear the storage.
            if (!mustHighlight)
            {
                ClearLinkStoredColor(linkIndex);
            }
        }

        /// <summary>
        /// Leaving the text removes the current highlight and forgets the link, so re-entering
        /// starts from no hovered link.
        /// </summary>
        protected void SetTextHovered(bool isHovered)
        {
            textHovered = isHovered;
            
            // If we quit hover the text - Clear last hovered link event is nothing was clicked
            if(!isHovered && lastHoveredLinkIndex != -1)
            {
                SetCurrentLinkHighlighted(false, lastHoveredLinkIndex);
                lastHoveredLinkIndex = -1;
            }
        }
        #endregion

        #region Unity Methods
        /// <summary>
        /// Disabling resets the hover flag and removes any highlight; the HUD registration is not
        /// changed here.
        /// </summary>
        protected void OnDisable()
        {
            if(!changeLinkColorOnHover)
            {
                return;
            }

            SetTextHovered(false);
        }
        #endregion
    }
}
