/*
 * One pooled text line of the relation info list: its owner sets the text, and shows or hides the
 * line by activating or deactivating its game object.
 */
using Kingdom.Application.Localisation.TextFormatting;
using Sirenix.OdinInspector;
using TMPro;
using TPLib;
using TPLib.Localization;
using UnityEngine;

namespace Kingdom.Run.Couple.DatingPopup.Meeting
{
    public class DatingPopupRelationInfosLine : SerializedMonoBehaviour
    {
        #region Public Methods
        /// <summary>
        /// Replaces the text; it does not change whether the line is visible.
        /// </summary>
        public void ChangeText(string newText)
        {
            lineText.text = newText;
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }
        #endregion Public Methods

        #region Private Fields
        [SerializeField] private TextMeshProUGUI lineText;
        #endregion Private Fields
    }
}
