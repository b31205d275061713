/*
 * Keeps every registered villager sorted into display groups: one per family, one for single
 * adults and one for orphans. Villagers enter and leave through the town's villager added and
 * removed events. Each villager's before and after family-change events first pull it out of all
 * groups and then place it again, while the static OnFamiliesSituationChanged re-registers a whole
 * list at once. OnGroupsChanged is raised after these changes, and GetAvailableGroups turns the
 * current groups into filtered, ordered groups for display.
 */
using Kingdom.Run.Town;
using System;
using System.Collections.Generic;
using System.Linq;
using TPLib;
using TPLib.Log;

namespace Kingdom.Run.Villager.FilterBar.VillagerGroups
{
    public class VillagerGroups
    {
        /// <summary>
        /// Flat list of registered villagers, used as it stands for the work-ability view.
        /// </summary>
        public List<Villager> Villagers { get; set; } = new List<Villager>();

        public event Action OnGroupsChanged = () => { };

        /// <summary>
        /// Static, so one invocation reaches every instance whose Init has run; the list it carries
        /// is handed to RefreshVillagersGroups.
        /// </summary>
        public static Action<List<Villager>> OnFamiliesSituationChanged = (a) => { };

        /// <summary>
        /// Keyed by family object. RemoveVillagerFromGroups removes groups that become empty, and
        /// RefreshVillagerGroup creates a group when a villager's family has no entry.
        /// </summary>
        public Dictionary<Family.Family, FamilyVillagerGroup> FamilyVillagerGroups { get; set; } = new Dictionary<Family.Family, FamilyVillagerGroup>();
        public OrphanVillagerGroup OrphanVillagerGroup { get; set; } = new OrphanVillagerGroup();
        public SingleVillagerGroup SingleVillagerGroup { get; set; } = new SingleVillagerGroup();

