/*
 * Title of a villager slot in the house popup. It formats a localized key with the slot's villager
 * as the text actor. ChangeVillagerSlot moves the villager-changed subscription from the old slot
 * to the new one and refreshes. The subscription is also removed on destroy, and language changes
 * redraw the title through RefreshText.
 */
using Kingdom.Application.Localisation;
using Kingdom.Application.Localisation.TextFormatting;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Slot;
using System;
using TMPro;
using TPLib;
using TPLib.Localization;
using UnityEngine;

namespace Kingdom.Run.House.HousePopup
{
	public class HousePopupSlotTitle : DynamicLocalizedMonoBehaviour
	{
		[SerializeField]
		private TextMeshProUGUI slotTitleText;

		[SerializeField]
		private string slotTitleTextKey;

		public VillagerSlot CurrentVillagerSlot { get; protected set; }

		public void ChangeVillagerSlot(VillagerSlot newVillagerSlot)
		{
			// Returns early for the slot already held, so its handler is not added twice.
			if (newVillagerSlot == CurrentVillagerSlot)
			{
				return;
			}
			// Must run before CurrentVillagerSlot is reassigned, because it unsubscribes from the
			// slot stored there.
			RemoveVillagerSlotEvent();
			CurrentVillagerSlot = newVillagerSlot;
			if (newVillagerSlot != null)
			{
				newVillagerSlot.OnVillagerChanged += CheckVillagerChanged;
			}
			Refresh();
		}

		public void Refresh()
		{
			RefreshText();
		}

		/// <summary>
		/// The new villager is ignored; the title is rebuilt by reading it from the slot.
		/// </summary>
		protected void CheckVillagerChanged(Villager.Villager newVillager)
		{
			Refresh();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			RemoveVillagerSlotEvent();
		}

		protected override void RefreshText()
		{
			// With no formatting manager, the text is left unchanged.
			if (TPSingleton<TextFormattingManager>.Exist() && TPSingleton<TextFormattingManager>.Instance != null)
			{
				TextFormattingManager instance = TPSingleton<TextFormattingManager>.Instance;
				string slotTitle = Localizer.Get(slotTitleTextKey);
				ITextActor[] textActors = new ITextActor[1];
				ITextActor villager = CurrentVillagerSlot?.Villager;
				// An empty slot uses an EmptyTextActor with male gender, so the formatter always
				// receives one actor.
				textActors[0] = villager ?? new EmptyTextActor(TextGender.Male);
				slotTitleText.text = instance.Format(slotTitle, textActors);
			}
		}

		protected void RemoveVillagerSlotEvent()
		{
			if (CurrentVillagerSlot != null)
			{
				CurrentVillagerSlot.OnVillagerChanged -= CheckVillagerChanged;
			}
		}
	}
}
