/*
 * Groups the display mode, resolution and VSync controls of the graphics options so a single
 * Refresh call updates all three.
 */
using UnityEngine;

namespace Kingdom.Application.Option.OptionPopup
{
    public class OptionGraphicsPanel : MonoBehaviour
    {
        [SerializeField] OptionPopupDisplayMode optionPopupDisplayMode;
        [SerializeField] OptionPopupResolutions optionPopupResolutions;
        [SerializeField] OptionPopupVSync optionPopupVSync;

        /// <summary>
        /// Forwards to each control in turn; all three references must be assigned, since none is
        /// null-checked.
        /// </summary>
        public void Refresh()
        {
            optionPopupDisplayMode.Refresh();
            optionPopupResolutions.Refresh();
            optionPopupVSync.Refresh();
        }
    }
}
