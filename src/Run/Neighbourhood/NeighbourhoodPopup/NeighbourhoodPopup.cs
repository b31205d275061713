/*
 * Popup for the neighbourhood screen that switches between two pages using a pages handler and
 * keeps a two-entry list of neighbour villagers. It refuses to open while the construction, event,
 * victory or dating popup is open. Opening shows the page for the handler's current index, reports
 * that tab as opened and refreshes localized fonts. Awake subscribes to the handler's page-change
 * event so every later switch also reports the tab; OnDestroy removes that subscription.
 */
using System.Collections.Generic;
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Popup;
using Kingdom.Run.Villager;
using TPLib;
using TPLib.Localization.Fonts;
using UnityEngine;

namespace Kingdom.Run.Neighbourhood.NeighbourhoodPopup
{
	public class NeighbourhoodPopup : Popup
	{
		[SerializeField] private NeighbourhoodPopupPagesHandler pagesHandler;
		[SerializeField] private GameObject[] goToggles;
		[SerializeField] private NeighbourhoodPopupPage1 page1;
		[SerializeField] private NeighbourhoodPopupPage2 page2;
		[SerializeField] private SimpleFontLocalizedParent simpleFontLocalizedParent;

		private List<Villager.Villager> listNeighbourVillagers = new List<Villager.Villager>();

		public bool TradeUnlocked => false;

		public NeighbourhoodPopupPagesHandler PagesHandler => pagesHandler;
		public List<Villager.Villager> ListNeighbourVillagers => listNeighbourVillagers;
		public NeighbourhoodPopupPage1 Page1 => page1;
		public NeighbourhoodPopupPage2 Page2 => page2;

		public override bool CanOpenPopup()
		{
			return
				base.CanOpenPopup() &&
				!TPSingleton<UILinker>.Instance.ConstructionPopup.CurrentOpened &&
				!TPSingleton<UILinker>.Instance.EventPopup.CurrentOpened &&
				!TPSingleton<UILinker>.Instance.VictoryPopup.CurrentOpened &&
				!TPSingleton<UILinker>.Instance.DatingPopup.CurrentOpened;
		}

		public override void Close()
		{
			// The pages are hidden only when closing is allowed, and only after base.Close has
			// run.
			if (!CanClosePopup()) return;

			base.Close();

			this.page1.Hide();
			this.page2.Hide();
		}

		public override void Open()
		{
			if (!CanOpenPopup()) return;

			base.Open();

			// DisplayPage1 and DisplayPage2 return early while IsOpened is false, so the page is
			// chosen after base.Open.
			ChangePage();
			TriggerOnPopupTabOpened(this.pagesHandler.CurrentPageIndex);
			this.simpleFontLocalizedParent?.RefreshChildren();
		}

		public override void Refresh()
		{
			this.page1.Refresh();
			this.page2.Refresh();
		}

		public void SetListNeighbourVillagers(Villager.Villager villagerA, Villager.Villager villagerB)
		{
			// If either villager is null, the list is left unchanged. The first call adds both
			// entries; later calls overwrite indices 0 and 1 in place instead of appending.
			if (villagerA == null || villagerB == null) return;

			if (this.listNeighbourVillagers.Count == 0)
			{
				this.listNeighbourVillagers.Add(villagerA);
				this.listNeighbourVillagers.Add(villagerB);
				return;
			}

			this.listNeighbourVillagers[0] = villagerA;
			this.listNeighbourVillagers[1] = villagerB;
		}

		public void ChangePage()
		{
			// Index 0 shows page 1; any other index shows page 2.
			if (this.pagesHandler.CurrentPageIndex == 0)
			{
				DisplayPage1();
			}
			else
			{
				DisplayPage2();
			}
		}

		public void DisplayPage1()
		{
			if (!this.IsOpened) return;

			this.page1.Show();
			this.page1.Refresh();
			this.page2.Hide();
		}

		public void DisplayPage2()
		{
			if (!this.IsOpened) return;

			this.page2.Show();
			this.page2.Refresh();
			this.page1.Hide();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			this.pagesHandler.OnPageChanged -= CheckPageChanged;
		}

		protected override void Start()
		{
			base.Start();

			// Switches to index 1 and then to 0, so the handler ends on the first page.
			this.pagesHandler.ChangePage(1, true);
			this.pagesHandler.ChangePage(0, true);
		}

		private void Awake()
		{
			this.pagesHandler.OnPageChanged += CheckPageChanged;
		}

		private void CheckPageChanged()
		{
			TriggerOnPopupTabOpened(this.pagesHandler.CurrentPageIndex);
		}
	}
}
