/*
 * Manages the town's castle, which houses at most one family: the sovereign sits in
 * BuildingSlots[0], the consort in slot 1 and a regent in slot 2, and children fill a separate
 * array of child slots. Init must run first. It registers the castle with the town and builds the
 * runtime child slots, heir slot, taxer, satisfaction and heritable title from the template fields
 * that Copy fills. ChangeFamily is the path every change of occupant takes. It moves the old
 * family out, passes the title to an heir, moves the new family in and locks either the consort or
 * the regent slot. Crowning goes through TryCrownVillager, which either crowns at once or waits
 * for the castle popup to call RefreshNewSovereign.
 */
using System;
using System.Collections.Generic;
using Framework.Save;
using Kingdom.Application.Generic;
using Kingdom.Run.Building.BuildingProduction;
using Kingdom.Run.Building.BuildingUpgrade;
using Kingdom.Run.Building.BuildingWorld;
using Kingdom.Run.Building.Castle.Satisfaction;
using Kingdom.Run.Building.Mentoring;
using Kingdom.Run.Family;
using Kingdom.Run.House;
using Kingdom.Run.Resource;
using Kingdom.Run.Service;
using Kingdom.Run.Timing;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.FilterBar.VillagerGroups;
using Kingdom.Run.Villager.HeritableTitle;
using Kingdom.Run.Villager.Identity;
using Kingdom.Run.Villager.Slot;
using Kingdom.Run.Villager.Trait;
using Sirenix.Serialization;
using TPLib;
using TPLib.Debugging.Console;
using UnityEngine;

namespace Kingdom.Run.Building.Castle
{
    [CreateAssetMenu(fileName = "Castle 01", menuName = "Kingdom/Building/New Castle")]
    public class Castle : Building, ILiveable, IHeritableTitleInheritableItem
    {
        /// <summary>
        /// Adds the castle's own state to the base building data; ChildSlots is index-aligned with
        /// the runtime ChildSlots array, and Deserialize reads entry i for slot i.
        /// </summary>
        public class CastleSerialized : BuildingSerialized
        {
            public CastleSatisfaction.CastleSatisfactionSerialized CastleSatisfactionSerialized { get; set; }
            public CastleTaxer.CastleTaxerSerialized CastleTaxerSerialized { get; set; }
            public UnlockableVillagerSlot.UnlockableSlotSerialized[] ChildSlots { get; set; }
            public Kingdom.Run.Building.HeirSlot.HeirSlotSerialized HeirSlotSerialized { get; set; }
        }

        /// <summary>
        /// Fired by ChangeFamily on any castle; like the instance events below, it starts with a
        /// no-op handler so it can be invoked without a null check.
        /// </summary>
        public static event Action OnCastleChanged = () => { };

        public event Action<Family.Family> OnFamilyChanged = a => { };
        public event Action OnLiveableSizeChanged = () => { };
        public event Action OnThisLiveableChanged = () => { };
        public event Action OnSovereignBecameAnAdult = () => { };
        public event Action OnSovereignCrowning = () => { };
        public event Action OnSovereignOverthrown = () => { };

        /// <summary>
        /// Template child slots set in the asset; Init builds one runtime CastleChildSlot per
        /// entry, so after Init this array and ChildSlots have the same length.
        /// </summary>
        [SerializeField] private CastleChildSlot[] childSlots = null;
        [SerializeField] private CastlePotentialSovereignSlot refPotentialSovereignSlot = null;
        [SerializeField] private HeirSlot refHeirSlot = null;
        [SerializeField] private CastleOverthrowSettings castleOverthrowSettings = null;
        [SerializeField] private CastleTaxer castleTaxer = null;
        [OdinSerialize] private CastleSatisfaction castleSatisfaction = null;
        [SerializeField] private HeritableTitle refCastleHeritableTitle = null;

        /// <summary>
        /// Time state saved by TryCrownVillager when the crowning waits on the popup, so
        /// RefreshNewSovereign can restore it.
        /// </summary>
        private bool gamePreviouslyPaused = false;
        /// <summary>
        /// Pending sovereign set by TryCrownVillager and read by RefreshNewSovereign; it must be
        /// set before that call.
        /// </summary>
        private Villager.Villager newSovereign = null;

