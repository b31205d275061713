/*
 * One tax-category row in the castle popup. Init binds it to a CastleTaxCategory, sets the class
 * icon and subscribes Refresh to that category's tax level changes. Refresh shows the increase and
 * decrease buttons only where a next or previous level exists, points the three tooltips at the
 * previous, current and next levels, and rewrites the level name. The buttons request one level up
 * or down and rely on the change event to redraw the row.
 */
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem;
using Kingdom.Application.Localisation;
using Kingdom.Run.Town;
using TMPro;
using TPLib;
using TPLib.Localization;
using TPLib.UI.Tooltips;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.Building.Castle.CastlePopup
{
	public class CastlePopupTaxCategory : DynamicLocalizedMonoBehaviour
	{
		public CastleTaxCategory CurrentTaxCategory { get; protected set; }

		/// <summary>
		/// A null category leaves the row unbound, with no icon, subscription or tooltips set.
		/// </summary>
		public void Init(CastleTaxCategory newTaxCategory)
		{
			this.CurrentTaxCategory = newTaxCategory;
			if (this.CurrentTaxCategory != null)
			{
				// The icon is looked up by the category's villager class id in the serialized
				// sprite dictionary.
				this.classIcon.sprite = this.classIconsDico.GetSpriteById(this.CurrentTaxCategory.VillagerClass.Id);
				this.Refresh();
				this.CurrentTaxCategory.OnTaxLevelChanged += this.Refresh;
				this.decreaseTooltipDisplayer.SetTooltipClient(this.CurrentTaxCategory.GetPreviousTaxLevel(), true);
				this.mainTooltipDisplayer.SetTooltipClient(this.CurrentTaxCategory.GetCurrentTaxLevel(), true);
				this.increaseTooltipDisplayer.SetTooltipClient(this.CurrentTaxCategory.GetNextTaxLevel(), true);
			}
		}

		public void OnDecreaseButtonClick()
		{
			// The decrease button is hidden when there is no previous level, so this is only
			// reachable when a lower level exists; the increase button works the same way for
			// higher levels.
			this.CurrentTaxCategory.ChangeTaxLevel(this.CurrentTaxCategory.CurrentTaxLevel - 1);
		}

		public void OnIncreaseButtonClick()
		{
			this.CurrentTaxCategory.ChangeTaxLevel(this.CurrentTaxCategory.CurrentTaxLevel + 1);
		}

		public void Refresh()
		{
			if (this.CurrentTaxCategory != null && this.CurrentTaxCategory.VillagerClass != null)
			{
				this.increaseButton.gameObject.SetActive(this.CurrentTaxCategory.GetNextTaxLevel() != null);
				this.decreaseButton.gameObject.SetActive(this.CurrentTaxCategory.GetPreviousTaxLevel() != null);
				this.increaseTooltipDisplayer.SetTooltipClient(this.CurrentTaxCategory.GetNextTaxLevel(), true);
				this.decreaseTooltipDisplayer.SetTooltipClient(this.CurrentTaxCategory.GetPreviousTaxLevel(), true);
				this.mainTooltipDisplayer.SetTooltipClient(this.CurrentTaxCategory.GetCurrentTaxLevel(), true);
				this.RefreshText();
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			// Skips unsubscribing when no TownManager instance exists any more.
			if (TPSingleton<TownManager>.Exist() && this.CurrentTaxCategory != null)
			{
				this.CurrentTaxCategory.OnTaxLevelChanged -= this.Refresh;
			}
		}

		protected override void RefreshText()
		{
			// Builds the key from the level number; for example, level 2 reads
			// CastlePopupTaxes_LevelName_2.
			this.taxLevelName.text = Localizer.Get(string.Format("{0}{1}", "CastlePopupTaxes_LevelName_", this.CurrentTaxCategory.CurrentTaxLevel));
		}

		[SerializeField]
		private Image classIcon;

		[SerializeField]
		private DataSpriteDictionary classIconsDico;

		[SerializeField]
		private TextMeshProUGUI taxLevelName;

		[SerializeField]
		private Button increaseButton;

		[SerializeField]
		private Button decreaseButton;

		[SerializeField]
		private TPGenericTooltipDisplayer mainTooltipDisplayer;

		[SerializeField]
		private TPGenericTooltipDisplayer decreaseTooltipDisplayer;

		[SerializeField]
		private TPGenericTooltipDisplayer increaseTooltipDisplayer;
	}
}
