/*
 * Shows the service value a worker slot contributes as a rich-text line: a signed number, a
 * service sprite and the localized service name. ChangeServiceAmount stores the effect and moves
 * Refresh onto the OnValueChanged event of the first service it targets, looked up in the town's
 * services. ChangeWorkerSlot hooks Refresh to the slot's gauge completion and, for buildings with
 * conditions, to can-produce changes; it also hooks AddVillagerEvent to villager changes. All of
 * these end in AdaptServiceValue, which reads this slot's sub-source amount from the service.
 */
using TPLib;
using TPLib.Localization;
using UnityEngine;
using TMPro;
using Kingdom.Run.Building.Building_Production;
using Kingdom.Run.Building.BuildingIllegal;
using Kingdom.Run.Building.BuildingProduction;
using Kingdom.Run.Building.Castle;
using Kingdom.Run.Service;
using Kingdom.Run.Stat;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;

namespace Kingdom.Run.Building.BuildingPopup
{
    public class WorkerSlotServiceDisplay : MonoBehaviour
    {
        /// <summary>
        /// Only the first targeted service of this effect is watched and displayed.
        /// </summary>
        public ICanAffectService ServiceEffect { get; private set; }
        public WorkerSlot WorkerSlot { get; private set; }
        [SerializeField] private TextMeshProUGUI serviceValueText;
        private Villager.Villager villager;

        public void ChangeServiceAmount(ICanAffectService newServiceEffect)
        {
            if (newServiceEffect == ServiceEffect) return;
            // Unsubscribes from the old effect's service before replacing it; an id with no
            // matching service in the town is skipped.
            if (ServiceEffect != null)
            {
                Service.Service s = TownManager.Instance.ServicesOwner.GetServiceById(ServiceEffect.GetTargetedServices()[0].Id);
                if(s != null)
                    s.OnValueChanged -= Refresh;
            }
            ServiceEffect = newServiceEffect;
            if (ServiceEffect != null)
            {
                Service.Service s = TownManager.Instance.ServicesOwner.GetServiceById(ServiceEffect.GetTargetedServices()[0].Id);
                if (s != null)
                    s.OnValueChanged += Refresh;
            }
        }

        public void ChangeWorkerSlot(WorkerSlot newWorkerSlot)
        {
            if (newWorkerSlot == WorkerSlot) return;
            if (WorkerSlot != null)
            {
                WorkerSlot.OnVillagerChanged -= AddVillagerEvent;
                WorkerSlot.OnGaugeCompleted -= Refresh;
                // Extra ProductionsEffects for those type of building
                if (WorkerSlot.Building.BuildingEffects.HasConditions)
                {
                    WorkerSlot.Building.BuildingEffects.ProductionsEffects.ProductionConditions.OnCanProduceChanged -= Refresh;
                }
            }
            if (newWorkerSlot != null)
            {
                newWorkerSlot.OnVillagerChanged += AddVillagerEvent;
                newWorkerSlot.OnGaugeCompleted += Refresh;
                // Extra ProductionsEffects for those type of building
                if (newWorkerSlot.Building.BuildingEffects.HasConditions)
                {
                    newWorkerSlot.Building.BuildingEffects.ProductionsEffects.ProductionConditions.OnCanProduceChanged += Refresh;
                }
            }
            // The refresh inside AddVillagerEvent still reads the previous WorkerSlot, so the new
            // slot is only shown by the AdaptServiceValue call after the assignment.
            AddVillagerEvent(newWorkerSlot?.Villager);
            WorkerSlot = newWorkerSlot;
            AdaptServiceValue();
        }

        public void Refresh()
        {
            AdaptServiceValue();
        }

