/*
 * A building asset authored in the editor becomes a live runtime building here. Init clones the
 * authored slots, ambiance and costs into per-instance copies, forwards slot change events, and
 * creates one student slot group per building slot when a student template exists. Build pays the
 * costs unless forced, marks the building built, enables production and passive effects, then
 * raises the construction events. Queries over the runtime slots report empty slots, missing
 * mentors, mentor-student pairs, workers and production-condition failures. Serialize and
 * Deserialize store the built state, slots, mentoring groups, effects and upgrades by index, so
 * Init must run before either.
 */
namespace Kingdom.Run.Building
{
    using System;
    using System.Collections.Generic;
    using TPLib.Log;
    using System.Linq;

    using UnityEngine;

    using Kingdom.Application.Generic;
    using Kingdom.Run.Building.BuildingPopup;
    using Kingdom.Run.Building.BuildingProduction;
    using Kingdom.Run.Building.BuildingUpgrade;
    using Kingdom.Run.Building.BuildingWorld;
    using Kingdom.Run.Building.Mentoring;
    using Kingdom.Run.Resource;
    using Kingdom.Run.Resource.RelatedResources;
    using Kingdom.Run.Town;
    using Kingdom.Run.Villager;

    using Sirenix.OdinInspector;

    using TPLib;

    using TPLib.Debugging.Console;

    using static BuildingEffects;

    using Framework.Save;


    /// <summary>
    /// The building class.
    /// </summary>
    [CreateAssetMenu(fileName = "Building 01", menuName = "Kingdom/Building/New Building")]
    public class Building : SerializedScriptableObject, ISerializable {
        
        #region Serialized Data
        /// <summary>
        /// Key used in log lines, in NameLocaKey, and to match this building to its world object in
        /// GoToBuilding.
        /// </summary>
        [SerializeField]
        private string id = string.Empty;

        /// <summary>
        /// Authored cost entries; Init wraps them into ResourceCosts only when the array is not
        /// null.
        /// </summary>
        [SerializeField]
        private ResourceCost[] resourceCosts;

        [SerializeField]
        private BuildingProfile buildingProfile;

        [SerializeField]
        private BuildingAmbiance buildingAmbiance;

        /// <summary>
        /// Authored slot templates. Init builds per-instance copies into BuildingSlots, while
        /// RefBuildingSlots keeps exposing these templates.
        /// </summary>
        [SerializeField]
        private BuildingSlot[] buildingSlots;

        [SerializeField]
        private BuildingUpgrades buildingUpgrades;

        /// <summary>
        /// Student slot template shared by every mentor slot; a non-empty array turns mentoring on.
        /// </summary>
        [SerializeField]
        private StudentSlot[] studentSlotsPerMentor;  
        
        [SerializeField]
        private BuildingEffects buildingEffects;
        #endregion

        #region Properties

        public BuildingEffects BuildingEffects => buildingEffects;

        public BuildingProfile BuildingProfile => buildingProfile;

        /// <summary>
        /// Runtime slot copies made by Init; null until Init has run, and every slot query below
        /// reads this array.
        /// </summary>
        public BuildingSlot[] BuildingSlots { get; private set; }

        public BuildingUpgrades BuildingUpgrades => buildingUpgrades;

        /// <summary>
        /// When mentoring exists, this has the same length and order as BuildingSlots, so index i
        /// pairs mentor slot i with its students.
        /// </summary>
        public StudentSlotGroup[] StudentSlotsGroups { get; private set; }

        public BuildingAmbiance BuildingAmbiance { get; private set; }

        /// <summary>
        /// Set only by Build(true), which includes the rebuild done when a save is loaded.
        /// </summary>
        public bool HasBeenForceBuilt { get; protected set; } = false;

        public bool HasMentoring => studentSlotsPerMentor != null && studentSlotsPerMentor.Length != 0;

        public bool HasMentoringEffects => BuildingEffects.MentoringEffects != null && BuildingEffects.MentoringEffects.HasMentoringEffects;

        public bool IsBuilt { get; set; } = false;

        public string Id => id;

        /// <summary>
        /// For example, an id of "Farm" gives "Building_Name_Farm".
        /// </summary>
        public string NameLocaKey => "Building_Name_" + Id;

        public BuildingSlot[] RefBuildingSlots => buildingSlots;

        public ResourceCosts ResourceCosts { get; protected set; }

        public BuildingRelatedResources RelatedResources { get; protected set; } = new BuildingRelatedResources();
        #endregion

