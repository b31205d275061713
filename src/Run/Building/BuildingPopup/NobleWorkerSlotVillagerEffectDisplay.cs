/*
 * Builds the emphasis tooltip for a noble building's worker slot. It starts from the base emphasis
 * line and appends a second line when the seated villager's current class id differs from the
 * building's main class id.
 */
namespace Kingdom.Run.Building.BuildingPopup {
    using TPLib.Localization;
    using System.Text;

    public class NobleWorkerSlotVillagerEffectDisplay : WorkerSlotVillagerEffectDisplay {
        public override string GetEmphasisTooltipText() {
            StringBuilder stringBuilder = new StringBuilder(Localizer.Get("BuildingNoblePopup_Tooltip_VillagerEmphasis"));
          
            if (WorkerSlot?.Villager != null && WorkerSlot.Villager.ClassesOwner.CurrentClass.Id != WorkerSlot.LinkedWork.Building.BuildingProfile.BuildingMainClass.Id) {
                stringBuilder.AppendLine().Append(Localizer.Get("BuildingNoblePopup_Tooltip_VillagerEmphasisNoble"));
            }

            return stringBuilder.ToString();
        }
    }
}
