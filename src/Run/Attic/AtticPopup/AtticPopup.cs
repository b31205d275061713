/*
 * Attic popup with nothing to refresh; each Open runs the base Popup logic and then, if one is
 * assigned, asks its font-localization parent to refresh its children.
 */
using Kingdom.Application.Generic.Popup;
using TPLib.Localization;
using TPLib.Localization.Fonts;
using UnityEngine;

namespace Kingdom.Run.Attic.AtticPopup
{
    public class AtticPopup : Popup
    {
        [SerializeField] SimpleFontLocalizedParent simpleFontLocalizedParent;

        public override void Refresh() { }

        public override void Open()
        {
            base.Open();
            simpleFontLocalizedParent?.RefreshChildren();
        }
    }
}