        #region Events
        /// <summary>
        /// Static, so it fires for every building; the empty default handler lets Build invoke it
        /// without a null check.
        /// </summary>
        public static event Action<Building> OnBuildingBuilt = new Action<Building>((Building a) => { });

        /// <summary>
        /// Raised by Build just before the static OnBuildingBuilt.
        /// </summary>
        public event Action OnBuildingConstruction = new Action(() => { });

        public event Action OnSlotLockedChanged = new Action(() => { });

        /// <summary>
        /// Raised whenever any runtime slot reports a change, through TriggerOneSlotChanged.
        /// </summary>
        public event Action OnOneWorkerSlotChanged = new Action(() => { });
        #endregion

        #region Methods
        #region Public

        /// <summary>
        /// Builds the building.
        /// </summary>
        /// <param name="forceBuild">If true, resources payment will be not perform</param>
        public virtual void Build(bool forceBuild = false) {
            // A forced build skips payment, which is how a built building is restored from a save.
            if (!forceBuild) {
                // ResourceCosts stays null when no costs were authored, so the null-conditional
                // call then pays nothing.
                ResourceCosts?.Pay();
            }

            TPSingleton<TownManager>.Instance.BuildingOwner.Log(id + " was " + (forceBuild ? "force built" : "built"));

            if (forceBuild) {
                HasBeenForceBuilt = true;
            }

            IsBuilt = true;

            // Effects are enabled only after IsBuilt has been set to true.
            BuildingEffects.EnableProductionEffects();
            BuildingEffects.EnablePassiveEffects();

            OnBuildingConstruction();
            OnBuildingBuilt(this);
        }

        /// <summary>
        /// Copies references, so the copy shares the source's arrays; Init later builds the runtime
        /// copies from them.
        /// </summary>
        public virtual void Copy(Building buildingToCopy) {
            id = buildingToCopy.id;
            resourceCosts = buildingToCopy.resourceCosts;
            buildingProfile = buildingToCopy.buildingProfile;
            resourceCosts = buildingToCopy.resourceCosts;
            buildingSlots = buildingToCopy.buildingSlots;
            buildingEffects = buildingToCopy.buildingEffects;
            studentSlotsPerMentor = buildingToCopy.studentSlotsPerMentor;
            buildingUpgrades = buildingToCopy.buildingUpgrades;
            buildingAmbiance = buildingToCopy.buildingAmbiance;
        }

        /// <summary>
        /// Virtual so a derived building can return an instance of its own type.
        /// </summary>
        public virtual Building CreateInstance() {
            return CreateInstance<Building>();
        }

        /// <summary>
        /// Returns the first slot, in slot order, that is unlocked and has no villager, or null
        /// when every slot is taken or locked.
        /// </summary>
        public BuildingSlot FindEmptySlot()
        {
            for (int i = 0; i < this.BuildingSlots.Length; ++i) {
                if (this.BuildingSlots[i].Villager == null && !BuildingSlots[i].IsLocked) {
                    return this.BuildingSlots[i];
                }
            }
            return null;
        }

        /// <summary>
        /// A slot that is not in this building gives index -1 and returns null; otherwise the group
        /// at the same index is returned.
        /// </summary>
        public StudentSlotGroup GetStudentSlotGroup(BuildingSlot slot) {
            if (!HasMentoring) { return null; }

            var index = Array.IndexOf(BuildingSlots, slot);

            if (index >= 0 && index < StudentSlotsGroups.Length) {
                return StudentSlotsGroups[index];
            }

            return null;
        }

        /// <summary>
        /// Checks if the building has any missing mentors.
        /// </summary>
        public virtual bool HasMissingMentor() {
            // True as soon as one unlocked slot has active students but no villager; for example,
            // slot 0 locked and slot 1 empty with active students gives true.
            bool hasMissingMentor = false;

            if (HasMentoring) {

                for (int i = 0; i < BuildingSlots.Length; i++) {
                    if (!BuildingSlots[i].IsLocked && StudentSlotsGroups[i].HasActiveStudent) {
                        if (BuildingSlots[i].Villager == null) {
                            hasMissingMentor = true;
                            break;
                        }
                    }
                }
            } else {
                hasMissingMentor = false;
            }

            return hasMissingMentor;
        }