        private void AdaptServiceValue()
        {
            // Visible only with an effect and a slot that has a villager or is an illegal slot.
            bool visible = ServiceEffect != null && WorkerSlot != null && (WorkerSlot.Villager != null || WorkerSlot is BuildingIllegalSlot);

            serviceValueText.enabled = visible;
            if (!visible) return;

            // An effect with no targeted service is logged as an always-visible error that pauses
            // the game, and the text is left enabled.
            if (!ServiceEffect.HasATargetedService)
            {
                TownManager.Instance.ServicesOwner.LogError("There should be at least one service in the list.", TPLib.Log.CLogLevel.ALWAYS_VISIBLE, shouldPause: true);
                return;
            }

            Service.Service serviceReference = TownManager.Instance.ServicesOwner.GetServiceById(ServiceEffect.GetTargetedServices()[0].Id);

            // ---- This is a soft check for service effect sub source of type <BuildingSlot>
            // ---- We should split this effect into a new one with his own display at some point
            if (serviceReference.HasSource(WorkerSlot.Building.NameLocaKey))
            {
                if (serviceReference.HasSubSource(WorkerSlot.Building.NameLocaKey, WorkerSlot.UniqueId.Suffix.ToString()))
                {
                    // Zero and positive values get a "+" and the Positive sprite; a value of -2
                    // shows "-2" with the sprite named after the service id plus " Negative".
                    float value = serviceReference.GetSubSourceAmount(WorkerSlot.Building.NameLocaKey, WorkerSlot.UniqueId.Suffix.ToString());
                    serviceValueText.text = string.Format("<style=\"OutlinedNumber\">{0}{1}</style>", value >= 0 ? "+" : string.Empty, value) + " "
                        + string.Format("<sprite name=\"{0}\">", serviceReference.Id + " " + (value >= 0 ? "Positive" : "Negative")) + "  "
                        + Localizer.Get(ServiceEffect.TargetedServiceKey);
                    return;
                }
            }
            else
            {
                // Hide display if no villager 
                serviceValueText.enabled = WorkerSlot.Villager != null;
                // When the building is not a source at all, a slot with a villager shows 0 with
                // the Positive sprite, and an illegal slot without a villager is hidden.
                if (serviceValueText.enabled)
                    serviceValueText.text = string.Format("<style=\"OutlinedNumber\">{0}{1}</style>", string.Empty, 0) + " "
                        + string.Format("<sprite name=\"{0}\">", serviceReference.Id + " Positive") + "  "
                        + Localizer.Get(ServiceEffect.TargetedServiceKey);
            }
            // Also reached when the building is a source but this slot has no sub-source; in that
            // case the text is not rewritten.
            return;
        }

        private void AddVillagerEvent(Villager.Villager newVillager)
        {
            if(newVillager == villager) return;

            // With no targeted service the error is logged and the stored villager is not updated.
            if (ServiceEffect != null && !ServiceEffect.HasATargetedService)
            {
                TownManager.Instance.ServicesOwner.LogError("There should be at least one service in the list.", TPLib.Log.CLogLevel.ALWAYS_VISIBLE, shouldPause: true);
                return;
            }
            // Refresh runs before the field is updated; the shown value depends on WorkerSlot, not
            // on this field.
            Refresh();
            villager = newVillager;
        }

        private void OnDestroy()
        {
            if (WorkerSlot != null)
            {
                WorkerSlot.OnVillagerChanged -= AddVillagerEvent;
                WorkerSlot.OnGaugeCompleted -= Refresh;
                if (WorkerSlot.Building.BuildingEffects.HasConditions)
                {
                    WorkerSlot.Building.BuildingEffects.ProductionsEffects.ProductionConditions.OnCanProduceChanged -= Refresh;
                }
            }
            // TownManager.Exist() is checked before Instance is used during teardown.
            if (ServiceEffect != null && TownManager.Exist() )
            {
                Service.Service s = TownManager.Instance.ServicesOwner.GetServiceById(ServiceEffect.GetTargetedServices()[0].Id);
                if(s != null)
                    s.OnValueChanged -= Refresh;
            }
        }
    }
}
