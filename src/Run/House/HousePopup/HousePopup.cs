/*
 * Shows one liveable, either a house or the castle, with its family pages, relation panel and
 * background, and lets the player step through the road's houses. ChangeLiveable stores the new
 * target, passes it to the relation panel and the family page parent, then raises
 * OnLiveableChanged. Refresh then redraws everything for that target, so the two are called in
 * that order. Open subscribes previous/next input to the house-stepping handlers, and Close
 * unsubscribes them and clears the liveable. Start builds the working background dictionary and
 * hooks every family page's events; OnDestroy removes them.
 */
using System;
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Popup;
using Kingdom.Run.Building.Castle;
using Kingdom.Run.Resource.Display;
using Kingdom.Run.Town;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.House.HousePopup
{
    using Application.Input;

    public class HousePopup : Popup
    {
        [SerializeField] private HousePopupFamilyPageParent familyPageParent;
        [SerializeField] private HousePopupFamilyPage[] familyPages;
        [SerializeField] private HousePopupRelationPanel relationPanel;
        [SerializeField] private GameObject castleBackground;
        [SerializeField] private HouseAnimationsDictionary houseAnimationsDictionary;
        [SerializeField] private Transform popupBGParent;
        [SerializeField] private CanvasGroup resourcesBarCanvasGroup;

        public bool IsLiveableCastle { get; protected set; }

        private HouseAnimationsDictionary HouseAnimationsDictionary { get; set; }
        public ILiveable Liveable { get; private set; }

        public event Action OnLiveableChanged = delegate { };

        public override bool CanOpenPopup()
        {
            // Opening is refused while the construction, event, victory or dating popup is open.
            return base.CanOpenPopup() &&
                   !UILinker.Instance.ConstructionPopup.CurrentOpened &&
                   !UILinker.Instance.EventPopup.CurrentOpened &&
                   !UILinker.Instance.VictoryPopup.CurrentOpened &&
                   !UILinker.Instance.DatingPopup.CurrentOpened;
        }

        public void ChangeLiveable(ILiveable newLiveable)
        {
            // Because of this reference check, a repeated ChangeLiveable(null) from Close and then
            // OnDestroy notifies the panels only once.
            if (newLiveable == Liveable)
                return;

            Liveable = newLiveable;
            // The castle is not taken from the road's house list, so the index getters below
            // return -1 while it is shown.
            IsLiveableCastle = Liveable is Castle;

            relationPanel.ChangeLiveable(Liveable);
            familyPageParent.ChangeLiveable(Liveable);

            OnLiveableChanged();
        }

        public override void Close()
        {
            // Base close, hide the pages, then clear the liveable so the panels receive null, and
            // finally drop the input handlers that Open added.
            if (!CanClosePopup()) return;

            base.Close();
            familyPageParent.Hide();
            ChangeLiveable(null);

            InputActionManager.Instance.OnSelectPreviousPerformed -= SelectPreviousHouse;
            InputActionManager.Instance.OnSelectNextPerformed     -= SelectNextHouse;
        }

        public int GetNextHouseIndex()
        {
            // -1 means no stepping. Example with 3 houses: the current index 2 gives 3, which
            // wraps to 0. A liveable missing from the list gets IndexOf -1, which gives 0.
            if (!CurrentOpened || IsLiveableCastle) return -1;
            var currentHouseIndex = TownManager.Instance.Road.Houses.IndexOf(Liveable as House);
            var nextHouseIndex    = currentHouseIndex + 1;
            if (nextHouseIndex >= TownManager.Instance.Road.Houses.Count) nextHouseIndex = 0;

            return nextHouseIndex;
        }

        public int GetPreviousHouseIndex()
        {
            // Example with 3 houses: index 0 gives -1, which wraps to 2. With an empty list the
            // wrap gives Count - 1 = -1, so callers stop there.
            if (!CurrentOpened || IsLiveableCastle) return -1;
            var currentHouseIndex = TownManager.Instance.Road.Houses.IndexOf(Liveable as House);
            var nextHouseIndex    = currentHouseIndex - 1;
            if (nextHouseIndex < 0) nextHouseIndex = TownManager.Instance.Road.Houses.Count - 1;

            return nextHouseIndex;
        }

        public override void Open()
        {
            // Input handlers are added only when the open actually happens, which matches Close
            // removing them.
            if (!CanOpenPopup()) return;

            base.Open();

            relationPanel.Open();
            InputActionManager.Instance.OnSelectPreviousPerformed += SelectPreviousHouse;
            InputActionManager.Instance.OnSelectNextPerformed     += SelectNextHouse;
        }

        public override void Refresh()
        {
            // Refresh does not set the target itself; ChangeLiveable must have run first, as in
            // SelectPreviousHouse and SelectNextHouse.
            familyPageParent.Show();
            familyPageParent.Refresh();
            relationPanel.Refresh();
            RefreshResourcesBarDisplay();
            RefreshBackground();
        }

        public void RefreshBackground()
        {
            // The castle uses the fixed castle background object and hides the dictionary's
            // backgrounds. A house picks its background by Liveable.Size, so this branch needs a
            // liveable to be set.
            if (IsLiveableCastle)
            {
                castleBackground?.SetActive(true);
                HouseAnimationsDictionary?.HideBackgrounds();
            }
            else
            {
                castleBackground?.SetActive(false);
                HouseAnimationsDictionary.FindBackground(Liveable.Size);
            }
        }

        public void RefreshResourcesBarDisplay()
        {
            // Alpha is set to 1 or 0. With no current page it is left at its last value.
            if (familyPageParent.CurrentFamilyPage != null)
                resourcesBarCanvasGroup.alpha = familyPageParent.CurrentFamilyPage.CanDislayResourcesBar ? 1 : 0;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // The handlers are removed here only if the popup is still open, because Close already
            // removed them otherwise.
            if (InputActionManager.Exist() && IsOpened)
            {
                InputActionManager.Instance.OnSelectPreviousPerformed -= SelectPreviousHouse;
                InputActionManager.Instance.OnSelectNextPerformed     -= SelectNextHouse;
            }

            if (familyPages != null && familyPages.Length > 0)
                for (var i = 0; i < familyPages.Length; i++)
                {
                    familyPages[i].OnCanDisplayResourcesBarChanged -= RefreshResourcesBarDisplay;
                    familyPages[i].OnNextHouseClick                -= SelectNextHouse;
                    familyPages[i].OnPreviousHouseClick            -= SelectPreviousHouse;
                }

            ChangeLiveable(null);
        }

        protected override void Start()
        {
            base.Start();

            // The working dictionary is a new instance filled from the serialized one, with its
            // background parent set. RefreshBackground uses this instance, so it is only ready
            // after Start.
            HouseAnimationsDictionary = houseAnimationsDictionary.CreateInstance();
            HouseAnimationsDictionary.Copy(houseAnimationsDictionary);
            HouseAnimationsDictionary.ParentBg = popupBGParent;

            if (familyPages != null && familyPages.Length > 0)
                for (var i = 0; i < familyPages.Length; i++)
                {
                    // Every page's resources-bar change and next/previous clicks are routed back
                    // to this popup.
                    familyPages[i].OnCanDisplayResourcesBarChanged += RefreshResourcesBarDisplay;
                    familyPages[i].OnNextHouseClick                += SelectNextHouse;
                    familyPages[i].OnPreviousHouseClick            += SelectPreviousHouse;
                }
        }

        private void SelectPreviousHouse()
        {
            // Shared by the input action and the page buttons; -1 from the getter means closed,
            // showing the castle, or an empty road.
            var previousHouseIndex = GetPreviousHouseIndex();
            if (previousHouseIndex == -1) return;
            ChangeLiveable(TownManager.Instance.Road.Houses[previousHouseIndex]);
            Refresh();
        }

        private void SelectNextHouse()
        {
            var nextHouseIndex = GetNextHouseIndex();
            if (nextHouseIndex == -1) return;
            ChangeLiveable(TownManager.Instance.Road.Houses[nextHouseIndex]);
            Refresh();
        }
    }
}
