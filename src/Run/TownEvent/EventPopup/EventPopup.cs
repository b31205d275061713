/*
 * Shows one event's content by keeping at most one background instance and one layout instance
 * under the popup. ChangeContent swaps or reuses each of them by comparing old and new content.
 * Reusing an instance keeps its ambiance playing and its show animation from replaying.
 */
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Popup;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.TownEvent.EventPopup
{
	public class EventPopup : Popup
	{
		#region Fields
		[SerializeField] private Image layoutBG;
		[SerializeField] private Transform eventBgContainer;

		/// <summary>
		/// Instance of the current content's background prefab, created under eventBgContainer.
		/// </summary>
		EventBackground currentBg;
		/// <summary>
		/// Live layout instance, or null when the current content has none.
		/// </summary>
		EventContentLayout currentLayout;
		#endregion

		#region Properties
		public EventContent EventContent { get; private set; }
		#endregion

		#region Methods

		#region Display
		public override void AddCloseEvent()
		{ }

		public void ChangeContent(EventContent newEventContent)
		{
			if (newEventContent == EventContent)
				return;

			if (currentBg != null)
			{
				// The old background is stopped and destroyed when the new content has no
				// background, or a different background prefab than the current content.
				if (newEventContent?.EventBgPrefab == null || (EventContent.EventBgPrefab != newEventContent?.EventBgPrefab))
				{
					currentBg.StopAmbiance();
					Destroy(currentBg.gameObject);
				}
			}
			if (newEventContent?.EventBgPrefab != null)
			{
				// A background is created only when there is no previous content or its prefab
				// differs, so the same prefab keeps its running ambiance.
				if (EventContent == null || EventContent.EventBgPrefab != newEventContent.EventBgPrefab)
				{
					currentBg = Instantiate(newEventContent.EventBgPrefab, eventBgContainer);
					currentBg.PlayAmbiance();
				}
			}

			// Layouts are matched by Id, not by instance. A null new content gives a null Id, so
			// an existing layout counts as changed and is hidden. Two equal Ids reuse the current
			// instance.
			bool doesLayoutChanged = newEventContent?.Layout.Id != currentLayout?.Id;
			if (doesLayoutChanged)
			{
				if (currentLayout != null)
				{
					currentLayout.Hide();
					// The content is cleared after Hide, so the outgoing layout holds no reference
					// to the event while it animates out.
					currentLayout.ChangeContent(null);
					currentLayout = null;
				}

				if (newEventContent?.Layout != null)
				{
					currentLayout = Instantiate(newEventContent.Layout, transform);
				}
			}

			if (currentLayout != null)
			{ 
				currentLayout.ChangeContent(newEventContent);
				currentLayout.Refresh();

				// Show runs only for a freshly created layout. A reused one just gets the new
				// content and a Refresh.
				if (doesLayoutChanged)
					currentLayout.Show();
			}

			//Hide the tooltip so it doesn't stay at an outdated position.
			if (TPLib.TPSingleton<UILinker>.Instance.DefaultEventChoiceTooltip.Displayed)
				TPLib.TPSingleton<UILinker>.Instance.DefaultEventChoiceTooltip.Hide();

			EventContent = newEventContent;
		}

		public override void Refresh()
		{ }

		public override void RemoveCloseEvent()
		{ }

		protected override void Start()
		{
			base.Start();

			// Only the ambiance is stopped when closing finishes; the background object stays in
			// place.
			OnPopupFinishClosing += StopAmbiance;
		}

		void StopAmbiance()
		{
			if (currentBg != null)
			{
				currentBg.StopAmbiance();
			}
		}
		#endregion

		#endregion
	}
}