        public CastleOverthrowSettings CastleOverthrowSettings => castleOverthrowSettings;
        public CastleTaxer CastleTaxer { get; private set; }
        public ILiveableSlot[] ChildSlots { get; private set; }
        public Family.Family Family { get; set; } = null; //De type 0..1
        public HeirSlot HeirSlot { get; private set; }
        public bool IsEmpty => Family == null;
        /// <summary>
        /// True only when the sovereign slot holds a villager who is not yet an adult; it drives
        /// which of the consort or regent slots is locked.
        /// </summary>
        public bool IsNeedingRegency => OwnerSlot.Villager != null && !OwnerSlot.Villager.Identity.PhysicalIdentity.PhysicalAging.IsAnAdult;
        /// <summary>
        /// Slot layout: index 0 is the sovereign, 1 the consort, 2 the regent; each as-cast gives
        /// null if the slot at that index has another type.
        /// </summary>
        public ILiveableSlot OwnerSlot => BuildingSlots[0] as CastleOwnerSlot;
        public ILiveableSlot PartnerSlot => BuildingSlots[1] as CastleConsortSlot;
        public CastlePotentialSovereignSlot PotentialSovereignSlot { get; private set; }
        public int Priority => 100;
        public WorkerSlot RegentSlot => BuildingSlots[2] as CastleRegentSlot;
        public BuildingSlot SovereignSlot => BuildingSlots[0];
        public CastleSatisfaction CastleSatisfaction { get; private set; }
        /// <summary>
        /// Counts unlocked child slots minus one; with four child slots of which three are
        /// unlocked, Size is 2.
        /// </summary>
        public int Size => Array.FindAll(ChildSlots, slot => !(slot as CastleChildSlot).IsLocked).Length - 1; //On compte le vide
        public HeritableTitle LinkedHeritableTitle { get; set; }

        /// <summary>
        /// Each child slot that is either unlocked and empty or locked but unlockable counts as one
        /// space and removes the first child still in orphans. Occupied unlocked slots do not
        /// count. With 3 children and 2 such slots, potentialOrphanAmount is 1, orphans holds the
        /// third child, and the result is false.
        /// </summary>
        public virtual bool CanHostChildren(List<Villager.Villager> children, out int potentialOrphanAmount, out List<Villager.Villager> orphans)
        {
            var freeSpaces = new List<ILiveableSlot>();
            orphans = new List<Villager.Villager>();
            orphans.AddRange(children);
            for (var i = 0; i < childSlots.Length; i++)
            {
                if (!ChildSlots[i].IsLocked && ChildSlots[i].Villager == null)
                {
                    freeSpaces.Add(ChildSlots[i]);
                    if (orphans.Count > 0)
                    {
                        orphans.RemoveAt(0);
                    }
                }
                else if (ChildSlots[i].IsLocked && ChildSlots[i].CanUnlock())
                {
                    freeSpaces.Add(ChildSlots[i]);
                    if (orphans.Count > 0)
                    {
                        orphans.RemoveAt(0);
                    }
                }
            }
            potentialOrphanAmount = Mathf.Max(children.Count - freeSpaces.Count, 0);
            return freeSpaces.Count >= children.Count;
        }

        /// <summary>
        /// A null villager gives false; otherwise the answer is the one for the villager's family.
        /// </summary>
        public bool CanMoveIn(Villager.Villager villager)
        {
            if (villager != null && CanMoveIn(villager.Family))
                return true;
            return false;
        }

        /// <summary>
        /// Needs an empty castle, a non-null family whose current home is either absent or allows
        /// leaving, and no more children than unlocked child slots, whether or not those slots are
        /// occupied.
        /// </summary>
        public bool CanMoveIn(Family.Family family)
        {
            if (Family is null && family is not null)
                if (family.Liveable is null || family.Liveable.CanMoveOut())
                {
                    return family.Children.Count <= Array.FindAll(ChildSlots, slot => !slot.IsLocked).Length; //Nécessite une nouvelle maison (Provisoire)
                }
            return false;
        }

        /// <summary>
        /// Always false, so CanMoveIn rejects any family whose current liveable is a castle.
        /// </summary>
        public bool CanMoveOut() => false;

