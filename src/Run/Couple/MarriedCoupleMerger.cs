/*
 * Decides which of two villagers about to marry keeps their house and whether moving in needs
 * handling, and builds the warning text shown when a house lacks room. GetHouseData feeds both
 * owner pickers and the warning builder. A villager counts as housed only when their family has a
 * liveable they own, and the empty child slots in it are compared with the other side's child
 * count. When either villager holds the castle, IsThereSovereign steers callers to the royal
 * branch, where the sovereign side keeps the home whatever the room. Otherwise the house with
 * room, or with more room, wins.
 */
using System.Collections.Generic;
using System.Text;
using Kingdom.Application.Formula;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Identity;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Couple
{
    public static class MarriedCoupleMerger
    {
        /// <summary>
        /// A villager without a liveable, or one the married couple does not mark as owner, reports
        /// -1 free slots. IsThereEnoughSlotsInHouse then treats that as no room even for zero
        /// children, since -1 &gt;= 0 is false.
        /// </summary>
        public static void GetHouseData(Villager.Villager villager, out bool ownsALiveable, out int freeSlotsInHouse)
        {
            ownsALiveable = villager.Family.Liveable != null && villager.Family.MarriedCouple.IsOwner(villager);
            freeSlotsInHouse = !ownsALiveable ? -1 : villager.Family.Liveable.GetEmptyChildSlots().Length;
        }

        /// <summary>
        /// Room means at least as many empty child slots as children brought by the other side: 3
        /// free slots and 3 children fits, 2 and 3 does not.
        /// </summary>
        public static bool IsThereEnoughSlotsInHouse(int freeSlotsInHouse, int childrenInSecondHouse)
        {
            return freeSlotsInHouse >= childrenInSecondHouse;
        }

        /// <summary>
        /// Each villager is matched by Id against the castle's owner slot. A null villager, a
        /// missing TownManager or castle, or a castle with no sovereign gives false.
        /// isFirstSovereign only reports the first villager, so a true result with it false means
        /// the second one holds the castle.
        /// </summary>
        public static bool IsThereSovereign(Villager.Villager firstVillager, Villager.Villager secondVillager, out bool isFirstSovereign)
        {
            isFirstSovereign = firstVillager != null && TPSingleton<TownManager>.Instance?.BuildingOwner.Castle != null && TPSingleton<TownManager>.Instance.BuildingOwner.Castle.HasSovereign() && TPSingleton<TownManager>.Instance.BuildingOwner.Castle.OwnerSlot.Villager.Id == firstVillager.Id;
            bool isSecondSovereign = secondVillager != null && TPSingleton<TownManager>.Instance?.BuildingOwner.Castle != null && TPSingleton<TownManager>.Instance.BuildingOwner.Castle.HasSovereign() && TPSingleton<TownManager>.Instance.BuildingOwner.Castle.OwnerSlot.Villager.Id == secondVillager.Id;

            return isFirstSovereign || isSecondSovereign;
        }

        /// <summary>
        /// The sovereign side becomes owner and the other becomes partner. Moving in needs handling
        /// only when the sovereign's house lacks slots for the partner's children. Both villagers
        /// must be non-null, since their families are read.
        /// </summary>
        public static void GetRoyalOwnerAndPartner(Villager.Villager firstVillager, Villager.Villager secondVillager, bool isFirstSovereign, out Villager.Villager owner, out Villager.Villager partner, out bool shouldManageMovingIn)
        {
            GetHouseData(firstVillager, out bool ownsALiveableForFirst, out int freeSlotsInFirstHouse);
            GetHouseData(secondVillager, out bool ownsALiveableForSecond, out int freeSlotsInSecondHouse);
            bool isRoomForSuitorInFirstVillagerHouse = IsThereEnoughSlotsInHouse(freeSlotsInFirstHouse, secondVillager.Family.Children.Count);
            bool isRoomForSuitorInSecondVillagerHouse = IsThereEnoughSlotsInHouse(freeSlotsInSecondHouse, firstVillager.Family.Children.Count);
            shouldManageMovingIn = !(isFirstSovereign ? isRoomForSuitorInFirstVillagerHouse : isRoomForSuitorInSecondVillagerHouse);

            owner = isFirstSovereign ? firstVillager : secondVillager;
            partner = isFirstSovereign ? secondVillager : firstVillager;
        }

        public static void GetOwnerAndPartner(Villager.Villager firstVillager, Villager.Villager secondVillager, out Villager.Villager owner, out Villager.Villager partner, out bool shouldManageMovingIn)
        {
            GetHouseData(firstVillager, out bool ownsALiveableForFirst, out int freeSlotsInFirstHouse);
            GetHouseData(secondVillager, out bool ownsALiveableForSecond, out int freeSlotsInSecondHouse);
            bool isRoomForSuitorInFirstVillagerHouse = IsThereEnoughSlotsInHouse(freeSlotsInFirstHouse, secondVillager.Family.Children.Count);
            bool isRoomForSuitorInSecondVillagerHouse = IsThereEnoughSlotsInHouse(freeSlotsInSecondHouse, firstVillager.Family.Children.Count);
            // Both housed: moving in is flagged only when neither house fits the other's children.
            // The second villager takes ownership when only their house fits, or when both fit and
            // theirs has strictly more free slots; every other case, ties included, keeps the
            // first as owner. Example: 2 free in the first house and 4 in the second, both
            // fitting, makes the second the owner.
            if (ownsALiveableForFirst && ownsALiveableForSecond)
            {
                shouldManageMovingIn = !isRoomForSuitorInFirstVillagerHouse && !isRoomForSuitorInSecondVillagerHouse;
                if ((isRoomForSuitorInFirstVillagerHouse && isRoomForSuitorInSecondVillagerHouse && freeSlotsInFirstHouse < freeSlotsInSecondHouse) || (!isRoomForSuitorInFirstVillagerHouse && isRoomForSuitorInSecondVillagerHouse))
                {
                    owner = secondVillager;
                    partner = firstVillager;
                }
                else
                {
                    owner = firstVillager;
                    partner = secondVillager;
                }
            }
            else if (ownsALiveableForFirst || ownsALiveableForSecond)
            {
                shouldManageMovingIn = ownsALiveableForFirst ? !isRoomForSuitorInFirstVillagerHouse : !isRoomForSuitorInSecondVillagerHouse;
                owner = ownsALiveableForFirst ? firstVillager : secondVillager;
                partner = ownsALiveableForFirst ? secondVillager : firstVillager;
            }
            else
            {
                // Neither housed: there is no house to move into, so the first villager owns by
                // default and nothing is flagged.
                shouldManageMovingIn = false;
                owner = firstVillager;
                partner = secondVillager;
            }
        }

        public static StringBuilder GetWarningTextIfNotEnoughPlaceInHouse(Villager.Villager single, Villager.Villager suitor)
        {
            StringBuilder warningStr = new StringBuilder();
            // Sovereign branch: lists the other side's children that the sovereign's house cannot
            // host, one per line as " - name - age label". The plural key is used only when more
            // than one child is listed.
            if (IsThereSovereign(single, suitor, out bool isSingleSovereign))
            {
                List<Villager.Villager> childrenWithoutHouse = new List<Villager.Villager>();
                if (isSingleSovereign)
                {
                    single.Family.Liveable.CanHostChildren(suitor.Family.Children, out _, out childrenWithoutHouse);
                }
                else
                {
                    suitor.Family.Liveable.CanHostChildren(single.Family.Children, out _, out childrenWithoutHouse);
                }

                warningStr.AppendLocalised("MovingIn_DatingInfos_FirstPart_Castle")
                    .AppendLine();
                for (int i = 0; i < childrenWithoutHouse.Count; i++)
                {
                    warningStr.AppendSpace().Append("-")
                        .AppendSpace()
                        .Append(childrenWithoutHouse[i].Identity.FullName)
                        .AppendSpace().Append("-")
                        .AppendSpace()
                        .Append("<style=\"Number\">").Append(childrenWithoutHouse[i].Age).Append("</style>")
                        .AppendSpace().AppendLocalised("VillagerBar_Tooltip_Age")
                        .AppendLine();
                }
                warningStr.AppendLocalised(childrenWithoutHouse.Count > 1 ? "MovingIn_DatingInfos_HomelessOrphans" : "MovingIn_DatingInfos_HomelessOrphan");
            }
            else
            {
                // Non-sovereign branch: each housed side reports how many of the other's children
                // would be left without a slot. A side with no liveable keeps 99, so Mathf.Min
                // takes the housed side's count. Example: the single's house would leave 2
                // children out and the suitor owns nothing, so Min(2, 99) = 2 and the plural key
                // is formatted with 2.
                GetHouseData(single, out bool singleOwnsALiveable, out int singleFreeSlots);
                GetHouseData(suitor, out bool suitorOwnsALiveable, out int suitorFreeSlots);
                int potentialOrphansNumberInCaseOfMarriage = 99;
                int potentialPartnerOrphansNumberInCaseOfMarriage = 99;
                if (singleOwnsALiveable)
                {
                    single.Family.Liveable.CanHostChildren(suitor.Family.Children, out potentialOrphansNumberInCaseOfMarriage, out _);
                }

                if (suitorOwnsALiveable)
                {
                    suitor.Family.Liveable.CanHostChildren(single.Family.Children, out potentialPartnerOrphansNumberInCaseOfMarriage, out _);
                }

                int potentialOrphansNumberInCaseOfMarriageResult = Mathf.Min(potentialOrphansNumberInCaseOfMarriage, potentialPartnerOrphansNumberInCaseOfMarriage);
                //Not enough place
                warningStr.AppendLocalised("MovingIn_DatingInfos_FirstPart");
                // Zero potential orphans ends the sentence with a period; one uses the singular
                // key, and more uses the formatted plural.
                if (potentialOrphansNumberInCaseOfMarriageResult > 0)
                {
                    warningStr.AppendSpace();
                    if (potentialOrphansNumberInCaseOfMarriageResult == 1)
                    {
                        warningStr.AppendLocalised("MovingIn_DatingInfos_PotentialOrphan");
                    }
                    else
                    {
                        warningStr.AppendFormatLocalised("MovingIn_DatingInfos_PotentialOrphans", potentialOrphansNumberInCaseOfMarriageResult);
                    }
                }
                else
                {
                    warningStr.Append(".");
                }
            }

            return warningStr;
        }
    }
}