        /// <summary>
        /// Collects the parents and children of each given villager's family into
        /// affectedVillagers, skipping villagers already present. A null list is replaced by a new
        /// one, which the caller receives through ref. firstVillager must not be null, while
        /// secondVillager may be.
        /// </summary>
        public static void GetAffectedVillagers(ref List<Villager> affectedVillagers, Villager firstVillager, Villager secondVillager = null)
        {
            if (affectedVillagers == null)
            {
                affectedVillagers = new List<Villager>();
            }

            if (firstVillager.Family != null)
            {
                for (int i = 0; i < firstVillager.Family.Parents.Count; i++)
                {
                    if (!affectedVillagers.Contains(firstVillager.Family.Parents[i]))
                    {
                        affectedVillagers.Add(firstVillager.Family.Parents[i]);
                    }
                }

                for (int i = 0; i < firstVillager.Family.Children.Count; i++)
                {
                    if (!affectedVillagers.Contains(firstVillager.Family.Children[i]))
                    {
                        affectedVillagers.Add(firstVillager.Family.Children[i]);
                    }
                }
            }

            if (secondVillager?.Family != null)
            {
                for (int i = 0; i < secondVillager.Family.Parents.Count; i++)
                {
                    if (!affectedVillagers.Contains(secondVillager.Family.Parents[i]))
                    {
                        affectedVillagers.Add(secondVillager.Family.Parents[i]);
                    }
                }

                for (int i = 0; i < secondVillager.Family.Children.Count; i++)
                {
                    if (!affectedVillagers.Contains(secondVillager.Family.Children[i]))
                    {
                        affectedVillagers.Add(secondVillager.Family.Children[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Family variant: adds the couple owner, the partner and the children of firstFamily, then
        /// those of secondFamily. Only the second family's villagers are checked against the list,
        /// so if the list already holds firstFamily's owner, the owner ends up in it twice.
        /// </summary>
        public static void GetAffectedVillagers(ref List<Villager> affectedVillagers, Family.Family firstFamily, Family.Family secondFamily = null)
        {
            if (affectedVillagers == null)
            {
                affectedVillagers = new List<Villager>();
            }

            if (firstFamily != null)
            {
                if (firstFamily.MarriedCouple?.Owner != null)
                {
                    affectedVillagers.Add(firstFamily.MarriedCouple.Owner);
                }

                if (firstFamily.MarriedCouple?.Partner != null)
                {
                    affectedVillagers.Add(firstFamily.MarriedCouple.Partner);
                }

                for (int i = 0; i < firstFamily.Children.Count; i++)
                {
                    affectedVillagers.Add(firstFamily.Children[i]);
                }
            }

            if (secondFamily != null)
            {
                if (secondFamily.MarriedCouple?.Owner != null && !affectedVillagers.Contains(secondFamily.MarriedCouple.Owner))
                {
                    affectedVillagers.Add(secondFamily.MarriedCouple.Owner);
                }

                if (secondFamily.MarriedCouple?.Partner != null && !affectedVillagers.Contains(secondFamily.MarriedCouple.Partner))
                {
                    affectedVillagers.Add(secondFamily.MarriedCouple.Partner);
                }

                for (int i = 0; i < secondFamily.Children.Count; i++)
                {
                    if (!affectedVillagers.Contains(secondFamily.Children[i]))
                    {
                        affectedVillagers.Add(secondFamily.Children[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Each call adds the three handlers again, so calling it twice would register and refresh
        /// every villager twice per event.
        /// </summary>
        public void Init()
        {
            TPSingleton<TownManager>.Instance.VillagerOwner.OnVillagerAdded += RegisterVillager;
            TPSingleton<TownManager>.Instance.VillagerOwner.OnVillagerRemoved += UnregisterVillager;
            OnFamiliesSituationChanged += RefreshVillagersGroups;
        }

        private void RefreshVillagersGroups(List<Villager> villagers)
        {
            for (int i = 0; i < villagers.Count; i++)
            {
                // Unregistering first removes the old subscriptions and group entries, so
                // re-registering leaves one subscription and one placement; dead or exiled
                // villagers stay out.
                UnregisterVillager(villagers[i]);

                if (!villagers[i].IsDead && !villagers[i].IsExiled)
                {
                    RegisterVillager(villagers[i]);
                }
            }
            // Unregister and register each raise OnGroupsChanged too, so n living villagers cause
            // 2n + 1 notifications.
            OnGroupsChanged?.Invoke(); 
        }

        private void UnregisterVillager(Villager villager)
        {
            Villagers.Remove(villager);
            // Unsubscribing here pairs with RegisterVillager's subscriptions, so a villager
            // removed from the town no longer moves between groups on family changes.
            villager.OnFamilyBeforeSituationChanged -= RemoveVillagerFromGroups;
            villager.OnFamilyAfterSituationChanged -= RefreshVillagerGroup;
            RemoveVillagerFromGroups(villager);
            OnGroupsChanged?.Invoke();
        }

        private void RegisterVillager(Villager villager)
        {
            (Villagers ?? (Villagers = new List<Villager>())).Add(villager);
            // The before event clears the villager from every group and the after event places it
            // again, so a family change moves it in one pass.
            villager.OnFamilyBeforeSituationChanged += RemoveVillagerFromGroups;
            villager.OnFamilyAfterSituationChanged += RefreshVillagerGroup;
            RefreshVillagerGroup(villager);
        }

        /// <summary>
        /// Removes the villager from every group holding it, whether that group belongs to its
        /// current family or to any other, and drops family groups that become empty.
        /// </summary>
        private void RemoveVillagerFromGroups(Villager villager)
        {
            if (OrphanVillagerGroup.Contains(villager))
            {
                OrphanVillagerGroup.Remove(villager);
            }

            if (SingleVillagerGroup.Contains(villager))
            {
                SingleVillagerGroup.Remove(villager);
            }

            // Loops by index with ElementAt because entries may be removed inside the loop, which
            // enumerating the dictionary with foreach would not allow.
            for (int i = FamilyVillagerGroups.Count - 1; i >= 0; i--)
            {
                Family.Family family = FamilyVillagerGroups.ElementAt(i).Key;

                // The first branch covers the group of the villager's current family; the second
                // covers any other family group that still contains it.
                if (villager.Family == family)
                {
                    FamilyVillagerGroups[family].Remove(villager);
                } else if (FamilyVillagerGroups[family].Contains(villager))
                {
                    FamilyVillagerGroups[family].Remove(villager);
                }

                if (FamilyVillagerGroups[family].Count == 0)
                {
                    FamilyVillagerGroups.Remove(family);
                }
            }
        }

        /// <summary>
        /// Same placement as RefreshVillagerGroup, but without raising OnGroupsChanged.
        /// </summary>
        private void RefreshVillagerGroupWithoutNotify(Villager villager)
        {
            if (OrphanVillagerGroup.IsVillagerCompatible(villager))
            {
                OrphanVillagerGroup.Add(villager);
                
                return;
            }

            if (SingleVillagerGroup.IsVillagerCompatible(villager))
            {
                SingleVillagerGroup.Add(villager);
                
                return;
            }

            bool alreadyContained = false;

            for (int i = FamilyVillagerGroups.Count - 1; i >= 0; i--)
            {
                Family.Family family = FamilyVillagerGroups.ElementAt(i).Key;

                if (villager.Family == family)
                {
                    if (!FamilyVillagerGroups[family].Contains(villager))
                    {
                        FamilyVillagerGroups[family].Add(villager);
                    }

                    alreadyContained = true;
                }
            }

            if (!alreadyContained)
            {
                FamilyVillagerGroups.Add(villager.Family, new FamilyVillagerGroup());
                FamilyVillagerGroups[villager.Family].Add(villager);
                FamilyVillagerGroups[villager.Family].Family = villager.Family;
            }
        }

        private void RefreshVillagerGroup(Villager villager)
        {
            // The order sets the priority: orphans are checked first, then single adults, and only
            // then the villager's family, so each call adds the villager to one group.
            if (OrphanVillagerGroup.IsVillagerCompatible(villager))
            {
                OrphanVillagerGroup.Add(villager);
                OnGroupsChanged?.Invoke();
                return;
            }

            if (SingleVillagerGroup.IsVillagerCompatible(villager))
            {
                SingleVillagerGroup.Add(villager);
                OnGroupsChanged?.Invoke();
                return;
            }

            bool alreadyContained = false;

            // The loop only detects whether villager.Family already has a group, and adds the
            // villager to it if missing.
            for (int i = FamilyVillagerGroups.Count - 1; i >= 0; i--)
            {
                Family.Family family = FamilyVillagerGroups.ElementAt(i).Key;

                if (villager.Family == family)
                {
                    if (!FamilyVillagerGroups[family].Contains(villager))
                    {
                        FamilyVillagerGroups[family].Add(villager);
                    }

                    alreadyContained = true;
                }
            }

            // villager.Family must not be null here, since Dictionary.Add throws on a null key; an
            // existing key never reaches this point.
            if (!alreadyContained)
            {
                FamilyVillagerGroups.Add(villager.Family, new FamilyVillagerGroup());
                FamilyVillagerGroups[villager.Family].Add(villager);
                FamilyVillagerGroups[villager.Family].Family = villager.Family;
            }
            
            // Raised on the family path here; orphan and single placements notify before returning
            // early.
            OnGroupsChanged?.Invoke();
        }

        /// <summary>
        /// With work-ability ordering, all registered villagers are shown as one flat group,
        /// returned alone, and the list may end up empty. Otherwise family groups come first in
        /// dictionary order, then the single group, then the orphan group.
        /// </summary>
        public List<VillagerGroup> GetAvailableGroups(
            Filter.FiltersList filtersList, 
            Order.VillagersOrdering villagersOrdering)
        {
            List<VillagerGroup> availableGroups = new List<VillagerGroup>();
            if (villagersOrdering is Order.WorkAbilityOrdering workAbilityOrdering)
            {
                WorkAbilityVillagerGroup workAbilityGroup = new WorkAbilityVillagerGroup();
                workAbilityGroup.AddRange(Villagers);
                // The as cast yields null when OrderAndFilter returns null because no villager
                // matched.
                workAbilityGroup = workAbilityGroup.OrderAndFilter(filtersList, workAbilityOrdering) as WorkAbilityVillagerGroup;
                if (workAbilityGroup != null)
                {
                    availableGroups.Add(workAbilityGroup);
                }

                return availableGroups;
            }

            foreach (Family.Family family in FamilyVillagerGroups.Keys)
            {
                VillagerGroup group = FamilyVillagerGroups[family].OrderAndFilter(filtersList, villagersOrdering);
                // Null covers no matches and, for families, a group without a couple owner; the
                // Count check drops empty results.
                if (group != null && group.Count > 0)
                {
                    availableGroups.Add(group);
                }
            }

            if (SingleVillagerGroup.Count != 0)
            {
                VillagerGroup group = SingleVillagerGroup.OrderAndFilter(filtersList, villagersOrdering);
                if (group != null && group.Count > 0)
                {
                    availableGroups.Add(group);
                }
            }

            if (OrphanVillagerGroup.Count != 0)
            {
                VillagerGroup group = OrphanVillagerGroup.OrderAndFilter(filtersList, villagersOrdering);
                if (group != null && group.Count > 0)
                {
                    availableGroups.Add(group);
                }
            }

            return availableGroups;
        }
    }
}
