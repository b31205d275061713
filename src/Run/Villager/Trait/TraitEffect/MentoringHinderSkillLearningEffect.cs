/*
 * Mentoring effect that slows the XP gained in its listed skills by dividing by a level-weighted
 * divider. Any skill not in the list keeps a neutral modifier of 1. It acts only through
 * GetXpGainModifier answers.
 */
using System;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Villager.Trait.TraitEffect
{
    [Serializable]
    public class MentoringHinderSkillLearningEffect : MentoringAffectSkillLearningEffect
    {
        [SerializeField]
        private float xpGainDivider = 2f;
        
        /// <summary>
        /// The divider is a format argument of the localized text, and the base duration suffix is
        /// appended after it.
        /// </summary>
        public override string EffectDescLocalised =>
                TPLib.Localization.Localizer.Format(EffectDescLocaKey, GetLocalizedSkills(), xpGainDivider) +
                base.EffectDescLocalised;

        public override string Id => Constants.Id;
        
        /// <summary>
        /// The argument must be a MentoringHinderSkillLearningEffect. Any other type makes the
        /// as-cast null, and the copy then throws.
        /// </summary>
        public override void Copy(Kingdom.Run.Villager.Trait.TraitEffect.TraitEffect traitEffectToCopy)
        {
            var traitToCopy = traitEffectToCopy as MentoringHinderSkillLearningEffect;
            base.Copy(traitToCopy);
            xpGainDivider = traitToCopy.xpGainDivider;
        }

        public override TraitEffect CreateInstance()
        {
            return new MentoringHinderSkillLearningEffect();
        }

        public override float GetXpGainModifier(Kingdom.Run.Stat.Stat skillToCheck)
        {
            for (int idx_skill = 0; idx_skill < Skills.Length; idx_skill++)
            {
                if (Skills[idx_skill].Id == skillToCheck.Id)
                {
                    // Uses the same level index as the boost effect but inverts the product. A
                    // divider of 2 and a level entry of 1.5 give 1 / 3, about 0.33, so a larger
                    // entry slows learning more.
                    return 1f / (xpGainDivider *
                           TPSingleton<Kingdom.Application.Generic.SettingsLinker>.Instance.TraitsSettings.UpgradableTraitLvlMod[
                               Math.Min(Trait.Level - 1,
                                   2)]);
                }
            }

            // Returned when skillToCheck matches no listed skill by Id, so unrelated skills learn
            // at the normal rate.
            return 1f;
        }

        public override void TriggerEffect()
        {
        }

        public static class Constants
        {
            public const string Id = "HinderSkillLearning";
        }
    }
}