        public void ChangeFamily(Family.Family newFamily)
        {
            // Same family means nothing changes and no event fires.
            if (newFamily == Family) return;
            List<Villager.Villager> changeFamilyData = null;
            // changeFamilyData is filled through ref from the old and new family and later handed
            // to OnFamiliesSituationChanged.
            VillagerGroups.GetAffectedVillagers(ref changeFamilyData, Family, newFamily);

            // The consort slot is reopened on every change; the regency check near the end locks
            // it again when the new sovereign is a minor.
            PartnerSlot.Unlock();

            // Save old family heir
            if (newFamily == null && !IsEmpty)
            {
                var heir = LinkedHeritableTitle.Heir;
                if (heir != null)
                {
                    changeFamilyData.Add(heir);
                }
            }

            // Drops the age handler of a minor sovereign before the owner slot changes, so it
            // cannot fire for someone who no longer rules; the handler is added again further down
            // for a new minor sovereign.
            if (OwnerSlot.Villager != null && !OwnerSlot.Villager.Identity.PhysicalIdentity.PhysicalAging.IsAnAdult) //If we are a regent
                OwnerSlot.Villager.Identity.PhysicalIdentity.PhysicalAging.OnAgeStepChanged -= CheckOnSovereigBecameAnAdult; //Et que le souverain devient adult, on remove d'abord le check sur event d'age

            // Default cases, move someone out of the castle.
            if (newFamily == null && !IsEmpty)
            {
                // Family is cleared before the old family detaches, so the castle already reports
                // IsEmpty at that point.
                var oldFamily = Family;
                Family = null;

                oldFamily.ChangeLiveable(null);

                // An heir keeps the castle in the line: a married heir who is the partner switches
                // ownership so the owner slot, which takes MarriedCouple.Owner, gets the heir. A
                // child heir is emancipated into a new family, and the owner of the family they
                // left becomes regent. With no heir, newFamily stays null and the castle ends
                // empty.
                var heir =  LinkedHeritableTitle.GetHeirToPassTitle();
                if (heir != null)
                {
                    if (heir.Family.MarriedCouple.IsPartner(heir))
                        heir.Family.MarriedCouple.SwitchOwnership();
                    else if (heir.Family.IsChild(heir))
                    {
                        var oldHeirFamily = heir.Family;
                        heir.Family.EmancipateChild(heir);
                        heir.Family = new Family.Family(heir);

                        // The regent slot is unlocked before the regent is placed; if the
                        // emancipated heir is already an adult, the adult-owner check below
                        // removes that regent again.
                        RegentSlot.Unlock();
                        if (oldHeirFamily.MarriedCouple.Owner != null)
                            RegentSlot.ChangeVillager(oldHeirFamily.MarriedCouple.Owner);

                        oldFamily.TriggerFamilyChanged();
                    }
                
                    // Makes the heir's household the one moved in by the rest of the method.
                    newFamily = heir.Family;
                }
                
            }

            //Quick remove of any heritages states related that weren't previously taken care of
            LinkedHeritableTitle.HeritableTitlesOwner?.RemoveTitle(LinkedHeritableTitle);

            if (newFamily != null)
            {
                // The incoming family first leaves its previous home, then the title goes to its
                // owner, then it is bound to this castle.
                newFamily.Liveable?.ChangeFamily(null);
                newFamily.MarriedCouple.Owner.Legacy.TitleHeredity.HeritableTitlesOwner.TakeTitle(LinkedHeritableTitle);
                newFamily.ChangeLiveable(this);
            }
            Family = newFamily;

            // A null family clears the owner, consort and every unlocked child slot.
            OwnerSlot.ChangeVillager(Family != null ? Family.MarriedCouple.Owner : null);
            PartnerSlot.ChangeVillager(Family != null ? Family.MarriedCouple.Partner : null);
            MoveChilds(Family != null ? Family.Children : null);

            // Subscribes only for a minor sovereign; CheckOnSovereigBecameAnAdult or the next
            // ChangeFamily removes the handler.
            if (OwnerSlot.Villager != null && !OwnerSlot.Villager.Identity.PhysicalIdentity.PhysicalAging.IsAnAdult) //Si on est un régent
                OwnerSlot.Villager.Identity.PhysicalIdentity.PhysicalAging.OnAgeStepChanged += CheckOnSovereigBecameAnAdult; //Et que le nouveau souverain devient adulte, on devra donner les bons slots au régent

            // With no sovereign or an adult one there is nobody to rule for, so any regent is
            // removed.
            if (OwnerSlot.Villager == null || OwnerSlot.Villager.Identity.PhysicalIdentity.PhysicalAging.IsAnAdult) //Si le titre de dirigeant a changé
            {
                if (RegentSlot.Villager != null)
                {
                    RegentSlot.ChangeVillager(null); //On force le retrait du régent s'il y en a un
                }
            }

            // Exactly one of the two slots ends locked: the consort slot under a minor sovereign,
            // the regent slot otherwise.
            if (IsNeedingRegency) //Il y a un souverain mineur
            {
                PartnerSlot.Lock();
            }
            else
            {
                RegentSlot.Lock();
            }

            // The groups event is raised only when at least one villager was affected.
            if (changeFamilyData is not null && changeFamilyData.Count > 0)
                VillagerGroups.OnFamiliesSituationChanged?.Invoke(changeFamilyData);

            // Listeners of the three events all see the castle in its final state.
            OnFamilyChanged.Invoke(Family);
            OnCastleChanged.Invoke();
            OnThisLiveableChanged.Invoke();
        }

