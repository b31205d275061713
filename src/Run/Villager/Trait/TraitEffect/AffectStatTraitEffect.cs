/*
 * Changes one stat of the villager in one of two ways, decided by the inherited Instant flag.
 * Either it applies an instant trait bonus that can later be removed, or it makes a one-off
 * increase or decrease of the stat value. The description is the stat's short name in bold, then a
 * non-breaking space and a colon, followed by the base description.
 */
using System;
using System.Text;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions;
using Kingdom.Run.Stat;
using UnityEngine;

namespace Kingdom.Run.Villager.Trait.TraitEffect
{
	[Serializable]
	public class AffectStatTraitEffect : TraitEffect
	{
		[SerializeField] private Stat.Stat affectedStat;
		/// <summary>
		/// Defaults to 1; in the non-instant path its sign picks IncreaseStat or DecreaseStat.
		/// </summary>
		[SerializeField] private float statBonusAmount = 1f;

		public Stat.Stat AffectedStat => affectedStat;

		public override string EffectDescLocalised
		{
			get
			{
				return GetLoca();
			}
		}
		public override string StylizedValue => AffectedStat.GetFormatedString(StatBonusAmount);
		public override string Id => Constants.Id;
		public float StatBonusAmount => statBonusAmount;
		protected override bool CanDisableInstantEffect => true;

		public override void Copy(TraitEffect traitEffectToCopy)
		{
			AffectStatTraitEffect traitEffect = traitEffectToCopy as AffectStatTraitEffect;
			base.Copy(traitEffect);
			
			affectedStat = traitEffect.affectedStat;
			statBonusAmount = traitEffect.statBonusAmount;
		}

		public override TraitEffect CreateInstance()
		{
			return new AffectStatTraitEffect();
		}

		public override void TriggerEffect()
		{
			if (Instant)
			{
				Trait.TraitsOwner.Villager.StatsOwner.GetStatById(affectedStat.Id).StatBonus.ChangeTraitBonus(statBonusAmount);
			}
			else
			{
				// DecreaseStat always receives a non-negative amount: -3 becomes DecreaseStat(id,
				// 3), and 0 also takes this branch with 0.
				if (statBonusAmount > 0)
				{
					Trait.TraitsOwner.Villager.StatsOwner.IncreaseStat(affectedStat.Id, statBonusAmount);
				}
				else
				{
					Trait.TraitsOwner.Villager.StatsOwner.DecreaseStat(affectedStat.Id, -statBonusAmount);
				}
			}
		}

		public string GetLoca()
		{
			StringBuilder strBuilder = new StringBuilder();
			strBuilder.Append("<b>");
			strBuilder.Append(affectedStat.StylizedSmallLocalizedName);
			strBuilder.AppendUnbreakableSpace().Append(":").Append("</b>");
			return strBuilder.ToString() + base.EffectDescLocalised;
		}

		protected override void DisableInstantEffect()
		{
			// Reverses the instant path by passing the negated amount to ChangeTraitBonus.
			Trait.TraitsOwner.Villager.StatsOwner.GetStatById(affectedStat.Id).StatBonus.ChangeTraitBonus(-statBonusAmount);
		}

		public static class Constants
		{
			public const string Id = "AffectStat";
		}
	}
}
