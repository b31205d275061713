/*
 * Base for the popup's tabs. Show enables the tab's raycaster and refreshes localized fonts, Hide
 * disables the raycaster so a hidden tab takes no input, and close requests go to the dating popup
 * through UILinker.
 */
using Kingdom.Application.Generic;
using TPLib;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;
using TPLib.Localization.Fonts;

namespace Kingdom.Run.Couple.DatingPopup
{
    public class DatingPopupTab : SerializedMonoBehaviour
    {
        [SerializeField] private GraphicRaycaster tabRaycaster = default;
        [SerializeField] private SimpleFontLocalizedParent simpleFontLocalizedParent = default;

        protected GraphicRaycaster TabRaycaster => tabRaycaster;

        public virtual void Hide()
        {
            tabRaycaster.enabled = false;
        }

        public virtual void OnCloseClick()
        {
            TPSingleton<UILinker>.Instance.DatingPopup.Close();
        }

        /// <summary>
        /// Empty hook for subclasses; the tabs group calls it on every tab.
        /// </summary>
        public virtual void Refresh()
        { }

        public virtual void Show()
        {
            tabRaycaster.enabled = true;
            simpleFontLocalizedParent?.RefreshChildren();
        }
    }
}
