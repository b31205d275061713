/*
 * Shows a tooltip with a title and a description, both given as localization keys. SetContent only
 * stores the two keys, and RefreshContent later resolves each one through the localizer and writes
 * it into its text field.
 */
using TMPro;
using TPLib.Localization;
using TPLib.UI;
using UnityEngine;

namespace Kingdom.Application.Generic.Tooltip
{
    /// <summary>
    /// Title / Desc tooltip representation in view 
    /// </summary>
    public class GenericTitledTooltip : TooltipBase
    {
        [SerializeField]
        private TextMeshProUGUI titleText;
        [SerializeField]
        private TextMeshProUGUI descriptionText;
        
        private string descriptionLocaKey;
        private string titleLocaKey;

        /// <summary>
        /// Null when the follow element is missing or is not a DirectedFollowElement, because the
        /// cast uses as.
        /// </summary>
        public DirectedFollowElement DirectedFollowElement => FollowElement as DirectedFollowElement;

        public void SetContent(string titleKey ,string descriptionKey)
        {
            titleLocaKey = titleKey;
            descriptionLocaKey = descriptionKey;
        }

        protected override bool CanBeDisplayed()
        {
            return true;
        }

        protected override void RefreshContent()
        {
            titleText.text = Localizer.Get(titleLocaKey);
            descriptionText.text = Localizer.Get(descriptionLocaKey);
        }
    }
}
