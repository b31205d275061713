/*
 * Runs the profile-browsing part of dating: it gathers suitors who can match the submitted single,
 * steps through them, charges a cost for each dismissal and hands out pickup-line keys.
 * TrySearchDatableProfiles fills datableVillagers from neighbours, town villagers or both,
 * according to IsTargetingNeighbours, and resets datableIndex to 0. Browsing and dismissal then
 * move that index, and UpdateDatingProfileSlot pushes the villager at it into DatingSpace's
 * profile slot. Init must run before any browsing, since it creates the list and prepares the cost
 * formula. InitCheckRemoveVillager hooks removal and marriage events so the list drops villagers
 * who leave; OnDestroy unhooks them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Framework.Save;
using Kingdom.Run.Neighbourhood.Neighbour;
using Kingdom.Run.Resource;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Identity;
using Kingdom.Run.Villager.Profiling;
using Kingdom.Run.Villager.Slot;
using Sex = Kingdom.Run.Villager.Identity.PhysicalIdentity.Sex;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using TPLib;
using UnityEngine;
using Random = System.Random;

namespace Kingdom.Run.Couple
{
    [CreateAssetMenu(fileName = "Meeting Space 01", menuName = "Kingdom/Couple/Meeting Space")]
    public class MeetingSpace : SerializedScriptableObject, ISerializable
    {
        public class MeetingSpaceSerialized : ISerializedData
        {
            public string[] RemainingPickupLines { get; set; }
        }

        [SerializeField]
        private Sex[] availableSexes = new Sex[3];

        [SerializeField]
        private string[] availablePickupLinesLocaKey;

        /// <summary>
        /// Keyed by the values in availableSexes. CanMatch indexes it with the targeted sex, so
        /// every sex listed there needs an entry or the lookup throws.
        /// </summary>
        [SerializeField]
        private Dictionary<Sex, Profiling> sexProfiles;

        [SerializeField]
        private Resource.Resource refNopeResource;

        [SerializeField]
        private ResourceDatingNopeCost resourceDatingNopeCost;

        /// <summary>
        /// The current browsing list and its cursor. The index can equal Count after a dismissal,
        /// which CurrentProfile treats as no profile.
        /// </summary>
        private List<Villager.Villager> datableVillagers;
        private int datableIndex;
        /// <summary>
        /// A shuffled queue of pickup-line keys consumed from the front; it is the only state that
        /// Serialize saves.
        /// </summary>
        private List<string> remainingPickupLinesLocaKey;

        public static MeetingSpace Instance => TPSingleton<TownManager>.Exist() ? TPSingleton<TownManager>.Instance.DatingOwner.MeetingSpace : null;
        public Sex[] AvailableSexes => availableSexes;
        public DatingProfile CurrentProfile => datableVillagers.Count <= datableIndex ? null : datableVillagers[datableIndex].DatingProfile;
        public int DatableVillagersNb => datableVillagers?.Count ?? 0;
        public List<Villager.Villager> MatchableVillagersInTown { get; private set; }
        public Resource.Resource RefNopeResource => refNopeResource;
        public ResourceDatingNopeCost ResourceDatingNopeCost => resourceDatingNopeCost;
        /// <summary>
        /// null targets both neighbours and town villagers, true targets neighbours only, and false
        /// targets town villagers only.
        /// </summary>
        public bool? IsTargetingNeighbours { get; private set; } = true;
        public int TargetedSexIndex { get; private set; }

        public event Action OnAbortMeeting = () => { };

        public event Action OnDismissedProfile = () => { };

        public event Action OnProfilesSearchFinished = () => { };

        public event Action OnTargetedSexChanged = () => { };

        public event Action OnSuitorMatched = () => { };

        public static bool Exist()
        {
            return Instance != null;
        }

        /// <summary>
        /// Indices wrap: with three sexes, 3 becomes 0 and -1 becomes 2. An unchanged index returns
        /// early unless canForceChange is set, so a forced call still re-runs the town search and
        /// raises OnTargetedSexChanged.
        /// </summary>
        public void ChangeTargetedSex(int newSexIndex, bool canForceChange = false)
        {
            if (newSexIndex >= AvailableSexes.Length)
            {
                newSexIndex = 0;
            }

            else if (newSexIndex < 0)
            {
                newSexIndex = AvailableSexes.Length - 1;
            }

            if (newSexIndex == TargetedSexIndex && !canForceChange)
            {
                return;
            }

            TargetedSexIndex = newSexIndex;
            TPSingleton<TownManager>.Instance.DatingOwner.MeetingSpace.SearchProfilesInTown();
            OnTargetedSexChanged();
        }

        public bool CanDismiss()
        {
            return resourceDatingNopeCost.IsPayable();
        }

        /// <summary>
        /// Copies only the configured fields, by reference, so both assets share the same arrays,
        /// dictionary and cost object. Browsing state, the pickup queue and event subscribers are
        /// left as they were.
        /// </summary>
        public void Copy(MeetingSpace meetingSpaceToCopy)
        {
            availableSexes = meetingSpaceToCopy.availableSexes;
            availablePickupLinesLocaKey = meetingSpaceToCopy.availablePickupLinesLocaKey;
            sexProfiles = meetingSpaceToCopy.sexProfiles;
            refNopeResource = meetingSpaceToCopy.refNopeResource;
            resourceDatingNopeCost = meetingSpaceToCopy.resourceDatingNopeCost;
        }

        public DatingProfile GetNextProfile(bool isPrevious = false)
        {
            int newIndex = GetNewDatableIndex(isPrevious);
            if (newIndex == -1)
            {
                return null;
            }

            return datableVillagers[newIndex].DatingProfile;
        }

        /// <summary>
        /// Each key is handed out once per cycle. When the queue is empty or absent, it is refilled
        /// from availablePickupLinesLocaKey and reshuffled.
        /// </summary>
        public string GetPickupLineLocaKey()
        {
            if (remainingPickupLinesLocaKey == null || remainingPickupLinesLocaKey.Count == 0)
            {
                InitRemainingPickupLines();
            }

            string result = remainingPickupLinesLocaKey[0];
            remainingPickupLinesLocaKey.RemoveAt(0);
            return result;
        }

        /// <summary>
        /// Without save data the pickup queue is built fresh; with save data it is left for
        /// Deserialize to fill.
        /// </summary>
        public void Init(ISerializedData serializedData = null)
        {
            datableVillagers = new List<Villager.Villager>();

            resourceDatingNopeCost.Init();

            if (serializedData == null)
            {
                InitRemainingPickupLines();
            }
        }

        public void InitCheckRemoveVillager()
        {
            TPSingleton<TownManager>.Instance.VillagerOwner.OnVillagerRemoved += CheckNeedToRemoveVillager;
            MarriedCouple.OnVillagersMarried += CheckOnVillagerMarried;
        }

        public void SearchProfilesInTown()
        {
            MatchableVillagersInTown = TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers.Where(CanMatch).ToList();
        }

        /// <summary>
        /// Steps one profile with wraparound and shows it without charging anything. Returns false
        /// when fewer than two candidates exist.
        /// </summary>
        public bool TryToChangeProfile(bool goToPrevious = false)
        {
            int newIndex = GetNewDatableIndex(goToPrevious);
            if (newIndex == -1)
            {
                return false;
            }

            datableIndex = newIndex;
            UpdateDatingProfileSlot();
            OnDismissedProfile();
            return true;
        }

        /// <summary>
        /// Searches with the new target without aborting the meeting. On failure the previous
        /// target is restored. The cost is paid only after a successful search, and only when
        /// payNopeCost is set.
        /// </summary>
        public bool TryChangeTargetAndSearch(bool? newIsTargetingNeighbours, bool payNopeCost)
        {
            bool? previousIsTargetingNeighbours = IsTargetingNeighbours;
            IsTargetingNeighbours = newIsTargetingNeighbours;
            if (TrySearchDatableProfiles(false))
            {
                if (payNopeCost)
                {
                    PayNopes();
                }

                return true;
            }

            IsTargetingNeighbours = previousIsTargetingNeighbours;
            return false;
        }

        public bool TrySearchDatableProfiles(bool canAbortMeeting = true)
        {
            List<Villager.Villager> foundVillagers = new List<Villager.Villager>();
            // Neighbours join when the target is null or true; town villagers join when it is null
            // or false.
            if (!IsTargetingNeighbours.HasValue || IsTargetingNeighbours.Value)
            {
                foundVillagers.AddRange(TPSingleton<Neighbourhood.NeighbourhoodManager>.Instance.NeighbourOwner.DatingPool.Neighbours.Where(neighbour => CanMatch(neighbour.Villager)).Select(neighbour => neighbour.Villager));
            }

            if (!IsTargetingNeighbours.HasValue || !IsTargetingNeighbours.Value)
            {
                SearchProfilesInTown();
                foundVillagers.AddRange(MatchableVillagersInTown);
            }

            bool success = foundVillagers.Count > 0;
            if (success)
            {
                datableVillagers = foundVillagers;

                // Only a neighbours-only list is shuffled; town-only and mixed lists keep the
                // order in which they were gathered.
                if (IsTargetingNeighbours.HasValue)
                {
                    if (IsTargetingNeighbours.Value)
                    {
                        TPHelpers.Shuffle(datableVillagers);
                    }
                }

                datableIndex = 0;
                UpdateDatingProfileSlot();
                OnProfilesSearchFinished();
                return success;
            }

            // An empty result raises OnAbortMeeting unless the caller opted out, and it leaves the
            // previous list and index untouched.
            if (canAbortMeeting)
            {
                OnAbortMeeting();
            }

            return success;
        }

        public bool TryToDismiss(bool isForcedDismiss = false, bool canIncrement = true)
        {
            // The displayed villager's Id is taken before anything moves, so the method can tell
            // at the end whether the profile actually changed.
            string currentVillagerId = DatingSpace.Instance.DatingProfileVillagerSlot.Villager.Id;
            if (!isForcedDismiss && !CanDismiss())
            {
                return false;
            }

            // The reset needs datableIndex to still point at the displayed villager, so it runs
            // before the increment.
            if (datableIndex < datableVillagers.Count && datableVillagers[datableIndex] == DatingSpace.Instance.DatingProfileVillagerSlot.Villager)
            {
                ResetCurrentNeighbour();
            }

            if (canIncrement)
            {
                datableIndex++;
            }

            // Running past the end triggers a fresh search, which may abort the meeting; otherwise
            // the next villager is shown.
            if (datableIndex >= datableVillagers.Count)
            {
                TrySearchDatableProfiles();
            }
            else
            {
                UpdateDatingProfileSlot();
            }

            // If the same villager is still displayed, for example because the search past the end
            // found nothing or found only them, nothing is charged and false is returned.
            if (DatingSpace.Instance.DatingProfileVillagerSlot.Villager.Id == currentVillagerId)
            {
                return false;
            }

            // Forced dismissals skip both the payability check above and the payment.
            if (!isForcedDismiss)
            {
                PayNopes();
            }

            OnDismissedProfile();
            return true;
        }

        public void MatchVillagers()
        {
            DatingSpace.Instance.StartSeducing();
            OnSuitorMatched();
        }

        /// <summary>
        /// A suitor must not be the single and must have the targeted sex's characteristic. They
        /// must have no DatingSlot, since the null-conditional comparison equals null only then.
        /// They must not be exiled, must be in town or a pickable neighbour, and, if in town, must
        /// not share the single's family.
        /// </summary>
        private bool CanMatch(Villager.Villager villager)
        {
            return villager != DatingSpace.Instance.SingleVillagerSlot.Villager && sexProfiles[AvailableSexes[TargetedSexIndex]].HasCharacteristic(villager) && villager.DatingSlot?.IsDating() == null && !villager.IsExiled && (villager.IsInTown || villager.Neighbour.CanBePicked) && CheckNotFromSameFamily(DatingSpace.Instance.SingleVillagerSlot.Villager, villager);
        }

        private void CheckOnVillagerMarried(Villager.Villager firstVillager, Villager.Villager secondVillager)
        {
            CheckNeedToRemoveVillager(firstVillager);
            CheckNeedToRemoveVillager(secondVillager);
        }

        /// <summary>
        /// Losing the single aborts the whole meeting. Losing a listed suitor removes them from the
        /// list. If they were on display, the next villager has already shifted into the current
        /// index, so a forced dismiss without increment shows that villager at no cost.
        /// </summary>
        private void CheckNeedToRemoveVillager(Villager.Villager removedVillager)
        {
            if (removedVillager == null)
            {
                return;
            }

            if (removedVillager == DatingSpace.Instance.SingleVillagerSlot.Villager)
            {
                OnAbortMeeting();
                return;
            }

            if (datableVillagers.Contains(removedVillager))
            {
                datableVillagers.Remove(removedVillager);
                if (removedVillager == DatingSpace.Instance.DatingProfileVillagerSlot.Villager)
                {
                    TryToDismiss(true, false);
                }
            }
        }

        private bool CheckNotFromSameFamily(Villager.Villager single, Villager.Villager suitor)
        {
            if (!suitor.IsInTown)
            {
                return true;
            }

            return !single.Legacy.IsFromSameFamily(suitor);
        }

        private int GetNewDatableIndex(bool goToPrevious = false)
        {
            // -1 signals that there is no other profile: with fewer than two candidates, stepping
            // would land on the same one. Example with 3 candidates: from 2 forward gives 0, and
            // from 0 backward gives 2.
            if (datableVillagers == null || datableVillagers.Count <= 1)
            {
                return -1;
            }

            int newIndex = datableIndex + (goToPrevious ? -1 : 1);
            if (newIndex >= datableVillagers.Count)
            {
                newIndex = 0;
            }
            else if (newIndex < 0)
            {
                newIndex = datableVillagers.Count - 1;
            }

            return newIndex;
        }

        private void InitRemainingPickupLines()
        {
            if (remainingPickupLinesLocaKey == null)
            {
                remainingPickupLinesLocaKey = new List<string>(availablePickupLinesLocaKey.Length);
            }
            else
            {
                remainingPickupLinesLocaKey.Clear();
            }

            remainingPickupLinesLocaKey.AddRange(availablePickupLinesLocaKey);
            TPHelpers.Shuffle(remainingPickupLinesLocaKey);
        }

        /// <summary>
        /// TownManager may already be gone at teardown, so its event is unhooked only when it
        /// exists; the static marriage event is unhooked every time.
        /// </summary>
        private void OnDestroy()
        {
            if (TPSingleton<TownManager>.Exist())
            {
                TPSingleton<TownManager>.Instance.VillagerOwner.OnVillagerRemoved -= CheckNeedToRemoveVillager;
            }

            MarriedCouple.OnVillagersMarried -= CheckOnVillagerMarried;
        }

        /// <summary>
        /// A banked nope resource is spent first, one unit at a time. Only when the single has none
        /// is the configured cost paid and counted on their dating profile.
        /// </summary>
        private void PayNopes()
        {
            if (DatingSpace.Instance.SingleVillagerSlot.Villager.ResourcesOwner.GetResourceById(refNopeResource.Id).CurrentValue > 0)
            {
                DatingSpace.Instance.SingleVillagerSlot.Villager.ResourcesOwner.UseResource(refNopeResource.Id, 1);
                return;
            }

            resourceDatingNopeCost.Pay();
            DatingSpace.Instance.SingleVillagerSlot.Villager.DatingProfile.IncrementNopePaidCount();
        }

        private void ResetCurrentNeighbour()
        {
            if (!datableVillagers[datableIndex].IsInTown && datableVillagers[datableIndex].Neighbour.MustBeReset)
            {
                datableVillagers[datableIndex].Neighbour.Reset();
            }
        }

        /// <summary>
        /// Requires datableIndex to be within the list. The cost is pointed at the single's profile
        /// so its Amount checks their nope resource. The suitor is then recorded as seen and shown.
        /// </summary>
        private void UpdateDatingProfileSlot()
        {
            resourceDatingNopeCost.ChangeDatingProfile(DatingSpace.Instance.SingleVillagerSlot.Villager.DatingProfile);
            DatingSpace.Instance.SingleVillagerSlot.Villager.DatingProfile.AddToSeenProfilesHistory(datableVillagers[datableIndex]);
            DatingSpace.Instance.DatingProfileVillagerSlot.ChangeVillager(datableVillagers[datableIndex]);
        }

        /// <summary>
        /// Appends the saved keys to the queue, creating it if needed. Init skips building the
        /// queue when save data is given, so the saved order is kept.
        /// </summary>
        public void Deserialize(ISerializedData serializedData)
        {
            MeetingSpaceSerialized meetingSpaceSerialized = serializedData as MeetingSpaceSerialized;

            if (remainingPickupLinesLocaKey == null)
            {
                remainingPickupLinesLocaKey = new List<string>(availablePickupLinesLocaKey.Length);
            }

            remainingPickupLinesLocaKey.AddRange(meetingSpaceSerialized.RemainingPickupLines);
        }

        /// <summary>
        /// Only the pickup queue is persisted; the suitor list and cursor are rebuilt by the next
        /// search.
        /// </summary>
        public ISerializedData Serialize()
        {
            return new MeetingSpaceSerialized
            {
                RemainingPickupLines = remainingPickupLinesLocaKey.ToArray(),
            };
        }
    }
}
