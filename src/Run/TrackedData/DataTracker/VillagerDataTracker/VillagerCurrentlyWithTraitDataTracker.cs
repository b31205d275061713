/*
 * Counts villagers who are in town, carry every configured trait and, if a profile is set, match
 * it. Trait additions, trait removals and neighbour changes each re-check one villager. A villager
 * is registered and counted when it first matches. It is unregistered and uncounted when it leaves
 * town or loses a required trait. Registration goes through the VillagerSavedDataTracker base
 * methods.
 */
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Profiling;
using Kingdom.Run.Villager.Trait;
using Kingdom.Run.Villager.TraitSource;
using TPLib;
using TPLib.Log;
using UnityEngine;

namespace Kingdom.Run.TrackedData.DataTracker.VillagerDataTracker
{
    [CreateAssetMenu(fileName = "Villager Currently With Trait Data Tracker 01", menuName = "Kingdom/Data Tracker/Villager/New Villager Currently With Trait", order = 0)]
    public class VillagerCurrentlyWithTraitDataTracker : VillagerSavedDataTracker
    {
        /// <summary>
        /// A null or empty array lets every in-town villager qualify, subject to the profile.
        /// </summary>
        [SerializeField]
        private Trait[] traits = default;
        [SerializeField]
        private Profiling profiling = default;

        public override string EditorOnlyDescription => "Villagers currently in town with traits: " + SurroundTextWithColor(GetTraitsTextForEditor());

        private int traitIndex;
        public override FloatDataTracker CreateInstance() => CreateInstance<VillagerCurrentlyWithTraitDataTracker>();

        #region Events

        protected override void RegisterEvents()
        {
            base.RegisterEvents();

            TraitsOwner.OnTraitAdded += CheckVillagerTraitAdded;
            TraitsOwner.OnTraitRemoved += CheckVillagerTraitRemoved;
            Run.Villager.Villager.OnVillagerNeighbourChanged += CheckVillagerNeighbourChanged;
        }

        protected override void UnregisterEvents()
        {
            base.UnregisterEvents();

            TraitsOwner.OnTraitAdded -= CheckVillagerTraitAdded;
            TraitsOwner.OnTraitRemoved -= CheckVillagerTraitRemoved;
            Run.Villager.Villager.OnVillagerNeighbourChanged -= CheckVillagerNeighbourChanged;
        }

        /// <summary>
        /// This event carries no trait, so both checks are called with null trait arguments;
        /// neither check reads them.
        /// </summary>
        private void CheckVillagerNeighbourChanged(Run.Villager.Villager villager)
        {
            if (!CanRegisterData)
                return;

            if (villager.IsInTown)
            {
                // A villager in town is checked as if it had just gained a trait.
                CheckVillagerTraitAdded(null, villager, null);
            }
            else
            {
                CheckVillagerTraitRemoved(null, villager, null);
            }
        }

        private void CheckVillagerTraitAdded(Trait[] traitsToAdd, Run.Villager.Villager villager, TraitSource traitSource)
        {
            if (!CanRegisterData)
                return;

            // The registration check stops a villager that is already counted from being added
            // again when more events fire for it.
            if (villager.IsInTown && !IsVillagerRegistered(villager.Id))
            {
                if (HasRequiredTraits(villager))
                {
                    if (profiling == null || profiling.HasCharacteristic(villager))
                    {
                        RegisterVillager(villager.Id);

                        IncrementCurrentValue(1);
                        TPSingleton<TrackedDataManager>.Instance.DataTrackersOwner.Log(
                            string.Format("{0} is now matching the tracker {1} ! total so far: {2}", villager.Id, Id, CurrentValue), CLogLevel.VERBOSE);
                    }
                }
            }
        }

        private void CheckVillagerTraitRemoved(Trait traitToRemove, Run.Villager.Villager villager, TraitSource traitSource)
        {
            if (!CanRegisterData)
                return;

            // Leaving town or losing a required trait uncounts a villager.
            if (IsVillagerRegistered(villager.Id))
            {
                // The profile is not checked here, so a counted villager stays counted while it is
                // in town with all required traits.
                if (!villager.IsInTown || !HasRequiredTraits(villager))
                {
                    UnregisterVillager(villager.Id);

                    DecrementCurrentValue(1);
                    TPSingleton<TrackedDataManager>.Instance.DataTrackersOwner.Log(
                        string.Format("{0} has stopped matching the tracker {1} ! total so far: {2}", villager.Id, Id, CurrentValue), CLogLevel.VERBOSE);
                }
            }
        }

        #endregion Events

        /// <summary>
        /// All traits are required: with traits A and B, a villager that has only A fails at B and
        /// returns false.
        /// </summary>
        private bool HasRequiredTraits(Run.Villager.Villager villager)
        {
            if (traits != null)
            {
                if (traits.Length > 0)
                {
                    for (traitIndex = 0; traitIndex < traits.Length; traitIndex++)
                    {
                        if (!villager.TraitsOwner.HasTrait(traits[traitIndex].Id))
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Example: ids A and B build "A, B, ", and removing the last two characters gives "A, B";
        /// null or empty traits give an empty string.
        /// </summary>
        private string GetTraitsTextForEditor()
        {
            string traitsText = string.Empty;

            if (traits != null)
            {
                if (traits.Length > 0)
                {
                    for (int i = 0; i < traits.Length; i++)
                    {
                        traitsText += traits[i].Id + ", ";
                    }

                    // Remove trailing ", "
                    traitsText = traitsText.Remove(traitsText.Length - 2);
                }
            }

            return traitsText;
        }
    }
}
