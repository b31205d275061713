/*
 * Builds the tooltip for a building's main carac: a title naming the carac, a fixed description
 * and one detail entry that shows the building's base time. The component registers itself with
 * the displayer in Start, ChangeBuilding stores the building and Refresh raises OnRefreshTooltip
 * so the displayer asks for the texts again. The text getters read LinkedBuilding without a null
 * check, so they depend on CanDisplayTooltip returning true.
 */
using System;
using System.Collections.Generic;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using TPLib;
using TPLib.Localization;
using TPLib.UI.Tooltips;
using TooltipClassInterface = TPLib.UI.Tooltips.TooltipClassInterface;
using UnityEngine;
using UnityEngine.Serialization;

namespace Kingdom.Run.Building.BuildingPopup
{
	public class BuildingPopupTitleStatTooltipDisplay : MonoBehaviour,
		TooltipClassInterface.ITooltipTitleClient,
		TooltipClassInterface.ITooltipClient,
		ITooltipDescriptionClient,
		ITooltipComplexComputationClient
	{
		[SerializeField] private TPGenericTooltipDisplayer tooltipDisplayer;

		/// <summary>
		/// FormerlySerializedAs keeps values that were saved under the field name "classColors".
		/// </summary>
		[FormerlySerializedAs("classColors")] [SerializeField]
		private DataColorDictionary caracColors;

		public event Action OnRefreshTooltip = delegate { };

		public Building LinkedBuilding { get; private set; }

		public void ChangeBuilding(Building newBuilding)
		{
			if (newBuilding == LinkedBuilding)
			{
				return;
			}

			// No state is derived from the building, so storing the reference is all a change
			// needs.
			LinkedBuilding = newBuilding;
		}

		public void Refresh()
		{
			OnRefreshTooltip();
		}

		public bool CanDisplayTooltip()
		{
			return LinkedBuilding != null;
		}

		public StringCanDisplayTrait GetDescriptionTooltipText()
		{
			return Localizer.Get("BuildingPopupTitle_StatTooltip_Description");
		}

		public string GetTitleTooltipText()
		{
			return Localizer.Format("BuildingPopupTitle_StatTooltip_Title", GetCaracLocalizedName());
		}

		private void Start()
		{
			tooltipDisplayer.SetTooltipClient(this, true);
		}

		/// <summary>
		/// If the building has no main carac, both parts are null and concatenate as empty text.
		/// </summary>
		private string GetCaracLocalizedName(bool addIcon = false)
		{
			string buildingCaracText = string.Empty;
			buildingCaracText = LinkedBuilding.BuildingProfile.BuildingMainCarac?.ColoredLocalizedName;
			string buildingCaracIconText = LinkedBuilding.BuildingProfile.BuildingMainCarac?.IconText;
			return (addIcon ? buildingCaracIconText + "<nobr> </nobr>" : string.Empty) + buildingCaracText;
		}

		public ImportanceStrings[] GetComplexComputationDetailsTooltipTexts()
		{
			List<ImportanceStrings> importanceStringsArray = new List<ImportanceStrings>();
			// Base time is used as an integer with no rounding. The entry reuses the skill tooltip
			// keys, so a base time of 5 fills the first line with "5" and the timer sprite with
			// the days label, and the second line reads "+ " with the bonus label holding the
			// carac.
			int amount = LinkedBuilding.BuildingEffects.ProductionsEffects.BaseTime;
			string text = new System.Text.StringBuilder()
				.AppendFormat("<sprite name=\"{0}\">", "Timer")
				.AppendSpace()
				.AppendFormat("<color=#{0}>", "603E2C")
				.AppendLocalised("BuildingPopupTitle_StatTooltip_Days")
				.Append("</color>")
				.ToString();
			ImportanceStrings importanceStrings = WriteEffectBothLines(amount.ToString(), GetCaracLocalizedName(true), text, "+", "BuildingPopupTitle_SkillTooltip_ServiceEffectBaseQuantity", "BuildingPopupTitle_SkillTooltip_EffectBonusLabel");
			importanceStringsArray.Add(importanceStrings);
			return importanceStringsArray.ToArray();
		}

		/// <summary>
		/// Builds the same two lines as the skill tooltip: the value line at importance 0, then the
		/// sign and label line at importance 1.
		/// </summary>
		private ImportanceStrings WriteEffectBothLines(string value, string skill, string other, string sign, string firstLineKey, string secondLineKey)
		{
			ImportanceStrings strings = new ImportanceStrings();
			System.Text.StringBuilder builder = new System.Text.StringBuilder().AppendFormatLocalised(firstLineKey, value, other);
			strings.Add(builder.ToImportanceString(0));
			System.Text.StringBuilder builder2 = new System.Text.StringBuilder().Append(sign).AppendSpace().AppendFormatLocalised(secondLineKey, skill);
			strings.Add(builder2.ToImportanceString(1));
			return strings;
		}
	}
}
