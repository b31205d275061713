/*
 * Tooltip that breaks a stat's value into base, trait and building parts plus a total. SetContent
 * moves the OnStatChanged subscription to the new stat, and the RefreshContent override caches the
 * numbers first and then writes the text, hiding any row whose value is zero. Localization changes
 * re-run the refresh while the tooltip is following a target.
 */
using Framework;

using TMPro;

using TPLib;
using TPLib.Localization;
using TPLib.UI;

using UnityEngine;

namespace Kingdom.Run.Stat.Display
{
	public class StatTooltip : TPLib.UI.TooltipBase
	{
		[SerializeField]
		private TextMeshProUGUI titleText;
		[SerializeField]
		private TextMeshProUGUI baseValueText;
		[SerializeField]
		private TextMeshProUGUI traitValueText;
		[SerializeField]
		private TextMeshProUGUI buildingValueText;
		[SerializeField]
		private TextMeshProUGUI totalValueText;
		[SerializeField]
		private TextMeshProUGUI descriptionText;

		private float baseValue;
		private float buildingValue;
		private float finalValue;
		private float traitsValue;

		public DirectedFollowElement DirectedFollowElement
		{
			get
			{
				return FollowElement as DirectedFollowElement;
			}
		}
		public Stat LinkedStat { get; private set; }

		public bool ShowMaxValue { get; set; }

		public void SetContent(Stat newStat)
		{
			// Returning on the same stat keeps Refresh from being subscribed twice to one event.
			if(newStat == LinkedStat)
				return;

			if(LinkedStat != null)
				LinkedStat.OnStatChanged -= Refresh;

			if(newStat != null)
				newStat.OnStatChanged += Refresh;

			LinkedStat = newStat;
		}

		protected override void Awake()
		{
			base.Awake();
			Localizer.onLocalize += RefreshTextAndMove;
		}

		protected override bool CanBeDisplayed()
		{
			return LinkedStat != null;
		}

		protected override void RefreshContent()
		{
			// Values must be cached before RefreshText, which reads the cached fields.
			RefreshValues();
			RefreshText();
		}

		private void OnDestroy()
		{
			// Both handlers are removed so neither the static Localizer event nor the stat keeps
			// calling into a destroyed tooltip.
			Localizer.onLocalize -= RefreshTextAndMove;

			if(LinkedStat != null)
				LinkedStat.OnStatChanged -= Refresh;
		}

		private void RefreshText()
		{
			if(LinkedStat == null)
				return;

			titleText.text = Localizer.Get(LinkedStat.NameLocaKey);
			descriptionText.text = Localizer.Get(LinkedStat.DescriptionLocaKey);
			// Base and total respect ShowMaxValue; trait and building parts are formatted as
			// bonuses without a max.
			baseValueText.text = Localizer.Format("Stat_Tooltip_Base", LinkedStat.GetFormatedString(baseValue, ShowMaxValue, false));
			traitValueText.gameObject.SetActive(traitsValue != 0);
			buildingValueText.gameObject.SetActive(buildingValue != 0);
			// The total row appears only when the stat carries a nonzero bonus.
			totalValueText.gameObject.SetActive(LinkedStat.StatBonus.GetStatBonus() != 0);

			if(traitsValue != 0)
				traitValueText.text = Localizer.Format("Stat_Tooltip_Trait", LinkedStat.GetFormatedString(traitsValue, false, true));

			if(buildingValue != 0)
				buildingValueText.text = Localizer.Format("Stat_Tooltip_Building", LinkedStat.GetFormatedString(buildingValue, false, true));

			if(LinkedStat.StatBonus.GetStatBonus() != 0)
				totalValueText.text = Localizer.Format("Stat_Tooltip_Total", LinkedStat.GetFormatedString(LinkedStat.GetFinalValue(), ShowMaxValue, false));
		}

		private void RefreshTextAndMove()
		{
			// Refreshes only while follow data exists, so a language switch does not redraw a
			// tooltip that is not following a target.
			if(DirectedFollowElement.CurrentFollowDatas != null)
			{
				Refresh();
			}
		}

		private void RefreshValues()
		{
			if(LinkedStat == null)
			{
				return;
			}

			baseValue = LinkedStat.FlatValue;
			traitsValue = LinkedStat.StatBonus.TraitBonus;
			buildingValue = LinkedStat.StatBonus.GetBuildingBonus();
			finalValue = LinkedStat.GetFinalValue();
		}
	}
}
