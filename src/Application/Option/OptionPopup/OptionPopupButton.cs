/*
 * Click handler that opens the shared options popup through the UI linker and refreshes its
 * panels.
 */
using Kingdom.Application.Generic;
using UnityEngine;

namespace Kingdom.Application.Option.OptionPopup
{
    public class OptionPopupButton : MonoBehaviour
    {
        public void OnOptionButtonClick()
        {
            TPLib.TPSingleton<UIApplicationLinker>.Instance.OptionPopup.Open();
            TPLib.TPSingleton<UIApplicationLinker>.Instance.OptionPopup.Refresh();
        }
    }
}