        public override void Copy(Building buildingToCopy)
        {
            // buildingToCopy must be a Castle; the as-cast yields null otherwise and the first
            // field read throws.
            base.Copy(buildingToCopy);
            var buildingAsCastle = buildingToCopy as Castle;
            childSlots = buildingAsCastle.childSlots;
            refPotentialSovereignSlot = buildingAsCastle.refPotentialSovereignSlot;
            refHeirSlot = buildingAsCastle.refHeirSlot;
            castleOverthrowSettings = buildingAsCastle.castleOverthrowSettings;
            castleTaxer = buildingAsCastle.castleTaxer;
            castleSatisfaction = buildingAsCastle.castleSatisfaction;
            refCastleHeritableTitle = buildingAsCastle.refCastleHeritableTitle;
        }

        public override Building CreateInstance()
        {
            // Creates a new Castle through the ScriptableObject factory.
            Castle castle = CreateInstance<Castle>();
            return castle;
        }

        public bool TryCrownVillager(Villager.Villager newSovereign)
        {
            // If the castle popup is open, the crowning waits for the popup: time is stopped and
            // OnSovereignCrowning fires. Otherwise the villager is crowned at once and time is
            // left alone. True is returned in both cases.
            if (newSovereign != null && CanMoveIn(newSovereign))
            {
                this.newSovereign = newSovereign;
                if (TPSingleton<UILinker>.Instance.CastlePopup.IsOpened)
                {
                    gamePreviouslyPaused = TPSingleton<TimeManager>.Instance.AvailableSpeedsList.IsPaused;
                    TPSingleton<TimeManager>.Instance.Play(false);
                    OnSovereignCrowning();
                }
                else
                {
                    RefreshNewSovereign(false);
                }
                return true;
            }
            return false;
        }

        public void RefreshNewSovereign(bool restoreTime = true)
        {
            if (restoreTime)
            {
                // Restores the speed saved in TryCrownVillager: a game that was paused before
                // stays paused.
                TPSingleton<TimeManager>.Instance.Play(!gamePreviouslyPaused);
            }
            PotentialSovereignSlot.RemovePotentialSovereign();
            // A sovereign who is the partner in their marriage is made owner, because ChangeFamily
            // puts MarriedCouple.Owner in the sovereign slot.
            if (newSovereign.Family.MarriedCouple.IsPartner(newSovereign))
            {
                newSovereign.Family.MarriedCouple.SwitchOwnership();
            }
            ChangeFamily(newSovereign.Family);
        }

        public bool HasSovereign()
        {
            return OwnerSlot is not null && OwnerSlot.Villager != null;
        }