        /// <summary>
        /// True when either villager is the mentor of an unlocked slot whose group has the other as
        /// a student, so the argument order does not matter.
        /// </summary>
        public bool CheckMentoringSituation(Villager villagerA, Villager villagerB) {
            if (HasMentoring) {

                for (int i = 0; i < BuildingSlots.Length; i++) {
                    if (!BuildingSlots[i].IsLocked && StudentSlotsGroups[i].HasActiveStudent)
                    {
                        if (BuildingSlots[i].Villager != null)
                        {
                            if ((BuildingSlots[i].Villager == villagerA && StudentSlotsGroups[i].HasVillagerAsStudent(villagerB))
                            || (BuildingSlots[i].Villager == villagerB && StudentSlotsGroups[i].HasVillagerAsStudent(villagerA)))
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Locked slots are skipped even when they still hold a villager.
        /// </summary>
        public virtual List<Villager> GetAllVillagers() {
            var result = new List<Villager>();

            for (int i = 0; i < BuildingSlots.Length; i++) {
                if (!BuildingSlots[i].IsLocked && BuildingSlots[i].Villager != null) {
                    result.Add(BuildingSlots[i].Villager);
                }
            }

            return result;
        }

        /// <summary>
        /// Unlike GetAllVillagers, this yields one entry per slot, locked or not, with null for
        /// empty slots, and reads the slots lazily when enumerated.
        /// </summary>
        public virtual IEnumerable<Villager> GetWorkers() {
            return BuildingSlots.Select((slot) => slot.Villager);
        }

        /// <summary>
        /// Finds this building's world object by id, switches to the town view if needed, moves the
        /// camera there and opens the popup.
        /// </summary>
        public virtual void GoToBuilding()
        {
            var buildingToSearch = TPSingleton<TownView>.Instance.TownWorld.BuildingsWorld.FirstOrDefault(x => x.RefBuilding.id == this.Id);

            // The town view is loaded when it is not already active, before the camera is moved.
            if (!TPSingleton<SceneLoader>.Instance.IsTownViewActive())
            {
                TPSingleton<SceneLoader>.Instance.LoadTownView();
            }

            TPSingleton<TownView>.Instance.TownCamera.GoToPosition(buildingToSearch.BuildingPosition, true);

            OpenPopup();
        }

        /// <summary>
        /// Only the first occupied WorkerSlot is checked. Example: built, with conditions, and
        /// CanProduce false for that slot gives true; an unbuilt building always gives false.
        /// </summary>
        public virtual bool HasNotEnoughResources() {
            bool isProductionConditionsValid = true;
            bool hasHoldingConditions = this.BuildingEffects.HasConditions;

            // Both bools are evaluated with the non-short-circuit &, which has no side effect
            // here.
            if (IsBuilt & hasHoldingConditions) {
                for (int i = 0; i < BuildingSlots.Length; i++) {
                    if (BuildingSlots[i].Villager != null) {
                        if (BuildingSlots[i] is WorkerSlot production) {
                            isProductionConditionsValid = BuildingEffects.ProductionsEffects.ProductionConditions.CanProduce(production);
                            break;
                        }
                    }
                }
            }

            // && binds looser than &, so this reads (IsBuilt & hasHoldingConditions) &&
            // !isProductionConditionsValid.
            return IsBuilt & hasHoldingConditions && !isProductionConditionsValid;
        }

        /// <summary>
        /// Checks if the building has no workers.
        /// </summary>
        public virtual bool HasNoWorker() {
            // Counts the unlocked slots and the empty ones among them; true when every unlocked
            // slot is empty, and also when none are unlocked, since 0 >= 0.
            int totalUnlockedWorkerSlots = 0;
            var emptyUnlockedSlotsCount = 0;

            for (int i = 0; i < BuildingSlots.Length; i++) {
                if (!BuildingSlots[i].IsLocked) {
                    totalUnlockedWorkerSlots++;

                    if (BuildingSlots[i].Villager == null) { emptyUnlockedSlotsCount++; }
                }
            }

            return emptyUnlockedSlotsCount >= totalUnlockedWorkerSlots;
        }

        /// <summary>
        /// Indicates if this building has building slots.
        /// </summary>
        public bool HasSlots() => BuildingSlots != null && BuildingSlots.Length != 0;

        /// <summary>
        /// Initilizes the building.
        /// </summary>
        public virtual void Init() {
            // The upgrades receive their owning building before their own Init runs.
            BuildingUpgrades.Building = this;
            BuildingUpgrades.Init();

            //init slots
            BuildingSlots = new BuildingSlot[buildingSlots.Length];
            for (int i = 0; i < buildingSlots.Length; ++i) {
                // Each template creates its own instance type, then its data is copied and
                // initialised; WorkerSlots get an identifier built from their index in the array.
                BuildingSlots[i] = this.buildingSlots[i].CreateInstance(this);
                BuildingSlots[i].Copy(this.buildingSlots[i]);
                BuildingSlots[i].Init();

                if (BuildingSlots[i] is WorkerSlot casing) {
                    casing.CreateUniqueIdentifier(i);
                }

                // CheckOnRestart removes this handler from each slot again.
                BuildingSlots[i].OnSlotChanged += TriggerOneSlotChanged;
            }

            // Effects receive their owning building before their own Init runs.
            buildingEffects.Building = this; ;
            buildingEffects.Init();

            //init cost
            if (this.resourceCosts != null) {
                ResourceCosts = new ResourceCosts(this.resourceCosts, true);
            }

            //init mentoring
            if(studentSlotsPerMentor.Length != 0)
            {
                // One group per building slot, each built from the shared student template and
                // tied to the runtime slot at the same index.
                StudentSlotsGroups = new StudentSlotGroup[buildingSlots.Length];
                for (int i = 0; i < StudentSlotsGroups.Length; i++) {
                    StudentSlotsGroups[i] = new StudentSlotGroup(studentSlotsPerMentor, BuildingSlots[i], this);
                    StudentSlotsGroups[i].Init();
                }
            }


            if(this.buildingAmbiance != null) {
                // The ambiance is cloned, so the colleague relations stored on it belong to this
                // building instance only.
                BuildingAmbiance = buildingAmbiance.CreateInstance();
                BuildingAmbiance.Copy(this.buildingAmbiance);

                BuildingAmbiance?.Init(this);
            }

            // Related resources are pointed at this building before they are refreshed.
            RelatedResources.ChangeBuilding(this);
            RelatedResources.UpdateResources();

            // Subscribed once per Init; CheckOnRestart unsubscribes itself when the restart
            // happens.
            TPSingleton<SceneLoader>.Instance.OnRestart += CheckOnRestart;
        }

        /// <summary>
        /// Indicates if the building can be bough.
        /// </summary>
        public bool IsPayable() {
            // A building with no authored costs is always payable.
            if (ResourceCosts == null) { return true; }

            return ResourceCosts.IsPayable();
        }

        /// <summary>
        /// Opens UI with information about the building.
        /// </summary>
        public virtual void OpenPopup() {
            TPSingleton<UILinker>.Instance.BuildingPopup.ChangeBuilding(this);
            TPSingleton<UILinker>.Instance.BuildingPopup.Refresh();
            TPSingleton<UILinker>.Instance.BuildingPopup.Open();
        }

        public virtual void TriggerOnSlotLockedChanged() => OnSlotLockedChanged?.Invoke();

        /// <summary>
        /// Sums every stored colleague relation value doubled; relations of 5 and -3 give (5 - 3) *
        /// 2 = 4. Needs BuildingAmbiance to be set.
        /// </summary>
        public virtual float ComputeTotalSympathy() {
            float totalSympathy = 0;

            foreach (BothVillagers key in this.BuildingAmbiance.ExistingColleaguesRelations.Keys) {
                totalSympathy += this.BuildingAmbiance.ExistingColleaguesRelations[key] * 2;
            }

            return totalSympathy;
        }
        #endregion

        #region Protected
        /// <summary>
        /// Runs once per restart: it unsubscribes itself and detaches the slot handlers added by
        /// Init.
        /// </summary>
        protected virtual void CheckOnRestart() {
            TPSingleton<SceneLoader>.Instance.OnRestart -= CheckOnRestart;

            for (int i = 0; i < buildingSlots.Length; ++i)
            {
                BuildingSlots[i].OnSlotChanged -= TriggerOneSlotChanged;
            }
        }
        protected void TriggerOneSlotChanged() {
            OnOneWorkerSlotChanged();
        }
        #endregion
        #endregion

        #region Save

        /// <summary>
        /// Build(true) marks the building force built and enables its effects without paying. Slot
        /// data is matched by index, so the saved array must follow the runtime slot order.
        /// </summary>
        public virtual void Deserialize(ISerializedData serializedData) {
            BuildingSerialized serialized = serializedData as BuildingSerialized;

            if (serialized.IsBuilt) {
                Build(true);
            }

            for (int i = 0; i < BuildingSlots.Length; ++i) {
                BuildingSlots[i].Deserialize(serialized.BuildingSlotsSerialized[i]);
            }

            // Mentoring data is applied only when the building has mentoring and the save holds
            // any groups.
            if (HasMentoring && serialized.StudentSlotsGroupSerialized != null && serialized.StudentSlotsGroupSerialized.Length != 0) {

                for (int i = 0; i < StudentSlotsGroups.Length; i++) {
                    StudentSlotsGroups[i].Deserialize(serialized.StudentSlotsGroupSerialized[i]);
                }
            }

            BuildingEffects.Deserialize(serialized.BuildingEffectsSerialized);
            BuildingUpgrades.Deserialize(serialized.BuildingUpgradesSerialized);
        }

        /// <summary>
        /// Each slot and mentoring group is saved in array order, which Deserialize relies on.
        /// </summary>
        public virtual ISerializedData Serialize() {
            BuildingSlot.BuildingSlotSerialized[] slots = new BuildingSlot.BuildingSlotSerialized[BuildingSlots.Length];

            for (int i = 0; i < BuildingSlots.Length; ++i) {
                slots[i] = BuildingSlots[i].Serialize() as BuildingSlot.BuildingSlotSerialized;
            }
            // Stays null for buildings without mentoring, which Deserialize accepts.
            StudentSlotGroup.StudentSlotsGroupSerialized[] mentoringData = null;
            if (HasMentoring) {
                mentoringData = new StudentSlotGroup.StudentSlotsGroupSerialized[StudentSlotsGroups.Length];
                for (int i = 0; i < StudentSlotsGroups.Length; i++) {
                    mentoringData[i] = StudentSlotsGroups[i].Serialize() as StudentSlotGroup.StudentSlotsGroupSerialized;
                }
            }

            return new BuildingSerialized() {
                BuildingEffectsSerialized = this.BuildingEffects.Serialize() as BuildingEffectsSerialized,
                IsBuilt = IsBuilt,
                BuildingSlotsSerialized = slots,
                BuildingUpgradesSerialized = BuildingUpgrades.Serialize() as BuildingUpgrades.BuildingUpgradesSerialized,
                StudentSlotsGroupSerialized = mentoringData,
            };
        }
        #endregion

        #region Sub Classes
        /// <summary>
        /// Used to convert a string to the corresponding building.
        /// </summary>
        public class StringToBuildingIdConverter : StringToStringCollectionEntryConverter {
            /// <summary>
            /// Lists the keys of every building known to the building owner.
            /// </summary>
            protected override List<string> Entries => new List<string>(TPSingleton<TownManager>.Instance.BuildingOwner.Buildings.Select((x) => x.Key));
        }

        public class StringToBuiltBuildingIdConverter : StringToStringCollectionEntryConverter
        {
            /// <summary>
            /// Lists only the keys of buildings already built.
            /// </summary>
            protected override List<string> Entries => new List<string>(TPSingleton<TownManager>.Instance.BuildingOwner.Buildings.Where(x => x.Value.IsBuilt).Select(x => x.Key));
        }

        public class StringToIllicitBuildingIdConverter : StringToStringCollectionEntryConverter {
            /// <summary>
            /// Lists the Id of each illegal building that is not built yet.
            /// </summary>
            protected override List<string> Entries => new List<string>(TPSingleton<TownManager>.Instance.BuildingOwner.IllegalBuildings.Where(x => !x.IsBuilt).Select((x) => x.Id));
        }

        /// <summary>
        /// Contains all the data required to save/load data from a Building Class.
        /// </summary>
        public class BuildingSerialized : ISerializedData {
            public BuildingEffectsSerialized BuildingEffectsSerialized {
                get;
                set;
            }
            public bool IsBuilt {
                get;
                set;
            }
            /// <summary>
            /// One entry per runtime slot, in slot order.
            /// </summary>
            public BuildingSlot.BuildingSlotSerialized[] BuildingSlotsSerialized {
                get;
                set;
            }
            public BuildingUpgrades.BuildingUpgradesSerialized BuildingUpgradesSerialized {
                get;
                set;
            }
            /// <summary>
            /// Null when the building has no mentoring.
            /// </summary>
            public StudentSlotGroup.StudentSlotsGroupSerialized[] StudentSlotsGroupSerialized {
                get;
                set;
            }
        }
        #endregion
    }
}
