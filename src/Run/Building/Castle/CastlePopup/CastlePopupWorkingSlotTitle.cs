/*
 * Shows a slot title built by formatting a localized key with the slot's villager as the text
 * actor, or a male empty actor when the slot is empty. Changing to a different slot refreshes the
 * title at once; the text stays unchanged while no TextFormattingManager instance exists.
 */
using Kingdom.Application.Localisation;
using Kingdom.Application.Localisation.TextFormatting;
using Kingdom.Run.Building.BuildingProduction;
using Kingdom.Run.Villager.Slot;
using TMPro;
using TPLib;
using TPLib.Localization;
using UnityEngine;

namespace Kingdom.Run.Building.Castle.CastlePopup
{
	public class CastlePopupWorkingSlotTitle : DynamicLocalizedMonoBehaviour
	{
		[SerializeField] private TextMeshProUGUI slotTitleText;
		[SerializeField] private string slotTitleTextKey;

		private VillagerSlot currentVillagerSlot;

		public void ChangeVillagerSlot(VillagerSlot newVillagerSlot)
		{
			if (newVillagerSlot == currentVillagerSlot)
			{
				return;
			}

			currentVillagerSlot = newVillagerSlot;

			Refresh();
		}

		public void Refresh()
		{
			RefreshText();
		}

		protected override void RefreshText()
		{
			if (TPSingleton<TextFormattingManager>.Instance != null)
			{
				slotTitleText.text = TPSingleton<TextFormattingManager>.Instance.Format(
					Localizer.Get(slotTitleTextKey),
					new ITextActor[] { (ITextActor)currentVillagerSlot.Villager ?? new EmptyTextActor(TextGender.Male) });
			}
		}
	}
}
