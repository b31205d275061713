/*
 * Satisfaction effect that grants a trait to every living villager matching a profile when
 * enabled, and strips it when removed. Both directions loop over the town's living villagers,
 * filter them by villagerProfile, and pass the class-satisfaction trait source from the settings
 * when one is configured, otherwise null.
 */
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Profiling;
using Kingdom.Run.Villager.Trait;
using Kingdom.Run.Villager.TraitSource;
using TPLib;
using TPLib.Localization;

namespace Kingdom.Run.Building.Castle.Satisfaction
{
    public class AddTraitSatisfactionEffect : SatisfactionEffect
    {
        [UnityEngine.SerializeField]
        private Trait trait;
        /// <summary>
        /// SerializeReference lets this field hold any Profiling subtype polymorphically.
        /// </summary>
        [UnityEngine.SerializeField]
        [UnityEngine.SerializeReference]
        private Profiling villagerProfile;

        /// <summary>
        /// Inserts the trait's localized name into the text named by DescriptionKey.
        /// </summary>
        public override string DescriptionLoca => Localizer.Format(DescriptionKey, Localizer.Get(this.trait.NameLocaKey));
        public Trait Trait => trait;

        public override void EnableEffect()
        {
            Villager.Villager villager;

            for (int i = 0; i < TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers.Count; i++)
            {
                villager = TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers[i];
                // Skips villagers for whom CanAddTrait returns false, so enabling never forces the
                // trait onto them.
                if (this.villagerProfile.HasCharacteristic(villager) && villager.TraitsOwner.CanAddTrait(this.trait))
                {
                    TraitSource traitSource = null;

                    // A new trait source instance is requested for each villager; without a
                    // configured source the trait is added with a null source.
                    if (TPSingleton<Kingdom.Application.Generic.SettingsLinker>.Instance.TraitSourceItems.ClassSatisfactionSource != null)
                    {
                        traitSource = TPSingleton<Kingdom.Application.Generic.SettingsLinker>.Instance.TraitSourceItems.ClassSatisfactionSource.GetTraitSourceInstance();
                    }

                    TPSingleton<TownManager>.Instance.BuildingOwner.Log($"AddTraitSatisfactionEffect succeeded to add the trait {this.trait.Id} to {villager.Id}.", TPLib.Log.CLogLevel.Verbose);
                    villager.TraitsOwner.AddTraits(new Trait[] { this.trait }, false, false, false, true, traitSource);
                }
            }
        }

        /// <summary>
        /// Nothing to prepare; the trait and profile are read directly when the effect is enabled
        /// or removed.
        /// </summary>
        public override void Init()
        {
        }

        public override void RemoveEffect()
        {
            Villager.Villager villager;

            for (int i = 0; i < TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers.Count; i++)
            {
                villager = TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers[i];
                // The filter checks only the profile and HasTrait, not which source added the
                // trait.
                if (this.villagerProfile.HasCharacteristic(villager) && villager.TraitsOwner.HasTrait(this.trait.Id))
                {
                    TraitSource traitSource = null;

                    if (TPSingleton<Kingdom.Application.Generic.SettingsLinker>.Instance.TraitSourceItems.ClassSatisfactionSource != null)
                    {
                        traitSource = TPSingleton<Kingdom.Application.Generic.SettingsLinker>.Instance.TraitSourceItems.ClassSatisfactionSource.GetTraitSourceInstance();
                    }

                    TPSingleton<TownManager>.Instance.BuildingOwner.Log($"AddTraitSatisfactionEffect removed the trait {this.trait.Id} to {villager.Id}.", TPLib.Log.CLogLevel.Verbose);
                    villager.TraitsOwner.RemoveTrait(this.trait.Id, true, traitSource);
                }
            }
        }
    }
}
