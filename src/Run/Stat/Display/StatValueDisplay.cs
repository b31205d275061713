/*
 * Writes a stat's value into a text field, optionally with its max, a plus sign for bonuses, or as
 * an average across a stat group.
 */
using DG.Tweening;

using Framework;

using TMPro;

using UnityEngine;

namespace Kingdom.Run.Stat.Display
{
	public class StatValueDisplay : StatDisplay
	{
		[SerializeField]
		private TextMeshProUGUI valueText;
		[SerializeField, Tooltip("If true it will also show the max value like 8/10 instead of 8.")]
		private bool showMax;
		[SerializeField, Tooltip("If true it will add a + if the value is positive like that: +8.")]
		private bool showAsBonus;
		[SerializeField, Tooltip("If true it will show as an average, only works for StatGroup !")]
		private bool showAsAverage;

		protected bool ShowAsBonus
		{
			get
			{
				return showAsBonus;
			}
		}
		protected bool ShowMax
		{
			get
			{
				return showMax;
			}
		}
		protected TextMeshProUGUI ValueText
		{
			get
			{
				return valueText;
			}
		}

		protected override void RefreshValue(float newValue)
		{
			// Refreshes arriving without a linked stat are ignored.
			if(LinkedStat == null)
			{
				return;
			}

			RefreshValueText(newValue);
		}

		protected virtual void RefreshValueText(float newValue)
		{
			// Average mode divides the group total by the number of grouped stats before rounding;
			// a total of 17 over 4 stats gives 4.25 before rounding.
			if(LinkedStat is StatGroup group && showAsAverage)
			{
				newValue = (newValue / group.GroupedStats.Length).RoundToNearest();
			}

			valueText.text = LinkedStat.GetFormatedString(newValue, showMax, showAsBonus);
		}
	}
}
