/*
 * Handles marriage between two villagers: it checks whether a pair may marry, merges their
 * families, splits them again on a break-up, decides when the couple may expect a baby, and saves
 * and loads the couple's state. A marriage runs through TryMarry, then CanMarry, then Marry, which
 * picks the owner and partner and either calls MergeFamily directly or opens the moving-in popup
 * for the player to decide. MergeFamilies is a later entry point into MergeFamily that passes no
 * affection, so the static MergerHouse.MergedCoupleAffection set by TryMarry carries the value
 * over. BreakUp undoes the merge in the reverse direction and raises static events before and
 * after.
 */
using System;
using System.Collections.Generic;
using Framework.Save;
using Kingdom.Application.Generic;
using Kingdom.Run.Building.Castle;
using Kingdom.Run.Couple.Affection;
using Kingdom.Run.Family;
using Kingdom.Run.House;
using Kingdom.Run.House.MovingIn;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.FilterBar.VillagerGroups;
using Kingdom.Run.Villager.SocialRelation;
using Kingdom.Run.Villager.Trait;
using TPLib;
using TPLib.Debugging;
using TPLib.Debugging.Console;
using UnityEngine;

namespace Kingdom.Run.Couple;

public class MarriedCouple : Couple, ISerializable
{
    /// <summary>
    /// Passed to OnBeforeBreakingUp so listeners can tell why a couple is ending. Inside this class
    /// only Player is used, by the debug command and by Marry when it ends existing marriages.
    /// </summary>
    public enum EBreakUpSource
    {
        Player,
        Event,
        Death,
        Affection
    }

    
    /// <summary>
    /// Adds the history, the baby timer and the no-babies flag to the base couple data. Serialize
    /// writes these fields and Deserialize reads them back.
    /// </summary>
    public class MarriedCoupleSerialized : CoupleSerialized
    {
        public CoupleHistory.CoupleHistorySerialized HistorySerialized { get; set; }

        public int BabyTimer { get; set; }

        public bool NoBabies { get; set; }
    }

    
    public MarriedCouple(Villager.Villager owner, Villager.Villager partner = null)
        : base(owner, partner)
    {
        // Every married couple gets its own history at construction, so CoupleHistory is never
        // null after this.
        CoupleHistory = new CoupleHistory(this);
    }

    public CoupleHistory CoupleHistory { get; private set; }

    public bool IsForcingNoBabies { get; private set; }
    /// <summary>
    /// Two villagers are treated as same-sex when their Female flags match. A single villager is
    /// never counted.
    /// </summary>
    public bool IsHomoparental => Partner != null && Owner.Identity.PhysicalIdentity.Female == Partner.Identity.PhysicalIdentity.Female;

    /// <summary>
    /// Reset to 0 by InitTryToExpectABabyTime at each marriage and restored from BabyTimer on load.
    /// This class never advances it.
    /// </summary>
    public int TryToExpectABabyCurrentTime { get; set; }

    /// <summary>
    /// The static events below start with an empty delegate, so raising them without the ?. check
    /// cannot fail for lack of subscribers.
    /// </summary>
    public event Action OnIsForcingNoBabiesChanged = delegate { };
    
    public static event Action OnAfterBreakingUp = delegate { };
    public static event Action<MarriedCouple, EBreakUpSource> OnBeforeBreakingUp = delegate { };
    public static event Action<Villager.Villager, Villager.Villager> OnBeforeVillagersMarried = delegate { };
    public static event Action<Villager.Villager, Villager.Villager> OnVillagersMarried = delegate { };
    public static event Action<MarriedCouple> OnACoupleIsForcingNoBabiesChanged = delegate { };
    public static event Action<MarriedCouple> OnAnAdulteryRelationAdded = delegate { };

