/*
 * Mentoring effect that scales the XP gained in its listed skills by a multiplier, weighted by the
 * owning trait's level. Any skill not in the list keeps a neutral modifier of 1. It acts only
 * through GetXpGainModifier answers.
 */
using System;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Villager.Trait.TraitEffect
{
    [Serializable]
    public class MentoringBoostSkillLearningEffect : MentoringAffectSkillLearningEffect
    {
        [SerializeField]
        private float xpGainMultiplier = 2f;
        
        /// <summary>
        /// The multiplier is a format argument of the localized text, and the base duration suffix
        /// is appended after it.
        /// </summary>
        public override string EffectDescLocalised =>
                TPLib.Localization.Localizer.Format(EffectDescLocaKey, GetLocalizedSkills(), xpGainMultiplier) +
                base.EffectDescLocalised;

        public override string Id => Constants.Id;
        
        /// <summary>
        /// The argument must be a MentoringBoostSkillLearningEffect. Any other type makes the
        /// as-cast null, and the copy then throws.
        /// </summary>
        public override void Copy(Kingdom.Run.Villager.Trait.TraitEffect.TraitEffect traitEffectToCopy)
        {
            var traitToCopy = traitEffectToCopy as MentoringBoostSkillLearningEffect;
            base.Copy(traitToCopy);
            xpGainMultiplier = traitToCopy.xpGainMultiplier;
        }

        public override TraitEffect CreateInstance()
        {
            return new MentoringBoostSkillLearningEffect();
        }

        public override float GetXpGainModifier(Kingdom.Run.Stat.Stat skillToCheck)
        {
            for (int idx_skill = 0; idx_skill < Skills.Length; idx_skill++)
            {
                if (Skills[idx_skill].Id == skillToCheck.Id)
                {
                    // The trait level picks an entry of UpgradableTraitLvlMod, clamped to index 2:
                    // level 1 uses entry 0 and level 5 uses entry 2. With multiplier 2 and an
                    // entry of 1.5, the result is 3.
                    return xpGainMultiplier *
                           TPSingleton<Kingdom.Application.Generic.SettingsLinker>.Instance.TraitsSettings.UpgradableTraitLvlMod[
                               Math.Min(Trait.Level - 1,
                                   2)];
                }
            }

            // Returned when skillToCheck matches no listed skill by Id, so unrelated skills are
            // unaffected.
            return 1f;
        }

        public override void TriggerEffect()
        {
        }

        public static class Constants
        {
            public const string Id = "BoostSkillLearning";
        }
    }
}
