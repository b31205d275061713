/*
 * Shows a trait production effect as a percentage or a label, tints an image by the trait's
 * quality, and can swap the background sprite by the level of an identity trait. Refresh lets the
 * base display run first, then fills in what is specific to traits.
 */
namespace Kingdom.Run.Building.BuildingPopup.EffectDataDisplay {
    using Kingdom.Run.Building.BuildingProduction.EffectData;
    using Kingdom.Run.Villager.Trait;
    using TPLib;
    using TPLib.Localization;
    using UnityEngine;
    using UnityEngine.UI;

    public class CompleteTraitEffectDataDisplay : TraitEffectDataDisplay {
        [SerializeField] private Image traitColorImage;
        [SerializeField] private DataColorDictionary colorDictionary;
        [SerializeField] private bool canDisplayQualityColor = true;
        [SerializeField] private bool canChangeBgSwitchLevel = false; 
        [SerializeField] private Image background;

        public override void Refresh() {
            base.Refresh();
            TraitProductionEffectData traitProductionEffectData = this.ProductionEffectData as TraitProductionEffectData;
            if (traitProductionEffectData == null)
                return;
            StudentTraitProductionEffectData studentTraitProductionEffectData = traitProductionEffectData as StudentTraitProductionEffectData;
            if (studentTraitProductionEffectData != null) {
                // For a student trait effect the label is shown only when there is no value;
                // values use a percentage format with up to two decimals, so 0.125 reads as
                // "12.5%" and 0.5 as "50%".
                this.ChangeValue(studentTraitProductionEffectData.HasValue ? studentTraitProductionEffectData.Value.ToString("#0.##%") : studentTraitProductionEffectData.Label);
            }
            else {
                this.ChangeValue(traitProductionEffectData.Value.ToString("#0.##%"));
            }
            if (this.canDisplayQualityColor) {
                Color? newColor = this.colorDictionary.GetColorById(traitProductionEffectData.Trait.Quality.ToString());
                // A quality with no entry in the color dictionary returns here, so the background
                // sprite step below is skipped as well.
                if (!newColor.HasValue)
                    return;
                this.traitColorImage.color = newColor.Value;
            }
            if (this.canChangeBgSwitchLevel && traitProductionEffectData.Trait != null && traitProductionEffectData.Trait.GetCategory() == Trait.EnumCategory.Identity) {
                // The trait level picks a sprite by zero-based index, capped at the last sprite:
                // level 1 uses index 0, and level 5 with three sprites uses index 2.
                this.background.sprite = TPSingleton<Kingdom.Application.Generic.SettingsLinker>.Instance.TraitsSettings.BackgroundIdentityLevelSprites[Mathf.Min(traitProductionEffectData.Trait.Level - 1, TPSingleton<Kingdom.Application.Generic.SettingsLinker>.Instance.TraitsSettings.BackgroundIdentityLevelSprites.Length - 1)];
            }
            
        }     
    }
}
