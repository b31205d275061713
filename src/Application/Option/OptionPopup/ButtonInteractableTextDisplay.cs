/*
 * Switches a TextMeshPro label between two colours, taken from DataColor assets through their
 * _Color value, to mirror whether a linked Button is interactable, or a linked CanvasGroup when
 * useCanvasGroup is set. Replacing a link through its Change method refreshes at once. Later
 * changes to the source's interactable flag appear only when Refresh is called again.
 */
using TMPro;
using TPLib;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Application.Option.OptionPopup
{
    public class ButtonInteractableTextDisplay : MonoBehaviour
    {
        #region Variables
        // Start variables serialized
        [SerializeField] DataColor buttonEnabledTextColor = null;
        [SerializeField] DataColor buttonDisabledTextColor = null;
        [SerializeField] TextMeshProUGUI buttonText = null;
        [SerializeField] Button linkedButton = null;
        /// <summary>
        /// When true only linkedCanvasGroup is consulted; when false only linkedButton; the unused
        /// link has no effect.
        /// </summary>
        [SerializeField] bool useCanvasGroup = false;
        [SerializeField] CanvasGroup linkedCanvasGroup = null;
        // End variables serialized
        #endregion

        #region Methods
        public void ChangeLinkedCanvasGroup(CanvasGroup newCanvasGroup)
        {
            // Setting the same group again skips the refresh.
            if (linkedCanvasGroup != newCanvasGroup)
            {
                linkedCanvasGroup = newCanvasGroup;
                Refresh();
            }
        }

        public void ChangeLinkedButton(Button newButton)
        {
            if (linkedButton != newButton)
            {
                linkedButton = newButton;
                Refresh();
            }
        }

        public void Refresh()
        {
            RefreshState();
        }
        #endregion

        #region Utils methods
        protected void RefreshState()
        {
            if (!useCanvasGroup)
            {
                // A missing source leaves the text colour untouched rather than forcing either
                // colour.
                if (linkedButton != null)
                {
                    buttonText.color = linkedButton.interactable ? buttonEnabledTextColor._Color : buttonDisabledTextColor._Color;
                }
            }
            else
            {
                if (linkedCanvasGroup != null)
                {
                    buttonText.color = linkedCanvasGroup.interactable ? buttonEnabledTextColor._Color : buttonDisabledTextColor._Color;
                }
            }
        }
        #endregion
    }
}
