/*
 * Holds one villager's relations to other villagers and is where they are created, grown, lowered,
 * set and removed. Each change edits the list and raises change events. It can also write to the
 * journal through SocialRelationOwner and, for matrimony, collect affected villagers so
 * VillagerGroups can refresh family situations. Init must run first because it creates the list.
 * Deserialize rebuilds the list but keeps only an id, from which GetVillager later finds the
 * villager. The tempRelation field is scratch state reused by several methods, so nested calls
 * such as RemoveRelation inside NewRelation overwrite it.
 */
using System;
using System.Collections.Generic;
using Framework.Save;
using Kingdom.Run.Villager.FilterBar.VillagerGroups;
using Kingdom.Run.Town;
using TPLib;
using UnityEngine;
using Kingdom.Run.Couple;

namespace Kingdom.Run.Villager.SocialRelation
{

    public class SocialRelations : ISerializable
    {
        public class SocialRelationsSerialized : ISerializedData
        {
        public string VillagerId { get; set; }
        public Relation.RelationSerialized[] Relations { get; set; }
        }

        #region Event

        /// <summary>
        /// Each event starts with an empty handler, so invoking it works even when nothing has
        /// subscribed.
        /// </summary>
        public event Action OnRelationsChanged = () => { };
        public event Action<Villager> OnNewRelationCreated = (Villager a) => { };
        public event Action<Villager> OnRelationRemoved = (Villager a) => { };
        public event Action<Villager> OnRelationEvolved = (Villager a) => { };

        #endregion

        #region Field private
        private Villager villager;
        private string villagerId;
        private List<Relation> relations;
        /// <summary>
        /// Overwritten by every lookup. Its value only means something right after the call that
        /// set it.
        /// </summary>
        private Kingdom.Run.Villager.SocialRelation.Relation tempRelation;
        #endregion

        #region Properties
        public List<Relation> Relations => relations;
        #endregion

        #region Villager
        public void Init(Villager villager)
        {
            this.villager = villager;
            relations = new List<Relation>();
        }
        public void Reset()
        {
            relations = new List<Relation>();
        }
        /// <summary>
        /// Returns the cached villager. When it is null, as after Deserialize, searches the town's
        /// living villagers for the stored id and caches the result. The result stays null if no
        /// living villager matches.
        /// </summary>
        public Villager GetVillager()
        {
            if (this.villager != null)
            {
                return this.villager;
            }
            else
            {
                this.villager = TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers.Find(villager => villager.Identity.Id == villagerId);
                return this.villager;
            }
        }
        #endregion

