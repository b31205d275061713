/*
 * Records a villager's family links: two parents, whether it was adopted, and its children, and
 * answers kinship questions built on them. Parent checks compare references, and most queries
 * count parents as known only when both ParentOwner and ParentPartner are set. Several methods
 * reach the other villager's Relative through its Legacy, so queries chain across villagers, and
 * HasInLineage recurses down through children. Save data holds ids only; Deserialize resolves them
 * against the town's villager history, so every referenced villager has to be in that history when
 * loading.
 */
using System.Collections.Generic;
using UnityEngine;
using Framework.Save;
using TPLib;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Trait;
using Kingdom.Run.Building.Mentoring;
namespace Kingdom.Run.Villager.Legacy
{
    public class Relative : ISerializable
    {
        public List<Villager> Children { get; private set; } = new List<Villager>();
        public Dictionary<string, int> TraitsGenes { get; set; } = new Dictionary<string, int>();
        /// <summary>
        /// Static, so a single table is shared by every Relative.
        /// </summary>
        public static Dictionary<string, Kingdom.Run.Villager.Trait.Trait> GeneticTraits { get; set; } = new();

        public Relative(Legacy legacy, Villager parentOwner, Villager parentPartner, bool hasBeenAdopted)
        {
            Legacy = legacy;
            ParentOwner = parentOwner;
            ParentPartner = parentPartner;
            HasBeenAdopted = hasBeenAdopted;
        }

        public Villager ParentPartner { get; private set; }
        public bool HasBeenAdopted { get; private set; }
        public Legacy Legacy
        {
            get;
            private set;
        }
        public Villager ParentOwner { get; private set; }

        /// <summary>
        /// A villager with just one known parent counts as unknown here, so sibling and
        /// shared-parent checks return false for it.
        /// </summary>
        public bool ParentsKnown => ParentPartner != null && ParentOwner != null;

        /// <summary>
        /// Returns the one parent both villagers share when their parent pairs differ; for example,
        /// if the other villager's parents are ParentPartner and someone else, ParentPartner is
        /// returned, while full siblings (both checks fail) and unrelated villagers get null.
        /// </summary>
        public Villager GetSharedParent(Villager otherVillager)
        {
            if (Legacy.Self == otherVillager || !ParentsKnown || !otherVillager.Legacy.Relative.ParentsKnown)
            {
                return null;
            }

            if (otherVillager.Legacy.Relative.IsChild(ParentPartner) && !otherVillager.Legacy.Relative.IsChild(ParentOwner))
            {
                return ParentPartner;
            }
            else if (otherVillager.Legacy.Relative.IsChild(ParentOwner) && !otherVillager.Legacy.Relative.IsChild(ParentPartner))
            {
                return ParentOwner;
            }
            return null;
        }

        public bool IsChild(Villager potentialParent)
        {
            if (potentialParent == null || !ParentsKnown)
            {
                return false;
            }
            return ParentOwner == potentialParent || ParentPartner == potentialParent;
        }

        /// <summary>
        /// Parent order does not matter: (a, b) and (b, a) both match.
        /// </summary>
        public bool IsChild(Villager villager, Villager otherVillager)
        {
            if (villager == null || otherVillager == null || !ParentsKnown)
            {
                return false;
            }

            return ParentOwner == villager && ParentPartner == otherVillager || ParentOwner == otherVillager && ParentPartner == villager;
        }

        /// <summary>
        /// Full siblings only: the other villager must have exactly this villager's two parents, in
        /// either order, and the villager itself never counts.
        /// </summary>
        public bool IsSibling(Villager potentialSibling)
        {
            if (Legacy.Self == potentialSibling || !ParentsKnown || !potentialSibling.Legacy.Relative.ParentsKnown)
            {
                return false;
            }

            return potentialSibling.Legacy.Relative.IsChild(ParentOwner, ParentPartner);
        }

