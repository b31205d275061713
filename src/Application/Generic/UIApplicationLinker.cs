/*
 * Keeps inspector references to the confirmation popup and the option popup and exposes them
 * read-only on a TPSingleton subclass.
 */
using Kingdom.Application.Generic.Popup;
using Kingdom.Application.Option.OptionPopup;
using TPLib;
using UnityEngine;

namespace Kingdom.Application.Generic
{
    public class UIApplicationLinker : TPSingleton<UIApplicationLinker>
    {
        [SerializeField] ConfirmationPopup confirmationPopup = null;
        [SerializeField] OptionPopup optionPopup = null;

        public ConfirmationPopup ConfirmationPopup
        {
            get { return confirmationPopup; }
        }
        public OptionPopup OptionPopup
        {
            get { return optionPopup; }
        }
    }
}
