/*
 * Previous or next house button of the house popup, chosen by isPrevious. A click is forwarded to
 * the family page's previous or next click, and the tooltip names the owner of the house the
 * button leads to, together with the bound input shortcut. The tooltip is refreshed whenever the
 * popup's liveable changes.
 */
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using UnityEngine;
using UnityEngine.InputSystem;
using TPLib;
using TPLib.UI.Tooltips;
using TPLib.UI.Tooltips.TooltipClassInterface;
using Kingdom.Application.Input;
using Kingdom.Run.Town;
using System;

namespace Kingdom.Run.House.HousePopup
{
    public class HousePopupSelectionButton : MonoBehaviour, ITooltipClient, ITooltipSingleWordClient, ITooltipInputShortcutClient
    {
        public event Action OnRefreshTooltip = () => { };

        public bool CanDisplayTooltip()
        {
            // No tooltip is shown without the UILinker singleton, without a linked liveable, or
            // for a castle.
            return TPSingleton<UILinker>.Exist() && TPSingleton<UILinker>.Instance.HousePopup.Liveable != null && !TPSingleton<UILinker>.Instance.HousePopup.IsLiveableCastle;
        }
        public string GetShortCutInputName()
        {
            if(this.houseSelectionActionReference == null)
            {
                // Without a bound action there is no shortcut text.
                return string.Empty;
            }

            return InputMapManager.GetLocalizedDisplayString(this.houseSelectionActionReference);
        }
        public string GetWord()
        {
            // The target index is recomputed on every call, so the name follows the current house.
            // An index of -1 means there is no target house and gives an empty word.
            this.houseIndex = this.isPrevious ? TPSingleton<UILinker>.Instance.HousePopup.GetPreviousHouseIndex() : TPSingleton<UILinker>.Instance.HousePopup.GetNextHouseIndex();

            if(this.houseIndex == -1)
            {
                return string.Empty;
            }

            return House.GetHouseOwnerName(TownManager.Instance.Road.Houses[this.houseIndex]);
        }
        public void OnHouseSelectionClick()
        {
            if(this.isPrevious)
            {
                this.housePopupFamilyPage.OnPreviousClick();
            }
            else
            {
                this.housePopupFamilyPage.OnNextClick();
            }
        }


        private void Start()
        {
            this.tooltipDisplayer.SetTooltipClient(this);
            TPSingleton<UILinker>.Instance.HousePopup.OnLiveableChanged += this.TriggerOnRefreshTooltip;
        }
        private void OnDestroy()
        {
            // The singleton may already be gone when this button is destroyed, and in that case
            // the unsubscribe is skipped.
            if(TPSingleton<UILinker>.Exist())
            {
                TPSingleton<UILinker>.Instance.HousePopup.OnLiveableChanged -= this.TriggerOnRefreshTooltip;
            }
        }


        private void TriggerOnRefreshTooltip()
        {
            this.OnRefreshTooltip.Invoke();
        }

        [SerializeField]
        private InputActionReference houseSelectionActionReference;
        [SerializeField]
        private bool isPrevious;
        [SerializeField]
        private HousePopupFamilyPage housePopupFamilyPage;
        [SerializeField]
        private TPGenericTooltipDisplayer tooltipDisplayer;

        int houseIndex;
    }
}
