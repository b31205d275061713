/*
 * Character sheet popup for one villager, split into pages that a page handler switches between.
 * Open initialises every page, hooks the previous/next input to cycle villagers, picks a villager
 * if none is set, and may force a page based on the villager's state. Close removes the input
 * hooks and clears the villager. A villager change is forwarded to the current page only, and
 * RefreshOnPageChanged moves the villager from the old page to the new one. The resource bar sits
 * in its default position only while page 1 is current.
 */
using System;
using System.Collections.Generic;
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Popup;
using Kingdom.Application.Generic.Tween;
using Kingdom.Application.Input;
using Kingdom.Run.Resource.Display;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Identity;
using TPLib;
using TPLib.Localization.Fonts;
using UnityEngine;
using UnityEngine.Serialization;

namespace Kingdom.Run.Villager.VillagerPopup
{
    public class VillagerPopup : Popup
    {
        [FormerlySerializedAs("characterSheetPagesHandler")] [SerializeField] VillagerPopupPagesHandler villagerPopupPagesHandler = default;

        [SerializeField] ResourcesMultipleBarsDisplay resourcesMultipleBarsDisplay = default;
        [SerializeField] VillagerPopupPage defaultPage = default;
        [SerializeField] List<VillagerPopupPage> pages = default;
        [SerializeField] UIMovable resourceBarMovable = default;
        [SerializeField] SimpleFontLocalizedParent simpleFontLocalizedParent = default;

        /// <summary>
        /// Page currently shown. It starts as defaultPage in Awake and afterwards follows the
        /// handler's CurrentPageIndex.
        /// </summary>
        VillagerPopupPage currentPage = default;

        public List<VillagerPopupPage> Pages => pages;

        public Villager Villager { get; private set; }

        /// <summary>
        /// Last non-null villager shown, kept so that reopening the popup returns to it.
        /// </summary>
        Villager previousVillager;

        /// <summary>
        /// Reassigned from GetVillagerList on every selection call rather than reused between
        /// calls.
        /// </summary>
        List<Villager> villagerList;
        

        public void ChangeVillager(Villager newVillager)
        {
            if (newVillager == this.Villager) { return; }

            // Only a real villager is remembered, so Close setting null does not erase
            // previousVillager.
            if (this.Villager != null)
            {
                previousVillager = this.Villager;
            }

            this.Villager = newVillager;

            // Only the current page is told; other pages receive the villager when they become
            // current.
            currentPage.ChangeVillager(Villager);
        }

        public override void Close()
        {
            if (!this.CanClosePopup()) { return; }

            InputActionManager.Instance.OnSelectPreviousPerformed -= this.SelectPreviousVillager;
            InputActionManager.Instance.OnSelectNextPerformed -= this.SelectNextVillager;
            resourceBarMovable.MoveToOtherPos();
            base.Close();

            // Clearing the villager after closing lets the current page unsubscribe, while
            // previousVillager still holds it for the next Open.
            ChangeVillager(null);
        }

        [ContextMenu("Open and Refresh")]
        public override void Open()
        {
            if (!this.CanOpenPopup()) { return; }

            // Every page is initialised on every open, not only the first time.
            this.pages.ForEach(x => x.Init());

            InputActionManager.Instance.OnSelectPreviousPerformed += this.SelectPreviousVillager;
            InputActionManager.Instance.OnSelectNextPerformed += this.SelectNextVillager;
            base.Open();

            // With no villager, the last one shown is reused, otherwise a random living villager.
            // The int Random.Range excludes its maximum, so any index from 0 to Count-1 can be
            // picked.
            if (Villager == null)
            {
                ChangeVillager(previousVillager != null ? previousVillager :
                                TownManager.Instance.VillagerOwner.LivingVillagers[UnityEngine.Random.Range(0, TownManager.Instance.VillagerOwner.LivingVillagers.Count)]);
            }

            // The index is captured before the forced page changes so the check below can tell
            // whether the page changed.
            int lastIndex = villagerPopupPagesHandler.CurrentPageIndex;
            // A villager outside town forces page 0 and a dead one forces page 2; the dead check
            // comes second, so it wins when both apply.
            if ( !this.Villager.IsInTown ) { villagerPopupPagesHandler.ChangePage(0, true); }
            if (this.Villager.IsDead) { villagerPopupPagesHandler.ChangePage(2, true); }
            
            if (villagerPopupPagesHandler.CurrentPageIndex != 1)
            {
                resourceBarMovable.MoveToOtherPos();
            }
            else
            {
                resourceBarMovable.MoveToDefaultPos();
            }
            
            // When no page change took place, the tab-opened event is raised here directly.
            if (lastIndex == villagerPopupPagesHandler.CurrentPageIndex) { TriggerOnPopupTabOpened(villagerPopupPagesHandler.CurrentPageIndex); }

            this.Refresh();

            simpleFontLocalizedParent?.RefreshChildren();
        }

        public override void Refresh()
        {
            currentPage.Refresh();
            this.RefreshResourcesBars();
        }

