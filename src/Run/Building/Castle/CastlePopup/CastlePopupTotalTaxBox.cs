/*
 * Castle popup box that shows the total tax income of one configured resource, with a tooltip
 * breaking it down. Start looks up the town resource matching refResource by id, subscribes to its
 * production changes and computes the first total. Each change caches the amount of productionType
 * in totalTaxProduction and refreshes the label and tooltip. The tooltip lists the tax period, the
 * cached total and, for each tax category, the morale change its current level causes.
 */
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Application.Localisation;
using Kingdom.Run.Resource;
using Kingdom.Run.Town;
using System;
using System.Collections.Generic;
using System.Text;
using TMPro;
using TPLib;
using TPLib.Localization;
using TPLib.UI.Tooltips;
using TPLib.UI.Tooltips.TooltipClassInterface;
using UnityEngine;

namespace Kingdom.Run.Building.Castle.CastlePopup
{
	public class CastlePopupTotalTaxBox : DynamicLocalizedMonoBehaviour, ITooltipTitleClient, ITooltipClient, ITooltipDescriptionClient, ITooltipValueClient, ITooltipComputationClient
	{
		public CastleTaxer CastleTaxer { get; protected set; }

		public Resource.Resource LinkedResource { get; protected set; }

		public void Refresh()
		{
			this.RefreshText();
			// The event starts with an empty handler, so it can be raised here without a null
			// check.
			this.OnRefreshTooltip();
		}

		protected int GetTotalTaxesAmount()
		{
			int result;
			if (this.LinkedResource == null)
			{
				result = 0;
			}
			else
			{
				// Reads only the configured production type, passing an empty type array as the
				// second argument.
				result = this.LinkedResource.ResourceProduction.Productions.GetTypeProduction(this.productionType, new Resource.ResourceProduction.ResourceProductionType[0]);
			}
			return result;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			if (this.LinkedResource != null)
			{
				this.LinkedResource.OnProductionChanged -= this.CheckOnProductionChanged;
			}
		}

		protected override void RefreshText()
		{
			StringBuilder stringBuilder = new StringBuilder();
			// For a total of 120, the formatted argument becomes 120, a space, then a sprite tag
			// named after refResource's id.
			stringBuilder.Append(this.totalTaxProduction).AppendSpace();
			stringBuilder.AppendFormat("<sprite name=\"{0}\">", this.refResource.Id);
			this.taxTotalEarningsText.text = Localizer.Format("CastlePopupTaxes_TaxesProduction", new object[] { stringBuilder.ToString() });
		}

		private void CheckOnProductionChanged()
		{
			this.totalTaxProduction = this.GetTotalTaxesAmount();
			this.Refresh();
		}

		private void Start()
		{
			this.CastleTaxer = TPSingleton<TownManager>.Instance.BuildingOwner.Castle.CastleTaxer;
			// Without refResource, nothing is linked or registered, so the total stays 0 and the
			// tooltip is never set up.
			if (this.refResource != null)
			{
				this.LinkedResource = TPSingleton<TownManager>.Instance.ResourcesOwner.GetResourceById(this.refResource.Id);
				if (this.LinkedResource != null)
				{
					this.LinkedResource.OnProductionChanged += this.CheckOnProductionChanged;
				}
				this.tooltipDisplayer.SetTooltipClient(this, true);
				// Computing once here fills the label before any production change is raised. A
				// resource that isn't found still yields a total of 0.
				this.CheckOnProductionChanged();
			}
		}

		public bool CanDisplayTooltip()
		{
			return true;
		}

		public ImportanceString[] GetComputationDetailsTooltipTexts()
		{
			List<ImportanceString> lines = new List<ImportanceString>();
			StringBuilder taxPeriodBuilder = new StringBuilder(Localizer.Format("TaxesTotal_Tooltip_Computation_Title", new object[]
			{
				string.Format("<style=\"Number\">{0}{1}</style>", string.Empty, TPSingleton<TownManager>.Instance.BuildingOwner.Castle.CastleTaxer.TaxTimerDuration)
			}));
			// Importance 0 marks the tax period heading, 1 the gold and morale headings, and 2
			// each class line.
			lines.Add(taxPeriodBuilder.ToImportanceString(0));
			StringBuilder goldBuilder = new StringBuilder(Localizer.Format("TaxesTotal_Tooltip_Computation_Gold", new object[]
			{
				string.Format("<style=\"Number\">{0}{1}</style>", string.Empty, this.totalTaxProduction),
				((this.LinkedResource != null) ? Localizer.Get(this.LinkedResource.NameLocaKey) : string.Empty) + " " + ((this.LinkedResource != null) ? string.Format("<sprite name=\"{0}\">", this.LinkedResource.Id) : string.Empty)
			}));
			lines.Add(goldBuilder.ToImportanceString(1));
			StringBuilder builder = new StringBuilder(Localizer.Get("TaxesTotal_Tooltip_Morale_Title"));
			lines.Add(builder.ToImportanceString(1));
			// Adds one morale line per taxer category, in the taxer's order.
			for (int i = 0; i < this.CastleTaxer.TaxCategories.Length; i++)
			{
				CastleTaxCategory castleTaxCategory = this.CastleTaxer.TaxCategories[i];
				float moraleLostAmount = castleTaxCategory.GetCurrentTaxLevel().GetMoraleLostAmount();
				StringBuilder classMoraleBuilder = new StringBuilder(Localizer.Format("TaxesTotal_Tooltip_Computation_Morale", new object[]
				{
					string.Format("<style=\"Number\">{0}{1}</style>", string.Empty, moraleLostAmount) + " " + string.Format("<sprite name=\"{0}\">", (moraleLostAmount > 0f) ? "MoraleGood" : "MoraleBad"),
					Localizer.Get(castleTaxCategory.VillagerClass.NameLocaKey)
				}));
				lines.Add(classMoraleBuilder.ToImportanceString(2));
			}
			return lines.ToArray();
		}

		public string GetTotalValueTooltipText()
		{
			// Formats the cached total with the linked resource's icon, or an empty icon id when
			// no resource was found.
			return TextUtils.FormatIconNumber(this.totalTaxProduction, string.Empty, (this.LinkedResource != null) ? this.LinkedResource.Id : string.Empty);
		}

		public StringCanDisplayTrait GetDescriptionTooltipText()
		{
			return Localizer.Get("TaxesTotal_Tooltip_Description");
		}

		public string GetTitleTooltipText()
		{
			return Localizer.Get("TaxesTotal_Tooltip_Title");
		}

		public event Action OnRefreshTooltip = delegate()
		{
			
		};

		[SerializeField]
		private Resource.Resource refResource;

		[SerializeField]
		private Resource.ResourceProduction.ResourceProductionType productionType;

		[SerializeField]
		private TextMeshProUGUI taxTotalEarningsText;

		[SerializeField]
		private TPGenericTooltipDisplayer tooltipDisplayer;

		/// <summary>
		/// Cached tax amount that only CheckOnProductionChanged updates. It keeps its value until
		/// the next production change event.
		/// </summary>
		private int totalTaxProduction;
	}
}