        public override void Init()
        {
            // Registers itself as the town's castle; the slot views such as OwnerSlot are used
            // only after base.Init.
            TPSingleton<TownManager>.Instance.BuildingOwner.Castle = this;
            base.Init();
            ChildSlots = new CastleChildSlot[childSlots.Length];
            for (var i = 0; i < ChildSlots.Length; ++i)
            {
                var slot = new CastleChildSlot(this);
                slot = new CastleChildSlot(this);
                slot.Copy(childSlots[i]);
                slot.Init();
                // Lock changes resize the home for listeners; villager changes give the newcomer
                // the castle's class.
                slot.OnLockedChanged += OnLiveableChildSlotUnlocked;
                slot.OnVillagerChanged += CheckChangeFamilyMemberClass;
                ChildSlots[i] = slot;
            }

            // These subscriptions are removed one for one in CheckOnRestart.
            OwnerSlot.OnVillagerChanged += CheckChangeFamilyMemberClass;
            OwnerSlot.OnVillagerChanged += CheckSovereignChanged;

            PartnerSlot.OnVillagerChanged += CheckChangeFamilyMemberClass;

            PotentialSovereignSlot = new CastlePotentialSovereignSlot();
            PotentialSovereignSlot.Copy(refPotentialSovereignSlot);
            PotentialSovereignSlot.Init();
            HeirSlot = new HeirSlot(this);
            HeirSlot.Copy(refHeirSlot);
            HeirSlot.Init();
            // The heir is mentored by the sovereign by default; CheckSovereignChanged switches the
            // mentor to the regent under a minor sovereign.
            HeirSlot.SetMentorSlot(SovereignSlot);
            if (SovereignSlot is CastleOwnerSlot ownerSlotAsCastleOwnerSlot)
                ownerSlotAsCastleOwnerSlot.StudentSlotGroup = new StudentSlotGroup(new[] { HeirSlot });
            CastleTaxer = new CastleTaxer(this);
            CastleTaxer.Copy(castleTaxer);
            CastleTaxer.Init();
            CastleSatisfaction = new CastleSatisfaction();
            CastleSatisfaction.Copy(castleSatisfaction);
            CastleSatisfaction.Init();

            // The castle's title is built from its template, then linked to this castle and its
            // heir slot.
            LinkedHeritableTitle = refCastleHeritableTitle.CreateInstance();
            LinkedHeritableTitle.Copy(refCastleHeritableTitle);
            LinkedHeritableTitle.Init(this, HeirSlot);
            // Registration is skipped when no UILinker exists; RemoveRefresh undoes it.
            TPSingleton<UILinker>.Instance?.VillagerFilterBar.AddRefreshToLiveable(this);
        }

        public bool IsInheritable(Villager.Villager heir)
        {
            // Same test as CanMoveIn, so an occupied castle is never inheritable here.
            return CanMoveIn(heir);
        }

        public bool IsInheritableIfEmpty(Villager.Villager heir)
        {
            // Only the child-count test of CanMoveIn, without the empty-castle and leaving checks.
            if (heir != null && heir.Family is not null)
                return heir.Family.Children.Count <= Array.FindAll(ChildSlots, slot => !slot.IsLocked).Length; //Nécessite une nouvelle maison (Provisoire)
            return false;
        }

        public ILiveableSlot[] GetEmptyChildSlots()
        {
            return Array.FindAll(ChildSlots, slot => !slot.IsLocked && slot.Villager == null);
        }

        public int GetEmptyChildSlotCount()
        {
            // One empty slot is held back while the sovereign expects a baby: 3 empty unlocked
            // slots and a pregnancy give 2. A null OwnerSlot gives 0.
            return GetEmptyChildSlots() is not null && OwnerSlot is not null ? GetEmptyChildSlots().Length - (OwnerSlot.Villager != null && OwnerSlot.Villager.TraitsOwner.IsExpectingABaby() ? 1 : 0) : 0;
        }

        public void OnLiveableChildSlotUnlocked()
        {
            // Forwarded whether the slot was locked or unlocked.
            OnLiveableSizeChanged();
        }