        public List<Villager> GetVillagerList()
        {
            // Villagers outside town cycle through the neighbourhood popup's list, and villagers
            // in town cycle through the living villagers.
            if (!this.Villager.IsInTown) { return UILinker.Instance.NeighbourhoodPopup.ListNeighbourVillagers; }

            return TownManager.Instance.VillagerOwner.LivingVillagers;
        }

        public void SelectPreviousVillager()
        {
            // Does nothing unless CurrentOpened is true.
            if (!this.CurrentOpened) { return; }

            villagerList = GetVillagerList();

            // Wraps to the last entry: with 4 villagers and the current one at index 0, newIndex
            // is -1 and becomes 3. A villager missing from the list gives IndexOf -1, so -2 also
            // wraps to the last entry.
            int newIndex = villagerList.IndexOf(Villager) - 1;
            if (newIndex < 0)
            {
                newIndex = villagerList.Count - 1;
            }


            ChangeVillager(villagerList[newIndex]);
            this.Refresh();
        }

        public void SelectNextVillager()
        {
            if (!this.CurrentOpened) { return; }
            villagerList = GetVillagerList();

            // Wraps to the first entry: with 4 villagers and the current one at index 3, newIndex
            // 4 becomes 0. A villager missing from the list gives -1 + 1 = 0, the first entry.
            int newIndex = villagerList.IndexOf(Villager) + 1;
            if (newIndex >= villagerList.Count)
            {
                newIndex = 0;
            }

            ChangeVillager(villagerList[newIndex]);
            this.Refresh();
        }

        public void DisplayPageRelation(Villager villagerA, Villager villagerB)
        {
            // Switches to page 1, which is then cast to VillagerPopupPageRelations so villagerB
            // can be set as the other villager.
            villagerPopupPagesHandler.ChangePage(1, false);

            (Pages[1] as VillagerPopupPageRelations).ChangeOtherVillager(villagerB);
        }

        public int GetCurrentVillagerIndex()
        {
            villagerList = this.GetVillagerList();
            return villagerList.IndexOf(Villager);
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (InputActionManager.Exist())
            {
                InputActionManager.Instance.OnOpenVillagerPopupPerformed -= OpenOrClosePopup;

                // The select handlers are attached only while the popup is open, so they are
                // removed here only in that case; otherwise Close has already removed them.
                if (IsOpened)
                {
                    InputActionManager.Instance.OnSelectPreviousPerformed -= this.SelectPreviousVillager;
                    InputActionManager.Instance.OnSelectNextPerformed -= this.SelectNextVillager;
                }
            }

            villagerPopupPagesHandler.OnPageChanged -= this.RefreshOnPageChanged;
            villagerPopupPagesHandler.OnPageChanged -= this.CheckPageChanged;
        }

        void Awake()
        {
            // The open/close toggle stays subscribed for the popup's whole lifetime, unlike the
            // select handlers.
            InputActionManager.Instance.OnOpenVillagerPopupPerformed += OpenOrClosePopup;

            this.currentPage = this.defaultPage;
            this.currentPage.Display();

            // Both handlers run on each page change, in subscription order: RefreshOnPageChanged
            // swaps the shown page, then CheckPageChanged raises the tab-opened event.
            villagerPopupPagesHandler.OnPageChanged += RefreshOnPageChanged;
            villagerPopupPagesHandler.OnPageChanged += this.CheckPageChanged;


        }


        void CheckPageChanged()
        {
            TriggerOnPopupTabOpened(villagerPopupPagesHandler.CurrentPageIndex);
        }

        /// <summary>
        /// Detaches the villager from the old page before hiding it so the page drops its
        /// subscriptions. It then shows the page at the handler's index and attaches the current
        /// villager to it.
        /// </summary>
        void RefreshOnPageChanged()
        {
            if (currentPage != null)
            {
                this.currentPage.ChangeVillager(null);
                this.currentPage.Hide();
            }

            // The old index tells whether the resource bar is leaving page 1; the bar is moved
            // away only in that case.
            var lastIndex = this.pages.IndexOf(currentPage);

            this.currentPage = this.pages[villagerPopupPagesHandler.CurrentPageIndex];
            if (currentPage != null)
            {
                this.currentPage.Display();
                this.currentPage.ChangeVillager(Villager);
                this.currentPage.Refresh();
                
                if (villagerPopupPagesHandler.CurrentPageIndex == 1)
                {
                    resourceBarMovable.MoveToDefaultPos();
                }
                else
                {
                    if (lastIndex == 1)
                    {
                        resourceBarMovable.MoveToOtherPos();
                    }
                }
            }
        }

        /// <summary>
        /// A single input toggles the popup: it opens when allowed and otherwise closes when
        /// allowed.
        /// </summary>
        void OpenOrClosePopup()
        {
            if (this.CanOpenPopup())
            {
                this.Open();
            }
            else
            {
                if (this.CanClosePopup())
                {
                    this.Close();
                }
            }
        }

        void RefreshResourcesBars()
        {
            // The bars are relinked to the town's resources on every refresh.
            resourcesMultipleBarsDisplay.ChangeLinkedResources(TownManager.Instance.ResourcesOwner);
        }
    }
}
