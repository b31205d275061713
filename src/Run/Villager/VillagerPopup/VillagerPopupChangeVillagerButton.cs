/*
 * Previous or next button of the villager popup. Its tooltip names the villager a click would
 * select and the input shortcut bound to the button. Refresh hides the button when there is no
 * other villager to move to, and it reruns when a villager is added to the town.
 */
using System;
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem;
using Kingdom.Application.Input;
using Kingdom.Run.Town;
using TPLib;
using TPLib.Localization;
using TPLib.UI.Tooltips;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using GenericTooltipSystem = Kingdom.Application.Generic.Tooltip.GenericTooltipSystem;

namespace Kingdom.Run.Villager.VillagerPopup
{
    public class VillagerPopupChangeVillagerButton : MonoBehaviour,
        GenericTooltipSystem.TooltipClientInterfaces.ITooltipSingleWordClient,
        GenericTooltipSystem.TooltipClientInterfaces.ITooltipInputShortcutClient
    {
        [SerializeField] Button button = default;
        [SerializeField] bool goToNextVillager = default;
        [SerializeField] InputActionReference inputActionReference = default;
        [SerializeField] TPGenericTooltipDisplayer tooltipDisplayer = default;

        public Button Button => button;

        /// <summary>
        /// Raised after each Refresh; the empty delegate lets it be invoked without a null check.
        /// </summary>
        public event Action OnRefreshTooltip = delegate { };

        public void Refresh()
        {
            // The conditional is evaluated as a whole. If the shown villager is in town, or there
            // is no villager, or the neighbour list is null, the button needs more than one living
            // villager; otherwise it needs more than one neighbour.
            gameObject.SetActive((UILinker.Instance.VillagerPopup.Villager?.IsInTown ?? true) || UILinker.Instance.NeighbourhoodPopup?.ListNeighbourVillagers == null ? TownManager.Instance.VillagerOwner.LivingVillagers.Count > 1 : UILinker.Instance.NeighbourhoodPopup.ListNeighbourVillagers.Count > 1);
            OnRefreshTooltip();
        }

        void Start()
        {
            tooltipDisplayer.SetTooltipClient(this, true);
            // Subscribes only when a TownManager exists.
            if( TownManager.Exist() ) { TownManager.Instance.VillagerOwner.OnVillagerAdded += this.RefreshOnVillagerAdded; }
        }

        void RefreshOnVillagerAdded(Villager villager)
        {
            Refresh();
        }

        public bool CanDisplayTooltip()
        {
            // The tooltip is offered only when the popup exists and holds a villager, which
            // GetWord needs in order to find the current index.
            if (!UILinker.Exist() || UILinker.Instance.VillagerPopup == null)
            {
                return false;
            }

            return UILinker.Instance.VillagerPopup.Villager != null;
        }

        public string GetShortCutInputName()
        {
            return InputMapManager.GetLocalizedDisplayString(inputActionReference);
        }
        public string GetWord()
        {
            // Repeats the popup's wraparound so the label names the villager a click would select.
            // With 3 villagers and the current one at index 2, the next button names index 0 and
            // the previous button names index 1.
            var villagers = UILinker.Instance.VillagerPopup.GetVillagerList();
            var newIndex = UILinker.Instance.VillagerPopup.GetCurrentVillagerIndex();
            if (this.goToNextVillager) {
                newIndex++;
                if (newIndex >= villagers.Count) { newIndex = 0; }
            } else {
                newIndex--;
                if (newIndex < 0) { newIndex = villagers.Count - 1; }
            }

            return Localizer.Format("VillagerPopup_ChangeVillagerButton_Label",
                villagers[newIndex].Identity.FullName);
        }
    }
}
