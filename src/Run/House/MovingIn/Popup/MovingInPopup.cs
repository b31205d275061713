/*
 * A popup that previews a merge between two families in two house displays. ChangeFamilies decides
 * which family goes in which display, and Refresh redraws both. Close also closes a leftover event
 * popup and restores game time when no event is running.
 */
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Popup;
using Kingdom.Run.Building.Castle;
using Kingdom.Run.Couple;
using Kingdom.Run.Family;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Slot;
using TMPro;
using TPLib;
using UnityEngine;
using TPLib.Localization;
using TPLib.Localization.Fonts;

namespace Kingdom.Run.House.MovingIn.Popup
{
    public class MovingInPopup : Application.Generic.Popup.Popup
    {
        [SerializeField] private MovingInPopupHouseDisplay firstHouse = null;
        [SerializeField] private MovingInPopupHouseDisplay secondHouse = null;
        [SerializeField] private GameObject noSecondHouseObject = null;
        [SerializeField] private TextMeshProUGUI noSecondHouseLabel = null;
        [SerializeField] private GameObject castleImageBg = null;
        [SerializeField] private GameObject houseImageBg = null;

        [SerializeField] private SimpleFontLocalizedParent simpleFontLocalizedParent;

        public Family.Family FirstFamily { get; set; }
        public Family.Family SecondFamily { get; set; }


        public void ChangeFamilies(Family.Family firstFamily, Family.Family secondFamily)
        {
            FirstFamily = firstFamily;
            SecondFamily = secondFamily;

            // When either family lives in the castle, only the first display is used. It shows the
            // castle family as owner and the other family as the one merging in, and the second
            // display is cleared.
            if (FirstFamily.Liveable is Building.Castle.Castle)
            {
                firstHouse.ChangeFamily(FirstFamily);
                firstHouse.ChangeMergeableFamily(SecondFamily);

                secondHouse.ChangeFamily(null);
                secondHouse.ChangeMergeableFamily(null);
            }
            else if (SecondFamily.Liveable is Building.Castle.Castle)
            {
                firstHouse.ChangeFamily(SecondFamily);
                firstHouse.ChangeMergeableFamily(FirstFamily);

                secondHouse.ChangeFamily(null);
                secondHouse.ChangeMergeableFamily(null);
            }
            else
            {
                // Otherwise each display shows one family with the other as its merge candidate,
                // so both directions of the merge are previewed.
                firstHouse.ChangeFamily(FirstFamily);
                firstHouse.ChangeMergeableFamily(SecondFamily);

                secondHouse.ChangeFamily(SecondFamily);
                secondHouse.ChangeMergeableFamily(FirstFamily);
            }

            // The placeholder replaces the second house when the owner is in the castle or the
            // second family has no home. Its label names either the castle case or the homeless
            // family by its owner's last name.
            noSecondHouseObject.SetActive(firstHouse.MergerHouse.IsCastle || SecondFamily?.Liveable == null);
            if (firstHouse.MergerHouse.IsCastle || SecondFamily?.Liveable == null)
            {
                noSecondHouseLabel.text = firstHouse.MergerHouse.IsCastle ? Localizer.Get("MovingIn_Popup_RoyalFamilyLiveInCastle") : Localizer.Format("MovingIn_Popup_NoHouseSecondFamily", firstHouse.MergeableFamily.MarriedCouple.Owner.Identity.LastName);
            }

            // Only one of the two backgrounds is active: the castle background when either family
            // lives in the castle, and the house background otherwise.
            castleImageBg.SetActive(FirstFamily.Liveable is Building.Castle.Castle || SecondFamily?.Liveable is Building.Castle.Castle);
            houseImageBg.SetActive(!(FirstFamily.Liveable is Building.Castle.Castle) && !(SecondFamily?.Liveable is Building.Castle.Castle));
        }

        public override void Open()
        {
            base.Open();

            // Child text fonts are refreshed on every open.
            simpleFontLocalizedParent?.RefreshChildren();
        }

        public override void Close()
        {
            if (!CanClosePopup()) return;

            base.Close();

            // If no event is running but the event popup is still open, it is closed here and game
            // time is restored.
            if (TPSingleton<TownManager>.Instance.EventOwner.CurrentEvent == null
                && TPSingleton<UILinker>.Instance.EventPopup.CurrentOpened)
            {
                TPSingleton<UILinker>.Instance.EventPopup.Close();
                TPSingleton<TownManager>.Instance.EventOwner.RestoreTimeAfterLastEventClosed();
            }
        }

        public override void Refresh()
        {
            firstHouse.Refresh();
            secondHouse.Refresh();
        }

        public override void AddCloseEvent()
        {
            
        }

        public override void RemoveCloseEvent()
        {
            
        }
    }
}
