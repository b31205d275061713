/*
 * Swaps an Image's sprite between an enabled and a disabled sprite to mirror whether a linked
 * Button is interactable, or a linked CanvasGroup when useCanvasGroup is set. Replacing either
 * link through its Change method refreshes the sprite at once. Nothing here polls the source, so
 * later changes to its interactable flag show only after Refresh is called.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Application.Option.OptionPopup
{
    public class ButtonInteractableImageDisplay : MonoBehaviour
    {
        #region Variables
        // Start variables serialized
        [SerializeField] protected Sprite enabledButtonSprite;
        [SerializeField] protected Sprite disabledButtonSprite;
        [SerializeField] protected Image buttonImg;
        [SerializeField] protected Button linkedButton;
        /// <summary>
        /// Chooses which source drives the sprite: when true only linkedCanvasGroup is read, when
        /// false only linkedButton, and the other link is ignored.
        /// </summary>
        [SerializeField] protected bool useCanvasGroup = false;
        [SerializeField] protected CanvasGroup linkedCanvasGroup;
        // End variables serialized
        #endregion

        #region Methods
        public void ChangeLinkedCanvasGroup(CanvasGroup newCanvasGroup)
        {
            // Refreshes only when the reference actually changes, so passing the current group
            // again does nothing.
            if(linkedCanvasGroup != newCanvasGroup)
            {
                linkedCanvasGroup = newCanvasGroup;
                Refresh();
            }
        }

        public void ChangeLinkedButton(Button newButton)
        {
            if(linkedButton != newButton)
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
            if(!useCanvasGroup)
            {
                // With no linked source the image keeps whatever sprite it already shows.
                if (linkedButton != null)
                {
                    buttonImg.sprite = linkedButton.interactable ? enabledButtonSprite : disabledButtonSprite;
                }
            }
            else
            {
                if( linkedCanvasGroup != null)
                {
                    buttonImg.sprite = linkedCanvasGroup.interactable ? enabledButtonSprite : disabledButtonSprite;
                }
            }
        }
        #endregion
    }
}