        public void GoToLiveable(bool openLinkedPopup, bool teleport)
        {
            // The town view is loaded first so its building worlds can be searched.
            if (!TPSingleton<SceneLoader>.Instance.IsTownViewActive())
                TPSingleton<SceneLoader>.Instance.LoadTownView();

            // Matches the world object by building Id; if none matches, the camera stays put but
            // the popup still opens.
            var targetBuildingWordl = Array.Find(TPSingleton<TownView>.Instance.TownWorld.BuildingsWorld, (aBuildingWorld) => aBuildingWorld.RefBuilding.Id == Id);

            if (targetBuildingWordl != null)
                TPSingleton<TownView>.Instance.TownCamera.GoToPosition(targetBuildingWordl.BuildingPosition, teleport);

            if (openLinkedPopup)
            {
                // Opens the house popup, not the castle popup that OpenPopup uses.
                TPSingleton<UILinker>.Instance.HousePopup.ChangeLiveable(this);
                TPSingleton<UILinker>.Instance.HousePopup.Refresh();
                TPSingleton<UILinker>.Instance.HousePopup.Open();
            }
        }

        public override void OpenPopup()
        {
            TPSingleton<UILinker>.Instance.CastlePopup.Refresh();
            TPSingleton<UILinker>.Instance.CastlePopup.Open();
        }
        

        public void OverthrowSovereign()
        {
            // The title is revoked before ChangeFamily(null) passes it on, and the old owner is
            // exiled only after leaving. Nothing happens and no event fires when the throne is
            // empty.
            if (OwnerSlot.Villager != null)
            {
                var oldOwner = OwnerSlot.Villager;
                oldOwner.Legacy.TitleHeredity.HeritableTitlesOwner.RevokeTitle(LinkedHeritableTitle);
                ChangeFamily(null);
                oldOwner.Exile();
                OnSovereignOverthrown?.Invoke();
            }
        }

        protected override void CheckOnRestart()
        {
            base.CheckOnRestart();

            // Undoes the UI registration and the slot subscriptions made in Init.
            RemoveRefresh();
            OwnerSlot.OnVillagerChanged -= CheckChangeFamilyMemberClass;
            OwnerSlot.OnVillagerChanged -= CheckSovereignChanged;
            PartnerSlot.OnVillagerChanged -= CheckChangeFamilyMemberClass;
            for (var i = 0; i < ChildSlots.Length; i++)
            {
                ChildSlots[i].OnLockedChanged -= OnLiveableChildSlotUnlocked;
                ChildSlots[i].OnVillagerChanged -= CheckChangeFamilyMemberClass;
            }
        }

        private void CheckChangeFamilyMemberClass(Villager.Villager newVillager)
        {
            if (newVillager != null)
            {
                // Anyone placed in the owner, consort or a child slot takes the castle's main
                // class; removals (null) are ignored.
                newVillager.ClassesOwner.ChangeCurrentClass(newVillager.ClassesOwner.GetClassById(BuildingProfile.BuildingMainClass.Id)); //Cause it is based on building profile
            }
        }

        private void CheckSovereignChanged(Villager.Villager newVillager) //Takes into account regent management of heir and ignores owner
        {
            // Under a minor sovereign the regent mentors the heir; otherwise the sovereign does.
            if (IsNeedingRegency)
            {
                HeirSlot.SetMentorSlot(RegentSlot);
                return;
            }
            HeirSlot.SetMentorSlot(SovereignSlot);
        }

        private void MoveChilds(List<Villager.Villager> childs)
        {
            // Children fill unlocked slots in order and the rest are cleared; locked slots are
            // skipped without using up a child. With slots [unlocked, locked, unlocked] and two
            // children, child 0 goes to slot 0 and child 1 to slot 2.
            var childIndex = 0;
            for (var i = 0; i < ChildSlots.Length; i++)
            {
                if (!ChildSlots[i].IsLocked)
                {
                    ChildSlots[i].ChangeVillager(childs != null && childIndex < childs.Count ? childs[childIndex] : null);
                    childIndex++;
                }
            }
        }

        private void RemoveRefresh()
        {
            if (TPSingleton<UILinker>.Exist())
                TPSingleton<UILinker>.Instance.VillagerFilterBar.RemoveRefreshFromLiveable(this);
        }

