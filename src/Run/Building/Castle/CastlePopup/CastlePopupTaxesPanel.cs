/*
 * Castle popup taxes panel that fills its category rows from the castle taxer and shows one icon
 * for the average tax level. Start calls Init, which hides every row and then shows and
 * initialises one row per non-null taxer category. Init keeps those rows in activeTaxesCategories
 * and subscribes Refresh to the taxer and to each category. Refresh averages the active rows'
 * levels and picks the icon sprite at that index.
 */
using Kingdom.Application.Localisation;
using Kingdom.Run.Town;
using System.Collections.Generic;
using TPLib;
using TPLib.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.Building.Castle.CastlePopup
{
	public class CastlePopupTaxesPanel : DynamicLocalizedMonoBehaviour
	{
		private CastleTaxer CastleTaxer
		{
			get
			{
				// Read through the singleton each time, so it always reaches the current town
				// castle's taxer.
				return TPSingleton<TownManager>.Instance.BuildingOwner.Castle.CastleTaxer;
			}
		}

		public void Refresh()
		{
			this.currentAverageTotalTaxLevel = this.GetAverageTotalTaxLevel();
			this.taxLevelIcon.sprite = this.taxLevelIcons.GetSpriteAt(this.currentAverageTotalTaxLevel);
			this.RefreshText();
		}

		/// <summary>
		/// Floors the mean of the active rows' levels. For example, levels 1, 2 and 2 sum to 5, and
		/// 5 / 3 ≈ 1.67 gives 1. With no active rows it returns 0 instead of dividing by zero.
		/// </summary>
		protected int GetAverageTotalTaxLevel()
		{
			int result;
			if (this.activeTaxesCategories.Count > 0)
			{
				int taxLevelSum = 0;
				for (int i = 0; i < this.activeTaxesCategories.Count; i++)
				{
					taxLevelSum += this.activeTaxesCategories[i].CurrentTaxCategory.CurrentTaxLevel;
				}
				result = Mathf.FloorToInt((float)taxLevelSum / this.activeTaxesCategories.Count);
			}
			else
			{
				result = 0;
			}
			return result;
		}

		protected void Init()
		{
			this.CastleTaxer.OnTaxLevelChanged += this.Refresh;
			// Clearing first rebuilds the active list from scratch on each Init.
			this.activeTaxesCategories.Clear();
			for (int i = 0; i < this.taxCategoryBoxes.Length; i++)
			{
				this.taxCategoryBoxes[i].gameObject.SetActive(false);
				// Rows past the taxer's category count stay hidden, and categories beyond the row
				// count get no row.
				if (i < this.CastleTaxer.TaxCategories.Length)
				{
					CastleTaxCategory castleTaxCategory = this.CastleTaxer.TaxCategories[i];
					if (castleTaxCategory != null)
					{
						this.taxCategoryBoxes[i].gameObject.SetActive(true);
						this.taxCategoryBoxes[i].Init(castleTaxCategory);
						this.activeTaxesCategories.Add(this.taxCategoryBoxes[i]);
						castleTaxCategory.OnTaxLevelChanged += this.Refresh;
					}
				}
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			if (TPSingleton<TownManager>.Exist())
			{
				this.CastleTaxer.OnTaxLevelChanged -= this.Refresh;
				// Only rows that were activated were subscribed, so only those are unsubscribed.
				for (int i = 0; i < this.activeTaxesCategories.Count; i++)
				{
					this.activeTaxesCategories[i].CurrentTaxCategory.OnTaxLevelChanged -= this.Refresh;
				}
			}
		}

		protected override void RefreshText()
		{
		}

		private void Start()
		{
			this.Init();
		}

		[SerializeField]
		private CastlePopupTaxCategory[] taxCategoryBoxes;

		[SerializeField]
		private Image taxLevelIcon;

		[SerializeField]
		private DataSpriteTable taxLevelIcons;

		private List<CastlePopupTaxCategory> activeTaxesCategories = new List<CastlePopupTaxCategory>();

		private int currentAverageTotalTaxLevel;
	}
}
