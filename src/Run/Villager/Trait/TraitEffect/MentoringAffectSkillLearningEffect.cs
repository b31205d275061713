/*
 * Base for trait effects tied to a list of skills. Subclasses give the XP gain modifier per skill
 * through GetXpGainModifier, while this class matches skills by id in HasSkill and joins their
 * short localized names for display.
 */
using System;
using Kingdom.Run.Stat;
using UnityEngine;

namespace Kingdom.Run.Villager.Trait.TraitEffect
{
	[Serializable]
	public abstract class MentoringAffectSkillLearningEffect : TraitEffect
	{
		[SerializeField] private FloatStat[] skills;
		public FloatStat[] Skills => skills;

		protected override bool CanDisableInstantEffect => false;

		public override void Copy(TraitEffect traitEffectToCopy)
		{
			MentoringAffectSkillLearningEffect traitEffect = traitEffectToCopy as MentoringAffectSkillLearningEffect;
			base.Copy(traitEffect);

			skills = traitEffect.skills;
		}

		public abstract float GetXpGainModifier(Stat.Stat skill);

		public virtual bool HasSkill(Stat.Stat skill)
		{
			for(int i = 0; i < skills.Length; i++)
			{
				if(skills[i].Id == skill.Id)
				{
					return true;
				}
			}

			return false;
		}
		
		public virtual string GetLocalizedSkills()
		{
			string skillLocalized = string.Empty;

			for(int i = 0; i < Skills.Length; i++)
			{
				skillLocalized += skills[i].StylizedSmallLocalizedName + ", ";
			}
			// Strips the trailing ", " left by the loop, so two skills give "A, B"; with no skills
			// the result stays empty.
			skillLocalized = skills.Length != 0 ? skillLocalized.Remove(skillLocalized.Length - 2) : skillLocalized;

			return skillLocalized;
		}
	}
}