    /// <summary>
    /// Checks run in order and stop at the first failure, and each failure is logged as an error.
    /// Null comes first, so the later checks can safely dereference both villagers.
    /// </summary>
    public static bool CanMarry(Villager.Villager firstVillager, Villager.Villager secondVillager, bool logDevConsole = false)
    {
        if (firstVillager == null || secondVillager == null)
        {
            Log("Need two villagers to marry them --> Abort.", logDevConsole, true);
            return false;
        }

        if (firstVillager == secondVillager)
        {
            Log(firstVillager.Id + " and " + secondVillager.Id + " are the same villager, can't marry yourself!", logDevConsole, true);
            return false;
        }

        if (firstVillager.IsExiled || secondVillager.IsExiled)
        {
            Log(firstVillager.Id + " or/and " + secondVillager.Id + " are outside the village so they can marry each other.", logDevConsole, true);
            return false;
        }

        // Only the first villager's family couple is checked, against both its owner and its
        // partner, so the order of the two arguments does not matter here.
        if (firstVillager.Family.MarriedCouple.Owner == secondVillager || firstVillager.Family.MarriedCouple.Partner == secondVillager)
        {
            Log(firstVillager.Id + " and " + secondVillager.Id + " are already married!", logDevConsole, true);
            return false;
        }

        if (!firstVillager.Identity.PhysicalIdentity.PhysicalAging.IsAnAdult || !secondVillager.Identity.PhysicalIdentity.PhysicalAging.IsAnAdult)
        {
            Log(firstVillager.Id + " or " + secondVillager.Id + " are under age!", logDevConsole, true);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Stops any seduction in progress in the dating space that involves either villager, then
    /// empties both villagers' dating slots so neither stays in the dating flow after the wedding.
    /// </summary>
    public static void ClearDatingState(Villager.Villager firstVillager, Villager.Villager secondVillager)
    {
        if (DatingSpace.Instance.PotentialCouple != null && DatingSpace.Instance.PotentialCouple.IsSomeoneInCouple(firstVillager, secondVillager))
        {
            DatingSpace.Instance.StopSeducing(DatingStopReason.VillagersWeddingSuccess);
        }

        if (firstVillager.DatingSlot != null)
        {
            firstVillager.DatingSlot.ChangeVillager(null);
        }

        if (secondVillager.DatingSlot != null)
        {
            secondVillager.DatingSlot.ChangeVillager(null);
        }
    }

    /// <summary>
    /// Used when marrying from the dating space. The affection the pair built while dating is
    /// stored in the static field and also passed on, so a merge that is finished later through the
    /// popup uses the same value.
    /// </summary>
    public static MarriedCouple TryMarry(PotentialCouple potentialCouple, bool logDevConsole = false)
    {
        if (!CanMarry(potentialCouple.Owner, potentialCouple.Partner, logDevConsole))
        {
            return null;
        }

        float affection = potentialCouple.CoupleAffection.GetAffection(false);
        MergerHouse.MergedCoupleAffection = affection;
        return Marry(potentialCouple.Owner, potentialCouple.Partner, logDevConsole, affection);
    }

    public static MarriedCouple TryMarry(Villager.Villager firstVillager, Villager.Villager secondVillager, float newAffection = 0f, bool logDevConsole = false)
    {
        if (!CanMarry(firstVillager, secondVillager, logDevConsole))
        {
            return null;
        }

        // Zero means no value was given: the couple then gets the settings value for affection
        // earned without dating. Because of this, an explicit affection of 0 cannot be requested.
        if (newAffection == 0f)
        {
            newAffection = TownManager.Instance.DatingOwner.CoupleAffectionSettings.GetAffectionEarnedWithoutDating();
        }

        MergerHouse.MergedCoupleAffection = newAffection;
        return Marry(firstVillager, secondVillager, logDevConsole, newAffection);
    }

    
    [DevConsoleCommand("MarriedCoupleGetExpectBabyChances", Options = DevConsoleCommandOptions.Debug)]
    public static float DBG_MarriedCoupleGetExpectBabyChances([StringConverter(typeof(Family.Family.StringToFamilyOwnerIdConverter))] string marriedCoupleId)
    {
        // Debug helper that looks up the villager and returns its family couple's baby chance,
        // asking the calculation to log its steps.
        return Villager.Identity.Identity.GetVillagerById(marriedCoupleId).Family.MarriedCouple.GetExpectBabyChances(true);
    }

    [DevConsoleCommand("MarryVillagers", Options = DevConsoleCommandOptions.Debug)]
    public static void DBG_MarryVillagers([StringConverter(typeof(Villager.Identity.Identity.StringToVillagerIdConverter))] string villagerId, [StringConverter(typeof(Villager.Identity.Identity.StringToVillagerIdConverter))] string villagerToMarryId)
    {
        Villager.Villager firstVillager = Villager.Identity.Identity.GetVillagerById(villagerId);
        if (firstVillager == null)
        {
            return;
        }

        Villager.Villager partnerVillager = Villager.Identity.Identity.GetVillagerById(villagerToMarryId);
        if (partnerVillager == null)
        {
            return;
        }

        // Passing 0 affection makes TryMarry fall back to the affection earned without dating.
        TryMarry(firstVillager, partnerVillager, 0f, true);
    }

    [DevConsoleCommand("MarriedCoupleBreakUp", Options = DevConsoleCommandOptions.Debug)]
    public static void DBG_MarriedCoupleBreakUp([StringConverter(typeof(Family.Family.StringToFamilyOwnerIdConverter))] string villagerId)
    {
        Villager.Villager villager = Villager.Identity.Identity.GetVillagerById(villagerId);
        if (villager?.Family?.MarriedCouple == null)
        {
            return;
        }

        List<Villager.Villager> affectedVillagers = null;
        // The affected villagers are gathered before the break-up changes the families, and the
        // group refresh is raised only when there is at least one.
        VillagerGroups.GetAffectedVillagers(ref affectedVillagers, villager.Family, (Family.Family)null);
        villager.Family.MarriedCouple.BreakUp(EBreakUpSource.Player, false);
        if (affectedVillagers != null && affectedVillagers.Count > 0)
        {
            VillagerGroups.OnFamiliesSituationChanged?.Invoke(affectedVillagers);
        }
    }

    /// <summary>
    /// A single villager cannot break up, so the call only logs an error. Everything else runs
    /// while Partner is still set and clears it near the end. The order matters because the events,
    /// ex-partner lists and family moves all read Partner.
    /// </summary>
    public void BreakUp(EBreakUpSource breakUpSource, bool logDevConsole = false, bool giveTraits = true)
    {
        if (Partner == null)
        {
            Log("Can't break up because " + Owner.Id + " is alone.", logDevConsole, true);
            return;
        }

        CoupleAffection.ClearResourceProduction();
        CoupleHistory.Reset();
        // Listeners see the couple still intact, with its source, before any family or relation
        // changes.
        OnBeforeBreakingUp(this, breakUpSource);
        Log(Owner.Id + " and " + Partner.Id + " broke up.", logDevConsole, false);
        Owner.Legacy.ExPartners.Add(Partner);
        Partner.Legacy.ExPartners.Add(Owner);

        if (giveTraits)
        {
            // If either of them is exiled, the death break-up traits are used for both. Traits are
            // then given only to whoever is not exiled.
            Trait[] traitsToGive = (Owner.IsExiled || Partner.IsExiled)
                ? TownManager.Instance.DatingOwner.CoupleHistorySettings.TraitsToGiveDeathBreakUp
                : TownManager.Instance.DatingOwner.CoupleHistorySettings.TraitsToGiveNormalBreakUp;

            if (!Owner.IsExiled)
            {
                Owner.TraitsOwner.AddTraits(traitsToGive);
            }

            if (!Partner.IsExiled)
            {
                Partner.TraitsOwner.AddTraits(traitsToGive);
            }
        }

        if (Owner.TraitsOwner.IsExpectingABaby() || Partner.TraitsOwner.IsExpectingABaby())
        {
            // If both carry the expecting trait, only the owner's is removed.
            if (Owner.TraitsOwner.HasTrait(Owner.TraitsOwner.ParenthoodSettings.ExpectingBaby.Id))
            {
                Owner.TraitsOwner.RemoveTrait(Owner.TraitsOwner.ParenthoodSettings.ExpectingBaby.Id);
            }
            else if (Partner.TraitsOwner.HasTrait(Partner.TraitsOwner.ParenthoodSettings.ExpectingBaby.Id))
            {
                Partner.TraitsOwner.RemoveTrait(Partner.TraitsOwner.ParenthoodSettings.ExpectingBaby.Id);
            }
        }

        // When the owner is still present, the owner keeps the family and home. The partner leaves
        // with a new one-member family and checks for a home, and the partner slot of the old home
        // is emptied.
        if (!Owner.IsExiled)
        {
            Family.Family partnerFamily = Partner.Family;
            partnerFamily.RemoveParent(Partner);
            Partner.Family = new Family.Family(Partner);
            Partner.Family.CheckHomeless();
            partnerFamily.Liveable?.PartnerSlot?.ChangeVillager(null);
            partnerFamily.TriggerFamilyChanged();
        }
        else
        {
            // The owner is exiled and the home is not a castle, so ownership is switched and the
            // home's slots are refreshed to match the new owner.
            if (Owner.Family.Liveable == null || !(Owner.Family.Liveable is Castle))
            {
                SwitchOwnership();
                Owner.Family.Liveable?.OwnerSlot.ChangeVillager(Owner);
                Owner.Family.Liveable?.PartnerSlot?.ChangeVillager(null);
                Owner.Family.CheckHomeless();
            }
            else
            {
                // The owner is exiled and lives in a castle. The partner leaves the castle family
                // and takes every child into the new family. The children are copied to an array
                // first so they can be removed from the family while looping.
                Family.Family partnerFamily = Partner.Family;
                partnerFamily.RemoveParent(Partner);
                Partner.Family = new Family.Family(Partner);
                partnerFamily.Liveable?.PartnerSlot?.ChangeVillager(null);
                partnerFamily.TriggerFamilyChanged();
                Villager.Villager[] children = partnerFamily.Children.ToArray();
                foreach (Villager.Villager child in children)
                {
                    partnerFamily.RemoveChild(child);
                }

                Partner.Family.AddNewChildren(children);
                Partner.Family.CheckHomeless();
            }
        }

        // Kept in a local because ChangePartner(null) clears Partner, and the relation clean-up
        // below still needs the ex-partner.
        Villager.Villager exPartner = Partner;
        Owner.Family.MarriedCouple.CoupleAffection.StopCheck();
        ChangePartner(null);
        Owner.Family.TriggerFamilyChanged();

        Owner.SocialRelations.RemoveRelation(exPartner, false);
        exPartner.SocialRelations.RemoveRelation(Owner, true);

        Owner.Family.MarriedCouple.CoupleAffection.ResetCurrentValue();
        // The couple's id is rebuilt after the partner is removed, and marital listeners are told
        // before the final static event.
        UpdateId();
        TriggerOnMaritalSituationChanged();

        OnAfterBreakingUp();
    }

    /// <summary>
    /// Info messages go to the town log and error messages to its error log. Each is also copied to
    /// the developer console when logDevConsole is set.
    /// </summary>
    private static void Log(string log, bool logDevConsole, bool error)
    {
        if (!error)
        {
            TownManager.Instance.Log(log);
            if (logDevConsole)
            {
                DebugManager.Instance.LogDevConsole(log);
            }
        }
        else
        {
            TownManager.Instance.LogError(log);
            if (logDevConsole)
            {
                DebugManager.Instance.LogDevConsoleError(log);
            }
        }
    }

    private static MarriedCouple Marry(Villager.Villager firstVillager, Villager.Villager secondVillager, bool logDevConsole = false, float affection = 0f)
    {
        OnBeforeVillagersMarried?.Invoke(firstVillager, secondVillager);
        Log("Try to marry " + firstVillager.Id + " to " + secondVillager.Id + ".", logDevConsole, false);

        List<Villager.Villager> affectedVillagers = null;
        // The affected villagers are gathered before any break-up or merge so the group refresh at
        // the end covers both villagers.
        VillagerGroups.GetAffectedVillagers(ref affectedVillagers, firstVillager, secondVillager);

        // Any current marriage of either villager is ended first, as a player break-up, so each of
        // them enters the merge unmarried.
        if (firstVillager.Family.MarriedCouple.IsMarried())
        {
            firstVillager.Family.MarriedCouple.BreakUp(EBreakUpSource.Player, logDevConsole);
        }

        if (secondVillager.Family.MarriedCouple.IsMarried())
        {
            secondVillager.Family.MarriedCouple.BreakUp(EBreakUpSource.Player, logDevConsole);
        }

        // Remarrying an ex-partner takes that villager off the ex-partner list on both sides.
        if (firstVillager.Legacy.ExPartners.Contains(secondVillager))
        {
            firstVillager.Legacy.ExPartners.Remove(secondVillager);
        }

        if (secondVillager.Legacy.ExPartners.Contains(firstVillager))
        {
            secondVillager.Legacy.ExPartners.Remove(firstVillager);
        }

        // If at least one of the two is in town, any neighbour among them is recruited before the
        // families are merged.
        if (firstVillager.IsInTown || secondVillager.IsInTown)
        {
            if (firstVillager.Neighbour != null)
            {
                firstVillager.Neighbour.Recruit();
            }

            if (secondVillager.Neighbour != null)
            {
                secondVillager.Neighbour.Recruit();
            }
        }

        Villager.Villager owner;
        Villager.Villager partner;
        bool isUnknownHaveMergeFamily;
        // When a sovereign is involved, the royal rules decide who becomes owner and partner.
        // Either way the merger also reports whether the merge still needs the player to choose.
        bool isThereRoyalSucceed = MarriedCoupleMerger.IsThereSovereign(firstVillager, secondVillager, out isUnknownHaveMergeFamily);
        if (isThereRoyalSucceed)
        {
            MarriedCoupleMerger.GetRoyalOwnerAndPartner(firstVillager, secondVillager, isUnknownHaveMergeFamily, out owner, out partner, out isUnknownHaveMergeFamily);
        }
        else
        {
            MarriedCoupleMerger.GetOwnerAndPartner(firstVillager, secondVillager, out owner, out partner, out isUnknownHaveMergeFamily);
        }

        // Dating state is cleared and families are merged only in the direct case. Otherwise the
        // moving-in popup opens with both families and no merge happens here, so the returned
        // couple may still be unmarried.
        if (!isUnknownHaveMergeFamily)
        {
            ClearDatingState(firstVillager, secondVillager);
            MergeFamily(owner, partner, null, affection);
            Log(owner.Id + " and " + partner.Id + " are married.", logDevConsole, false);
        }
        else
        {
            TPSingleton<UILinker>.Instance.MovingInPopup.Open();
            TPSingleton<UILinker>.Instance.MovingInPopup.ChangeFamilies(owner.Family, partner.Family);
            TPSingleton<UILinker>.Instance.MovingInPopup.Refresh();
        }

        if (affectedVillagers != null && affectedVillagers.Count > 0)
        {
            VillagerGroups.OnFamiliesSituationChanged?.Invoke(affectedVillagers);
        }

        // After a merge both villagers share the owner's family, so this returns the new couple
        // whichever one became owner.
        return firstVillager.Family.MarriedCouple;
    }


    /// <summary>
    /// Toggles the flag and raises both the instance event and the static event, in that order.
    /// </summary>
    public void ChangeForceNoBabies()
    {
        IsForcingNoBabies = !IsForcingNoBabies;
        OnIsForcingNoBabiesChanged();
        OnACoupleIsForcingNoBabiesChanged?.Invoke(this);
    }

    /// <summary>
    /// Every condition must hold. A single failing condition makes the whole result false.
    /// </summary>
    public bool CanExpectBaby()
    {
        return
            // If the married couple don't want more babies
            !IsForcingNoBabies &&
            // If they are married
            IsMarried() &&
            // If they have a home
            Owner.Family.Liveable != null &&
            // If there's some childs slots availables
            Owner.Family.Liveable.GetEmptyChildSlots().Length != 0 &&
            // If the owner is not already expecting a baby
            !Owner.TraitsOwner.IsExpectingABaby() &&
            // If the partner is not already expecting a baby
            !Partner.TraitsOwner.IsExpectingABaby();
    }
    

    /// <summary>
    /// True only when babies are blocked just by locked child slots. The couple must be married,
    /// have a home and not be expecting, at least one slot must be locked, and the occupied slots
    /// must equal the unlocked ones. Example: 4 slots with 1 locked and 3 occupied gives true. With
    /// 4 unlocked and 4 occupied it gives false, because no slot is locked.
    /// </summary>
    public bool CantExpectBabyFromMissingLiveableSlot()
    {
        if (IsForcingNoBabies || !IsMarried() || Owner.Family.Liveable == null)
        {
            return false;
        }

        if (Owner.TraitsOwner.IsExpectingABaby() || Partner.TraitsOwner.IsExpectingABaby())
        {
            return false;
        }

        int numberOfActiveSlot = 0;
        int numberOfChildOwnedInTheHouse = 0;
        for (int i = 0; i < Owner.Family.Liveable.ChildSlots.Length; i++)
        {
            if (!Owner.Family.Liveable.ChildSlots[i].IsLocked)
            {
                numberOfActiveSlot++;
            }

            // Occupied slots are counted whether they are locked or not.
            if (Owner.Family.Liveable.ChildSlots[i].Villager != null)
            {
                numberOfChildOwnedInTheHouse++;
            }
        }

        return (numberOfActiveSlot != Owner.Family.Liveable.ChildSlots.Length)
               && (numberOfChildOwnedInTheHouse == numberOfActiveSlot);
    }

    public float GetExpectBabyChances(bool isLoggingInConsole = false)
    {
        return CoupleExpectBabyCalculation.GetExpectBabyChances(this, isLoggingInConsole);
    }

    public string GetExpectBabyChancesPercentageString()
    {
        // The chance is scaled, rounded and clamped into 0–100. Example: 0.456 becomes "46%" and
        // 1.3 becomes "100%".
        return $"{Mathf.Clamp(Mathf.RoundToInt(GetExpectBabyChances() * 100), 0, 100)}{"%"}";
    }

    public void InitTryToExpectABabyTime()
    {
        TryToExpectABabyCurrentTime = 0;
    }

    /// <summary>
    /// A couple counts as married whenever it has a partner.
    /// </summary>
    public override bool IsMarried()
    {
        return Partner != null;
    }

    

    /// <summary>
    /// The owner of the family being merged joins this couple's owner as partner, with the children
    /// given. Because no affection is passed, the static MergedCoupleAffection is used.
    /// </summary>
    public void MergeFamilies(MergerHouse mergerHouse, Villager.Villager[] newChildren)
    {
        Villager.Villager sovereign = mergerHouse.FamilyToMerge.MarriedCouple.Owner;
        MergeFamily(Owner, sovereign, newChildren);
    }

    public void NotifyAnAdulteryRelation()
    {
        OnAnAdulteryRelationAdded?.Invoke(this);
    }

    private static void MergeFamily(Villager.Villager owner, Villager.Villager partner, Villager.Villager[] newChildren = null, float newAffection = 0f)
    {
        owner.Family.MarriedCouple.ChangePartner(partner);
        owner.Family.MarriedCouple.UpdateId();
        // Explicit children replace the partner family's children. Without them, all of the
        // partner family's children move over.
        owner.Family.AddNewChildren(newChildren ?? partner.Family.Children.ToArray());
        // If the partner owns a home, that home is released from its family before the partner
        // joins the owner's family.
        if (partner.Family.Liveable != null && partner.Family.MarriedCouple.IsOwner(partner))
        {
            partner.Family.Liveable.ChangeFamily(null);
        }

        // The partner is first attached to the owner's family. The old family then loses its owner
        // and parent and notifies its listeners.
        Family.Family exFamily = partner.Family;
        partner.Family = owner.Family;
        owner.Family.AddParent(partner);
        exFamily.MarriedCouple.ChangeOwner(null);
        exFamily.RemoveParent(partner);
        exFamily.TriggerFamilyChanged();
        owner.Family.CheckHomeless();
        owner.Family.Liveable?.PartnerSlot?.ChangeVillager(partner);

        // The baby timer, affection check, marital notification and history start are all
        // restarted for the new couple.
        owner.Family.MarriedCouple.InitTryToExpectABabyTime();
        owner.Family.MarriedCouple.CoupleAffection.StartCheck();
        owner.Family.MarriedCouple.TriggerOnMaritalSituationChanged();
        owner.Family.MarriedCouple.CoupleHistory.Init();

        OnVillagersMarried(owner, partner);
        owner.SocialRelations.NewRelation(partner, SocialRelationOwner.EnumCategory.Matrimony, false, 1);
        partner.SocialRelations.NewRelation(owner, SocialRelationOwner.EnumCategory.Matrimony, true, 1);

        // Zero again means no value, so the affection last stored by TryMarry is applied.
        if (newAffection == 0f)
        {
            newAffection = MergerHouse.MergedCoupleAffection;
        }

        owner.Family.MarriedCouple.CoupleAffection.TryChangeAffection(newAffection);
    }

    public void TriggerCoupleDate()
    {
        TownManager.Instance.EventOwner.CoupleDateEventPicker.TryTriggerRandomEvent(new Villager.Villager[] { Owner, Partner });
    }

    /// <summary>
    /// Builds a debug text that lists only the checks that block a baby, except the slot check,
    /// which is always listed when there is a home. The expecting checks are only listed when that
    /// villager is already expecting.
    /// </summary>
    public string CanExpectBabyDetails()
    {
        string log = "Details";
        log += Partner != null ? string.Empty : ", Partner ? " + ExpectBabyDetailsCheckBold(Partner != null);
        log += Owner.Family.Liveable != null ? string.Empty : ", Habitation ? " + ExpectBabyDetailsCheckBold(Owner.Family.Liveable != null);
        if (Owner.Family.Liveable != null)
        {
            log += ", Habitation available slots ? " + ExpectBabyDetailsCheckBold(Owner.Family.Liveable.GetEmptyChildSlots().Length != 0);
        }

        log += !Owner.TraitsOwner.IsExpectingABaby() ? string.Empty : ", Owner not expecting baby ? " + ExpectBabyDetailsCheckBold(!Owner.TraitsOwner.IsExpectingABaby(), true);
        if (Partner != null)
        {
            log += !Partner.TraitsOwner.IsExpectingABaby() ? string.Empty : ", Partner not expecting baby ? " + ExpectBabyDetailsCheckBold(!Partner.TraitsOwner.IsExpectingABaby(), true);
        }

        return log;
    }

    /// <summary>
    /// Bolds the value when it equals boldValue and prints it plainly otherwise.
    /// </summary>
    private string ExpectBabyDetailsCheckBold(bool valueToTest, bool boldValue = false)
    {
        return valueToTest == boldValue ? $"<b>{valueToTest}</b>" : valueToTest.ToString();
    }

    public override void Deserialize(ISerializedData serializedData)
    {
        // The base data is loaded first, so Owner and CoupleAffection exist before the partner is
        // linked.
        base.Deserialize(serializedData);
        
        MarriedCoupleSerialized marriedCoupleSerialized = serializedData as MarriedCoupleSerialized;
        CoupleHistory.Deserialize(marriedCoupleSerialized.HistorySerialized);
        IsForcingNoBabies = marriedCoupleSerialized.NoBabies;
        if (marriedCoupleSerialized.PartnerId != null)
        {
            // The partner is looked up by id among all villagers in the history. ChangePartner
            // must come before Partner.Family is set, and the affection and history checks restart
            // only when a partner exists.
            Villager.Villager partner = TownManager.Instance.VillagerOwner.VillagersHistory.Find(villager => villager.Id == marriedCoupleSerialized.PartnerId);
            ChangePartner(partner);
            Partner.Family = Owner.Family;
            CoupleHistory.StartCheck();
            CoupleAffection.StartCheck();
        }

        TryToExpectABabyCurrentTime = marriedCoupleSerialized.BabyTimer;
    }

    public override ISerializedData Serialize()
    {
        // A missing partner or affection is saved as null. Deserialize reads a null partner id as
        // a single owner.
        return new MarriedCoupleSerialized
        {
            CoupleAffectionSerialized = CoupleAffection != null ? CoupleAffection.Serialize() as CoupleAffection.CoupleAffectionSerialized : null,
            OwnerId = Owner.Id,
            PartnerId = Partner != null ? Partner.Id : null,
            HistorySerialized = CoupleHistory.Serialize() as CoupleHistory.CoupleHistorySerialized,
            NoBabies = IsForcingNoBabies,
            BabyTimer = TryToExpectABabyCurrentTime
        };
    }
}
