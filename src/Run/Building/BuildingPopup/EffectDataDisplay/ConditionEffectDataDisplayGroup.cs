/*
 * Fills the resource and multiple-resource effect displays from the building's production
 * conditions, then hides the displays that were not used. Refresh relies on the base group to
 * reset the per-kind counters first, and on TryAffectDataDisplay to stop once the display limit is
 * passed.
 */
namespace Kingdom.Run.Building.BuildingPopup.EffectDataDisplay {
    public class ConditionEffectDataDisplayGroup : EffectDataDisplayGroup {
        protected override bool CanShowEffects { get {
                // Effects are always shown when values are not displayed; when they are, the
                // worker slot must hold a villager and must not be locked.
                return !this.ShouldDisplayValue || WorkerSlot != null &&  WorkerSlot.Villager != null && !WorkerSlot.IsLocked;
            } 
        }
        public override void Refresh() {
            base.Refresh();
            if (this.CanShowEffects && this.Building.BuildingEffects.HasConditions) {
                for (int i = 0; i < this.Building.BuildingEffects.ProductionsEffects.ProductionConditions.Conditions.Length; i++) {
                    if (this.HasTooManyDisplayedObject())
                        break;
                    BuildingProduction.IProductionEffectDataContainer currentCondition = this.Building.BuildingEffects.ProductionsEffects.ProductionConditions.Conditions[i] as BuildingProduction.IProductionEffectDataContainer;
                    if (currentCondition != null) {
                        // The worker slot is passed only when values are displayed, otherwise
                        // null.
                        var productionsEffectData = currentCondition.GetProductionEffectData(this.ShouldDisplayValue ? WorkerSlot : null, this.Building, true);
                        for (int y = 0; y < productionsEffectData.Length; y++) {
                            var currentProductionEffectData = productionsEffectData[y];
                            // Only resource and multiple-resource effects get a display here;
                            // effect data of any other type is skipped.
                            if (currentProductionEffectData is BuildingProduction.EffectData.ResourceProductionEffectData) {
                                if (this.TryAffectDataDisplay(productionsEffectData[y], this.ResourceEffectDataDisplays, this.ResourceDisplayIndex))
                                    this.ResourceDisplayIndex++;
                                continue;
                            }
                            if (currentProductionEffectData is BuildingProduction.EffectData.MultipleResourceProductionEffectData) {
                                if (this.TryAffectDataDisplay(productionsEffectData[y], this.MultipleResourceEffectDataDisplays, this.MultipleDisplayIndex))
                                    this.MultipleDisplayIndex++;
                                continue;
                            }
                        }
                    }
                }
            }

            // This check must come before the hiding loops, because those loops advance each
            // counter to its list's length and the total would then include the hidden displays.
            if (this.EmptyConditionImage != null)
                this.EmptyConditionImage.SetActive(this.CanShowEffects && this.ComputeAmountOfDisplayedObject() == 0);
            // Each loop starts at the first unused display, so displays filled above stay active
            // and the rest of the list is switched off.
            for (; this.ResourceDisplayIndex < this.ResourceEffectDataDisplays.Length; this.ResourceDisplayIndex++) {
                this.ResourceEffectDataDisplays[this.ResourceDisplayIndex].gameObject.SetActive(false);
            }
            for (; this.MultipleDisplayIndex < this.MultipleResourceEffectDataDisplays.Length; this.MultipleDisplayIndex++) {
                this.MultipleResourceEffectDataDisplays[this.MultipleDisplayIndex].gameObject.SetActive(false);
            }
            for (; this.ServiceDisplayIndex < this.ServiceEffectDataDisplays.Length; this.ServiceDisplayIndex++) {
                this.ServiceEffectDataDisplays[this.ServiceDisplayIndex].gameObject.SetActive(false);
            }
        }
    }
}