        /// <summary>
        /// Check if the given villager is in our lineage.
        /// -1 mean infinite, 0 mean current children, 1 mean children and children of the children, etc
        /// </summary>
        public bool HasInLineage(Villager otherVillager, int lineageDepth = -1)
        {
            // Trace: depth 1 becomes 0 and is passed to each child, whose call checks only its own
            // children, so grandchildren are the deepest reached; -1 is never changed, so
            // recursion goes all the way down.
            bool inLineage = true;
            if (lineageDepth > 0)
            {
                lineageDepth--;
            }
            else if (lineageDepth == 0)
            {
                inLineage = false;
            }

            if (Legacy.Self == otherVillager)
            {
                return false;
            }
            // Each direct child is compared before its own subtree is searched.
            for (int i = 0; i < Children.Count; i++)
            {
                if (Children[i] == otherVillager)
                {
                    return true;
                }

                if (inLineage) // avoid calling children of children
                {
                    if (Children[i].Legacy.Relative.HasInLineage(otherVillager, lineageDepth))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <returns>Return true if both parents have an aspirational work</returns>
        public bool CheckIfParentsHaveAspirationalWorks()
        {
            // A missing parent is skipped, so one known parent with such work is enough; the
            // result is false when no parent is known or a known parent has none.
            if (ParentOwner == null && ParentPartner == null)
            {
                return false;
            }

            if (ParentOwner != null && !ParentOwner.HasAnAspirationalWork())
            {
                return false;
            }

            if (ParentPartner != null && !ParentPartner.HasAnAspirationalWork())
            {
                return false;
            }

            return true;
        }

        public bool CheckIfOneParentHaveTrait(Trait.Trait trait)
        {
            if (ParentOwner != null && ParentOwner.TraitsOwner.HasTrait(trait.Id))
            {
                return true;
            }

            if (ParentPartner != null && ParentPartner.TraitsOwner.HasTrait(trait.Id))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// We always assume the prefabs with the good skill scriptible objects are present in villagers parents.
        /// </summary>
        /// <returns>Return true if one parent works in a building related to a skill that the villager would be able to improve.</returns>
        public bool CheckIfParentsWorksRelatedToTrait(Trait.Trait trait)
        {
            if (trait == null)
            {
                return false;
            }

            if (trait.RefTraitEffects == null || trait.RefTraitEffects.Length == 0)
            {
                return false;
            }

            // Only the first effect is read; the trait counts only if that effect is a
            // MentoringAffectSkillLearningEffect with a skill list.
            if (trait.RefTraitEffects[0] is not Trait.TraitEffect.MentoringAffectSkillLearningEffect mentoringAffectSkillLearning || mentoringAffectSkillLearning.Skills == null)
            {
                return false;
            }

            // For each skill, a parent matches when it has an aspirational work and the primary
            // skill of its current building, or of its last building before exile when it has no
            // slot, has the same id.
            for (int i = 0; i < mentoringAffectSkillLearning.Skills.Length; i++)
            {
                if (ParentOwner != null && ParentOwner.HasAnAspirationalWork())
                {
                    if (ParentOwner.BuildingSlot != null)
                    {
                        if (mentoringAffectSkillLearning.Skills[i].Id == ParentOwner.BuildingSlot.Building.BuildingProfile.BuildingPrimarySkill.Id)
                        {
                            return true;
                        }
                    }
                    else if (ParentOwner.IsExiled && ParentOwner.LastWorkBeforeExile != null && mentoringAffectSkillLearning.Skills[i].Id == ParentOwner.LastWorkBeforeExile.Building.BuildingProfile.BuildingPrimarySkill.Id)
                    {
                        return true;
                    }
                }

                if (ParentPartner != null && ParentPartner.HasAnAspirationalWork())
                {
                    if (ParentPartner.BuildingSlot != null)
                    {
                        if (mentoringAffectSkillLearning.Skills[i].Id == ParentPartner.BuildingSlot.Building.BuildingProfile.BuildingPrimarySkill.Id)
                        {
                            return true;
                        }
                    }
                    else if (ParentPartner.IsExiled && ParentPartner.LastWorkBeforeExile != null && mentoringAffectSkillLearning.Skills[i].Id == ParentPartner.LastWorkBeforeExile.Building.BuildingProfile.BuildingPrimarySkill.Id)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// If count mentor is setup, also count the mentor also.
        /// </summary>
        public int CountParentWithTrait(Trait.Trait trait, TraitsOwner traitsOwner, bool countMentor = false)
        {
            // Result is 0 to 3: one for each parent with the trait, plus one for the mentor when
            // countMentor is set and traitsOwner's villager sits in a StudentSlot whose linked
            // mentor slot holds a villager with the trait.
            int count = 0;

            if (ParentOwner != null && ParentOwner.TraitsOwner.HasTrait(trait.Id))
            {
                count++;
            }

            if (ParentPartner != null && ParentPartner.TraitsOwner.HasTrait(trait.Id))
            {
                count++;
            }

            if (countMentor && traitsOwner.Villager.BuildingSlot != null)
            {
                if (traitsOwner.Villager.BuildingSlot is StudentSlot studentSlot && studentSlot.LinkedMentorSlot.Villager != null)
                {
                    if (studentSlot.LinkedMentorSlot.Villager.TraitsOwner.HasTrait(trait.Id))
                    {
                        count++;
                    }
                }
            }

            return count;
        }

        #region Save

        public void Deserialize(ISerializedData serializedData)
        {
            var genetic = serializedData as GeneticSerialized;

            // Each id is resolved by matching Villager.Id in the town's villager history.
            for (int i = 0; i < genetic.ChildsId.Length; i++)
            {
                Children.Add(TPSingleton<TownManager>.Instance.VillagerOwner.VillagersHistory.Find((Villager villager) =>
                {
                    return villager.Id == genetic.ChildsId[i];
                }));
            }

            // Mother maps back to ParentOwner and Father to ParentPartner, mirroring Serialize; a
            // null id gives a null parent.
            ParentOwner = genetic.MotherId != null ? TPSingleton<TownManager>.Instance.VillagerOwner.VillagersHistory.Find((Villager villager) =>
            {
                return villager.Id == genetic.MotherId;
            }) : null;
            ParentPartner = genetic.FatherId != null ? TPSingleton<TownManager>.Instance.VillagerOwner.VillagersHistory.Find((Villager villager) =>
            {
                return villager.Id == genetic.FatherId;
            }) : null;
            HasBeenAdopted = genetic.HasBeenAdopted;
        }

        /// <summary>
        /// Children and parents are written as ids, and an absent parent is stored as a null id.
        /// </summary>
        public ISerializedData Serialize()
        {
            var childrenId = new string[Children.Count];

            for (int i = 0; i < Children.Count; i++)
            {
                childrenId[i] = Children[i].Id;
            }

            return new GeneticSerialized()
            {
                ChildsId = childrenId,
                FatherId = ParentPartner != null ? ParentPartner.Id : null,
                HasBeenAdopted = HasBeenAdopted,
                MotherId = ParentOwner != null ? ParentOwner.Id : null,
            };
        }

        public class GeneticSerialized : ISerializedData
        {
            public string[] ChildsId { get; set; }
            public string FatherId { get; set; }
            public bool HasBeenAdopted { get; set; }
            public string MotherId { get; set; }
        }
        #endregion
    }
}
