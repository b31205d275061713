using System;
using Kingdom.Application.Formula;
using Kingdom.Run.Resource;
using UnityEngine;
using Trait = Kingdom.Run.Villager.Trait.Trait;

namespace Kingdom.Run.Couple
{
	/// <summary>
	/// Tuning of a married couple's life: the risk thresholds, the timed couple events and their
	/// odds, the paid actions of the house popup and the traits given on a break-up.
	/// </summary>
	[Serializable]
	public class CoupleHistorySettings
	{
		#region Inspector

		/// <summary>
		/// A married couple is at risk when both its affection and its affinity are below these.
		/// </summary>
		public float AffectionRiskValue => affectionRiskValue;
		public float AffinityRiskValue => affinityRiskValue;

		/// <summary>
		/// Days between two couple events.
		/// </summary>
		public int CoupleEventDelay => coupleEventDelay;

		public float CoupleEventMaximumAffectionLost => coupleEventMaximumAffectionLost;
		public float CoupleEventMaximumAffectionEarned => coupleEventMaximumAffectionEarned;

		/// <summary>
		/// A roll at or below this is a critical fail, a roll at or above the other a critical
		/// success; rolls between them are checked against the reference formula.
		/// </summary>
		public float CriticalFailMaximumValue => criticalFailMaximumValue;
		public float CriticalSuccessMinimumValue => criticalSuccessMinimumValue;

		/// <summary>
		/// The chance that a couple event is positive, bound to the couple before it is read.
		/// </summary>
		public Formula CoupleEventReferenceFormula => coupleEventReferenceFormula;

		public float PositiveHighChances => positiveHighChances;
		public float NegativeHighChances => negativeHighChances;

		public CoupleEvent.CoupleEvent CriticalFailCoupleEvent => criticalFailCoupleEvent;
		public CoupleEvent.CoupleEvent CriticalSuccessCoupleEvent => criticalSuccessCoupleEvent;
		public CoupleEvent.CoupleEvent PositiveCoupleEvent => positiveCoupleEvent;
		public CoupleEvent.CoupleEvent PositiveHighCoupleEvent => positiveHighCoupleEvent;
		public CoupleEvent.CoupleEvent NegativeCoupleEvent => negativeCoupleEvent;
		public CoupleEvent.CoupleEvent NegativeHighCoupleEvent => negativeHighCoupleEvent;
		public CoupleEvent.CoupleEvent BoostAffectionCoupleEvent => boostAffectionCoupleEvent;

		public ResourceCost BoostAffectionCost => boostAffectionCost;
		public ResourceCost BreakUpCost => breakUpCost;
		public ResourceCost TriggerEventCost => triggerEventCost;

		public Trait[] TraitsToGiveNormalBreakUp => traitsToGiveNormalBreakUp;
		public Trait[] TraitsToGiveDeathBreakUp => traitsToGiveDeathBreakUp;

		[SerializeField] [Range(0f, 1f)] private float affectionRiskValue;
		[SerializeField] [Range(0f, 1f)] private float affinityRiskValue;

		[SerializeField]
		private int coupleEventDelay;

		[SerializeField] [Range(0f, 1f)] private float coupleEventMaximumAffectionLost;
		[SerializeField] [Range(0f, 1f)] private float coupleEventMaximumAffectionEarned;

		[SerializeField] [Range(0f, 1f)] private float criticalFailMaximumValue;
		[SerializeField] [Range(0f, 1f)] private float criticalSuccessMinimumValue;

		[SerializeField] private Formula coupleEventReferenceFormula;

		[SerializeField] [Range(0f, 1f)] private float positiveHighChances;
		[SerializeField] [Range(0f, 1f)] private float negativeHighChances;

		[SerializeField] private CoupleEvent.CoupleEvent criticalFailCoupleEvent;
		[SerializeField] private CoupleEvent.CoupleEvent criticalSuccessCoupleEvent;
		[SerializeField] private CoupleEvent.CoupleEvent positiveCoupleEvent;
		[SerializeField] private CoupleEvent.CoupleEvent positiveHighCoupleEvent;
		[SerializeField] private CoupleEvent.CoupleEvent negativeCoupleEvent;
		[SerializeField] private CoupleEvent.CoupleEvent negativeHighCoupleEvent;
		[SerializeField] private CoupleEvent.CoupleEvent boostAffectionCoupleEvent;

		[SerializeField] private ResourceCost boostAffectionCost;
		[SerializeField] private ResourceCost breakUpCost;
		[SerializeField] private ResourceCost triggerEventCost;

		[SerializeField] private Trait[] traitsToGiveNormalBreakUp;
		[SerializeField] private Trait[] traitsToGiveDeathBreakUp;

		[SerializeField] private Color topicColor;
		[SerializeField] private Color goodColor;
		[SerializeField] private Color badColor;

		#endregion

		#region Methods

		/// <summary>
		/// Hex codes (without '#') for the rich-text colour tags of the couple history lines.
		/// </summary>
		public string GetTopicColorCode() => ColorUtility.ToHtmlStringRGB(topicColor);
		public string GetGoodColorCode() => ColorUtility.ToHtmlStringRGB(goodColor);
		public string GetBadColorCode() => ColorUtility.ToHtmlStringRGB(badColor);

		public void Init()
		{
			coupleEventReferenceFormula.Init();
		}

		#endregion
	}
}
