/*
 * Base for popup elements whose text must follow the language and the villagers placed in the
 * event. Awake hooks RefreshText to localization changes and to each linked slot's villager
 * change. OnDestroy removes the same handlers. Subclasses supply RefreshText and must tolerate a
 * missing layout or content, since these callbacks can fire outside Refresh.
 */
using Kingdom.Run.Family;
using Kingdom.Run.Resource.Display;
using Kingdom.Run.Villager;
using UnityEngine;

namespace Kingdom.Run.TownEvent.EventPopup
{
	public abstract class EventTextElement : EventPopupElement
	{
		#region Fields

		/// <summary>
		/// Optional slots whose villager changes should redraw this text.
		/// </summary>
		[SerializeField] private EventPopupSlots popupSlots;

		#endregion

		#region Properties
		protected EventPopupSlots PopupSlots { get { return popupSlots; } }
		#endregion

		#region Methods

		public override void Refresh()
		{
			if (ContentLayout.EventContent == null)
				return;

			RefreshText();
		}

		protected virtual void Awake()
		{
			// The localizer's event is reached through its type, so the handler has to be removed
			// in OnDestroy or it would go on calling this object after it is destroyed.
			TPLib.Localization.Localizer.onLocalize += RefreshText;

			if (popupSlots != null && popupSlots.Slots.Length != 0)
			{
				for (int i = 0; i < popupSlots.Slots.Length; i++)
				{
					if (popupSlots.Slots[i] != null)
						popupSlots.Slots[i].OnVillagerChanged += RefreshOnVillagerChanged;
				}
			}
		}

		protected virtual void OnDestroy()
		{
			// Mirrors each subscription made in Awake.
			TPLib.Localization.Localizer.onLocalize -= RefreshText;

			if (popupSlots != null && popupSlots.Slots.Length != 0)
			{
				for (int i = 0; i < popupSlots.Slots.Length; i++)
				{
					if (popupSlots.Slots[i] != null)
						popupSlots.Slots[i].OnVillagerChanged -= RefreshOnVillagerChanged;
				}
			}
		}

		protected abstract void RefreshText();


		/// <summary>
		/// The new villager is not used; the whole text is rebuilt from the current content.
		/// </summary>
		protected virtual void RefreshOnVillagerChanged(Villager.Villager newVillager)
		{
			RefreshText();
		}



		#endregion
	}
}