        #region Relation
        /// <summary>
        /// Replaces any existing relation with otherVillager instead of adding a second one.
        /// Example: an existing level-3 relation is removed together with its trait, then a new one
        /// is appended at the given level, which defaults to 1.
        /// </summary>
        public void NewRelation(Villager otherVillager, SocialRelationOwner.EnumCategory category, bool logInJournal = true, int level = 1)
        {
            List<Villager> villagers = null;
            Relation previousRelation = GetRelationWith(otherVillager);

            if (previousRelation != null)
            {
                // Affected villagers are gathered before removal, while the old matrimony still
                // exists to be found.
                if (previousRelation.Category == SocialRelationOwner.EnumCategory.Matrimony)
                {
                    VillagerGroups.GetAffectedVillagers(ref villagers, villager, otherVillager);
                }
                RemoveRelation(otherVillager, logInJournal);
            }

            relations.Add(new Relation());
            // Passes GetVillager() rather than the field, so a deserialized instance resolves its
            // owner first.
            relations[relations.Count - 1].Init(GetVillager(), otherVillager, category, level, logInJournal);
            OnRelationsChanged?.Invoke();
            OnNewRelationCreated?.Invoke(otherVillager);
            if (category == SocialRelationOwner.EnumCategory.Matrimony)
            {
                if (villagers == null)
                {
                    // Only collected here if removing an old matrimony did not already fill the
                    // list.
                    VillagerGroups.GetAffectedVillagers(ref villagers, villager, otherVillager);
                }
                // Hooks RefreshMatrimonialRelation to couple affection, so the matrimony level
                // follows later affection changes.
                AddCoupleAffectionAction();
            }
            if (category == SocialRelationOwner.EnumCategory.Adultery)
            {
                // Adultery notifies the married couple of both villagers, not just this one.
                GetVillager().Family.MarriedCouple.NotifyAnAdulteryRelation();
                otherVillager.Family.MarriedCouple.NotifyAnAdulteryRelation();
            }
            if (villagers != null && villagers.Count > 0)
            {
                VillagerGroups.OnFamiliesSituationChanged?.Invoke(villagers);
            }
            if (logInJournal)
            {
                // Looks the new relation up again so the journal gets the trait for its category
                // and level.
                tempRelation = GetRelationWith(otherVillager);
                TPSingleton<TownManager>.Instance.SocialRelationOwner.AddRelationToJournal(villager, otherVillager, TPSingleton<TownManager>.Instance.SocialRelationOwner.GetRelationTraitForCategory(tempRelation.Category, tempRelation.Level));
            }
        }
        /// <summary>
        /// Logs an error and does nothing when there is no relation with otherVillager.
        /// </summary>
        public void GrowRelation(Villager otherVillager, bool logInJournal = true)
        {
            List<Villager> villagers = null;

            tempRelation = GetRelationWith(otherVillager);
            if (tempRelation == null)
            {
                TPSingleton<TownManager>.Instance.SocialRelationOwner.LogError("GrowRelation impossible 'cause " + GetVillager().Identity.FirstName + " doesn't have a relation with " + otherVillager.Identity.FirstName + ".");
                return;
            }

            if (tempRelation.Category == SocialRelationOwner.EnumCategory.Matrimony)
            {
                VillagerGroups.GetAffectedVillagers(ref villagers, villager, otherVillager);
            }

            // & does not short-circuit, so Grow always runs. The journal entry is written only
            // when Grow reports DisplayInJournal and logInJournal is true.
            if (tempRelation.Grow() == Relation.EnumResult.DisplayInJournal & logInJournal)
            {
                TPSingleton<TownManager>.Instance.SocialRelationOwner.AddRelationToJournal(villager, otherVillager, TPSingleton<TownManager>.Instance.SocialRelationOwner.GetRelationTraitForCategory(tempRelation.Category, tempRelation.Level));
            }

            if (villagers != null && villagers.Count > 0)
            {
                VillagerGroups.OnFamiliesSituationChanged?.Invoke(villagers);
            }
            OnRelationsChanged?.Invoke();
            OnRelationEvolved?.Invoke(otherVillager);
        }
        /// <summary>
        /// Unlike GrowRelation, returns silently when there is no relation.
        /// </summary>
        public void DecreaseRelation(Villager otherVillager, bool logInJournal = true)
        {
            List<Villager> villagers = null;
            tempRelation = GetRelationWith(otherVillager);
            if (tempRelation == null)
            {
                return;
            }

            if (tempRelation.Category == SocialRelationOwner.EnumCategory.Matrimony)
            {
                VillagerGroups.GetAffectedVillagers(ref villagers, villager, otherVillager);
            }

            if (tempRelation.Decrease() == Relation.EnumResult.DisplayInJournal & logInJournal)
            {
                TPSingleton<TownManager>.Instance.SocialRelationOwner.AddRelationToJournal(villager, otherVillager, TPSingleton<TownManager>.Instance.SocialRelationOwner.GetRelationTraitForCategory(tempRelation.Category, tempRelation.Level));
            }

            // A level at zero or below removes the relation entirely. OnRelationEvolved still
            // fires afterwards.
            if (tempRelation.Level <= 0)
            {
                RemoveRelation(otherVillager, logInJournal);
            }

            if (villagers != null && villagers.Count > 0)
            {
                VillagerGroups.OnFamiliesSituationChanged?.Invoke(villagers);
            }
            OnRelationsChanged?.Invoke();
            OnRelationEvolved?.Invoke(otherVillager);
        }
        /// <summary>
        /// Removes the trait, deinitializes the relation and drops it from the list. The change
        /// events are raised before the matrimony cleanup runs.
        /// </summary>
        public void RemoveRelation(Villager otherVillager, bool logInJournal = true)
        {
            tempRelation = GetRelationWith(otherVillager);
            if (tempRelation == null)
            {
                return;
            }

            tempRelation.RemoveTrait();
            tempRelation.Desinit();
            relations.Remove(tempRelation);

            OnRelationsChanged?.Invoke();
            OnRelationRemoved?.Invoke(otherVillager);
            if(tempRelation.Category == SocialRelationOwner.EnumCategory.Matrimony)
            {
                // Ending a matrimony also breaks up the married couple if they are still married,
                // then unhooks the affection handler.
                if (villager.Family.MarriedCouple.IsMarried())
                {
                    villager.Family.MarriedCouple.BreakUp(MarriedCouple.EBreakUpSource.Player, false, true);
                }
                RemoveCoupleAffectionAction();
            }

            if (tempRelation == null)
            {
                return;
            }

            // The level is clamped to at least 1 for the trait lookup. Example: a relation lowered
            // to level 0 is journaled with its level-1 trait.
            if (logInJournal)
                TPSingleton<TownManager>.Instance.SocialRelationOwner.RemoveRelationToJournal(villager, otherVillager, TPSingleton<TownManager>.Instance.SocialRelationOwner.GetRelationTraitForCategory(tempRelation.Category, Mathf.Max(tempRelation.Level,1)));
        }
        /// <summary>
        /// Sets the level directly. Unlike DecreaseRelation, it never removes the relation, even at
        /// zero.
        /// </summary>
        public void SetLevelRelation(Villager otherVillager, int level, bool logInJournal = true)
        {
            tempRelation = GetRelationWith(otherVillager);
            if (tempRelation == null)
            {
                TPSingleton<TownManager>.Instance.SocialRelationOwner.LogError("SetLevelRelation impossible 'cause " + GetVillager().Identity.FirstName + " doesn't have a relation with " + otherVillager.Identity.FirstName + ".");
                return;
            }

            if (tempRelation.SetLevel(level) == Relation.EnumResult.DisplayInJournal & logInJournal)
            {
                TPSingleton<TownManager>.Instance.SocialRelationOwner.AddRelationToJournal(villager, otherVillager, TPSingleton<TownManager>.Instance.SocialRelationOwner.GetRelationTraitForCategory(tempRelation.Category, tempRelation.Level));
            }
            OnRelationsChanged?.Invoke();
            OnRelationEvolved?.Invoke(otherVillager);
        }
        /// <summary>
        /// Removes both sides of every relation without any journal entries, then refreshes
        /// families for any matrimony partners found.
        /// </summary>
        public void BreakAllRelations()
        {
            Villager otherVillager = null;
            List<Villager> villagersToRefresh = null;

            VillagerGroups.GetAffectedVillagers(ref villagersToRefresh, villager, null);

            // Iterates backwards because each pass removes the current relation from the list. The
            // bounds check ends the loop if the list shrank by more than one during a pass.
            for (int i = relations.Count - 1; i >= 0; i--)
            {
                if (i >= relations.Count)
                {
                    UnityEngine.Debug.LogError("BreakAllRelations issue, Hunting bug ! villager: "+villager?.Id+" and other: "+otherVillager?.Id);
                    break;
                }
                otherVillager = relations[i].GetOtherVillager();
                if (relations[i].Category == SocialRelationOwner.EnumCategory.Matrimony)
                {
                    VillagerGroups.GetAffectedVillagers(ref villagersToRefresh, otherVillager, null);
                }
                // The other villager's side is removed first, then this villager's side.
                otherVillager.SocialRelations.RemoveRelation(villager, false);
                RemoveRelation(otherVillager, false);
            }
            if (villagersToRefresh != null && villagersToRefresh.Count > 0)
            {
                VillagerGroups.OnFamiliesSituationChanged?.Invoke(villagersToRefresh);
            }
        }
        public bool HasARelationWith(Villager otherVillager)
        {
            return GetRelationWith(otherVillager) != null;
        }
        /// <summary>
        /// Compares the category directly, so the default None only matches relations whose
        /// category is None. This differs from GetRelationWith, where None acts as a wildcard.
        /// </summary>
        public bool HasRelationOfCategory(SocialRelationOwner.EnumCategory category = SocialRelationOwner.EnumCategory.None)
        {
            for (var i = 0; i < relations.Count; i++)
            {
                if (relations[i].Category == category)
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Returns the first relation with otherVillager whose category matches; None accepts any
        /// category.
        /// </summary>
        public Relation GetRelationWith(Villager otherVillager, SocialRelationOwner.EnumCategory category = SocialRelationOwner.EnumCategory.None)
        {
            for (var i = 0; i < relations.Count; i++)
            {
                if (relations[i].GetOtherVillager() == otherVillager)
                {
                    if (relations[i].Category == category || category == SocialRelationOwner.EnumCategory.None)
                    {
                        return relations[i];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Maps couple affection to a matrimony level: the first MatrimonyThreshold entry at or
        /// above the affection gives level index+1. Example: thresholds 0.3, 0.6 and 1.0 with
        /// affection 0.5 give index 1, so level 2. If the affection is above every threshold,
        /// nothing changes.
        /// </summary>
        public void RefreshMatrimonialRelation()
        {
            if (villager?.Family?.MarriedCouple.Partner == null)
            {
                return;
            }

            for (int i = 0; i < TPSingleton<TownManager>.Instance.SocialRelationOwner.MatrimonyThreshold.Count; i++)
            {
                if (villager.Family.MarriedCouple.CoupleAffection.GetAffection() <= TPSingleton<TownManager>.Instance.SocialRelationOwner.MatrimonyThreshold[i])
                {
                    if (villager.Family.MarriedCouple.Owner.SocialRelations.GetRelationWith(villager.Family.MarriedCouple.Partner).Level != i + 1)
                    {
                        // Both sides are updated only when the owner's level differs. The owner's
                        // side skips the journal and the partner's side may log it, so the pair
                        // gets at most one entry.
                        villager.Family.MarriedCouple.Owner.SocialRelations.SetLevelRelation(villager.Family.MarriedCouple.Partner, i + 1, false);
                        villager.Family.MarriedCouple.Partner.SocialRelations.SetLevelRelation(villager.Family.MarriedCouple.Owner, i + 1);
                    }
                    return;
                }
            }
        }

        #endregion

        #region private methods

        private void AddCoupleAffectionAction()
        {
            villager.Family.MarriedCouple.CoupleAffection.OnAffectionChanged += RefreshMatrimonialRelation;
        }
        private void RemoveCoupleAffectionAction()
        {
            villager.Family.MarriedCouple.CoupleAffection.OnAffectionChanged -= RefreshMatrimonialRelation;
        }
        #endregion

        #region ISerializable

        /// <summary>
        /// Serializes one entry per relation in list order, and stores the owner's id through
        /// GetVillager.
        /// </summary>
        public ISerializedData Serialize()
        {
            Relation.RelationSerialized[] tempArray = new Relation.RelationSerialized[relations.Count];

            for (int i = 0; i < relations.Count; i++)
            {
                tempArray[i] = relations[i].Serialize() as Relation.RelationSerialized;
            }


            return new SocialRelationsSerialized()
            {
                VillagerId = GetVillager().Identity.Id,
                Relations = tempArray
            };
        }

        /// <summary>
        /// Replaces the whole list. Handlers are not saved, so the affection hook is added again
        /// for each matrimony relation. The villager reference is left unset until GetVillager
        /// resolves it from the id.
        /// </summary>
        public void Deserialize(ISerializedData serializedData)
        {
            SocialRelationsSerialized data = serializedData as SocialRelationsSerialized;
            relations = new List<Relation>();
            for (int i = 0; i < data.Relations.Length; i++)
            {
                relations.Add(new Relation());
                relations[relations.Count - 1].Deserialize(data.Relations[i]);
                if (relations[relations.Count - 1].Category == SocialRelationOwner.EnumCategory.Matrimony)
                {
                    AddCoupleAffectionAction();
                }
            }
            villagerId = data.VillagerId;
        }
        #endregion

    }
}