        private void CheckOnSovereigBecameAnAdult(AgeStepId sovereignNewAgeStepId)
        {
            // Other age steps are ignored. On adulthood the handler removes itself, dismisses the
            // regent, reopens the consort slot, locks the regent slot and gives mentoring back to
            // the sovereign.
            if (sovereignNewAgeStepId == AgeStepId.Adult)
            {
                if (OwnerSlot.Villager != null)
                    OwnerSlot.Villager.Identity.PhysicalIdentity.PhysicalAging.OnAgeStepChanged -= CheckOnSovereigBecameAnAdult;

                if (RegentSlot.Villager != null)
                    RegentSlot.ChangeVillager(null);

                PartnerSlot.Unlock();
                RegentSlot.Lock();

                HeirSlot.SetMentorSlot(SovereignSlot);
                
                OnSovereignBecameAnAdult.Invoke();
            }
        }

        #region Development

        [DevConsoleCommand("CastleOverthrowSovereign")]
        public static void DBG_CastleOverthrowSovereign()
        {
            // Acts only if a town exists and its castle is built.
            if (TPSingleton<TownManager>.Exist() && TPSingleton<TownManager>.Instance.BuildingOwner.Castle.IsBuilt)
                TPSingleton<TownManager>.Instance.BuildingOwner.Castle.OverthrowSovereign();
        }

        [DevConsoleCommand("CastleOpenHousePopup")]
        public static void DBG_CastleOpenHousePopup()
        {
            if (TPSingleton<UILinker>.Exist() && TPSingleton<TownManager>.Exist() && TPSingleton<TownManager>.Instance.BuildingOwner.Castle.IsBuilt)
            {
                TPSingleton<UILinker>.Instance.HousePopup.ChangeLiveable(TPSingleton<TownManager>.Instance.BuildingOwner.Castle);
                TPSingleton<UILinker>.Instance.HousePopup.Refresh();
                TPSingleton<UILinker>.Instance.HousePopup.Open();
            }
        }

        #endregion Development

        #region Save

        public override void Deserialize(ISerializedData serializedData)
        {
            base.Deserialize(serializedData);
            var castleSerializedData = serializedData as CastleSerialized;
            // Child slots are restored first, because ChangeFamily places children by each slot's
            // IsLocked state.
            for (var i = 0; i < ChildSlots.Length; i++)
            {
                (ChildSlots[i] as CastleChildSlot).Deserialize(castleSerializedData.ChildSlots[i]);
            }
            if (BuildingSlots is not null && BuildingSlots.Length > 0)
            {
                // If the restored sovereign slot holds a villager, that villager's family is moved
                // in again to rebuild the other slots, title and events.
                if (BuildingSlots[0]?.Villager != null)
                    ChangeFamily(BuildingSlots[0].Villager.Family);
            }
            HeirSlot.Deserialize(castleSerializedData.HeirSlotSerialized);
            CastleSatisfaction.Deserialize(castleSerializedData.CastleSatisfactionSerialized);
            CastleTaxer.Deserialize(castleSerializedData.CastleTaxerSerialized);
        }

        public override ISerializedData Serialize()
        {
            // Only the base fields listed in the initializer below are carried over, so any new
            // base field must be added there too.
            var buildingSerializedData = base.Serialize() as BuildingSerialized;
            var ChildSlotSerialized = new UnlockableVillagerSlot.UnlockableSlotSerialized[ChildSlots.Length];
            for (var i = 0; i < ChildSlots.Length; i++)
            {
                ChildSlotSerialized[i] = (ChildSlots[i] as CastleChildSlot).Serialize() as UnlockableVillagerSlot.UnlockableSlotSerialized;
            }

            var serialized = new CastleSerialized
            {
                BuildingEffectsSerialized = buildingSerializedData.BuildingEffectsSerialized,
                BuildingUpgradesSerialized = buildingSerializedData.BuildingUpgradesSerialized,
                BuildingSlotsSerialized = buildingSerializedData.BuildingSlotsSerialized,
                CastleSatisfactionSerialized = CastleSatisfaction.Serialize() as CastleSatisfaction.CastleSatisfactionSerialized,
                CastleTaxerSerialized = CastleTaxer.Serialize() as CastleTaxer.CastleTaxerSerialized,
                ChildSlots = ChildSlotSerialized,
                IsBuilt = buildingSerializedData.IsBuilt,
                HeirSlotSerialized = HeirSlot.Serialize() as Kingdom.Run.Building.HeirSlot.HeirSlotSerialized
            };

            return serialized;
        }

        #endregion Save
    }
}
