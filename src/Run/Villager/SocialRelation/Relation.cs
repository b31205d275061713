/*
 * Stores one directed social link from a villager to another: a category, a level capped by a
 * per-category maximum, and the relation trait that level grants. Villager references are looked
 * up lazily from saved identity ids, so a relation loaded by Deserialize finds its villagers only
 * on first use. Level changes go through RemoveTrait then AddTrait, which keeps the trait on the
 * owning villager in step with category and level. The static OnARelationChanged event is raised
 * after a trait is added and on Desinit, so listeners can refresh both villagers.
 */
using System;
using System.Linq;
using Framework.Save;
using Kingdom.Run.Villager.Trait;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Villager.SocialRelation
{
    public class Relation : ISerializable
    {
        public SocialRelationOwner.EnumCategory Category
        {
            get
            {
                return this.category;
            }
        }

        public int Level
        {
            get
            {
                return this.level;
            }
        }

        /// <summary>
        /// Set from SocialRelationOwner for the category in both Init and Deserialize. Grow stops
        /// at this value, while SetLevel does not compare against it.
        /// </summary>
        public int LevelMax
        {
            get;
            protected set;
        }

        public string TraitId
        {
            get
            {
                // Built by joining the current level's template trait id with the two villagers'
                // Id values. RemoveTrait builds its key from the stored identity ids in villagerId
                // and otherVillagerId instead.
                return GetCurrentTrait().Id + GetVillager().Id + GetOtherVillager().Id;
            }
        }

        /// <summary>
        /// Starts with an empty handler so the event is not null before anyone subscribes. Because
        /// it is static, one subscription hears changes from every relation.
        /// </summary>
        public static event Action<Villager, Villager> OnARelationChanged = delegate(Villager villager, Villager otherVillager)
          {
          };

        public void Desinit()
        {
            OnARelationChanged?.Invoke(villager, otherVillager);
        }

        /// <summary>
        /// Caches both villagers and their identity ids, reads the category's maximum level, and
        /// then grants the trait for the given level right away.
        /// </summary>
        public void Init(Villager villager, Villager otherVillager, SocialRelationOwner.EnumCategory category, int level, bool logInJournal)
        {
            this.villager = villager;
            this.otherVillager = otherVillager;
            this.villagerId = villager.Identity.Id;
            this.otherVillagerId = otherVillager.Identity.Id;
            this.category = category;
            this.level = level;
            this.LevelMax = TPSingleton<global::Kingdom.Run.Town.TownManager>.Instance.SocialRelationOwner.GetMaxLevelForCategory(this.category);

            this.AddTrait();
        }

        /// <summary>
        /// Returns the cached villager, or searches the living villagers for one whose identity id
        /// equals villagerId. A failed search leaves the field null, so the next call searches
        /// again.
        /// </summary>
        public Villager GetVillager()
        {
            if (villager != null)
            {
                return villager;
            }

            this.villager = TPSingleton<global::Kingdom.Run.Town.TownManager>.Instance.VillagerOwner.LivingVillagers.Find(villager => villager.Identity.Id == villagerId);
            return this.villager;
        }

        /// <summary>
        /// Uses the same lazy lookup as GetVillager, keyed on otherVillagerId.
        /// </summary>
        public Villager GetOtherVillager()
        {
            if (otherVillager != null)
            {
                return otherVillager;
            }
            otherVillager = TPSingleton<global::Kingdom.Run.Town.TownManager>.Instance.VillagerOwner.LivingVillagers.Find(villager => villager.Identity.Id == otherVillagerId);
            return otherVillager;
        }

        /// <summary>
        /// The ids, category and level are what gets saved; the villager fields below are only
        /// runtime caches rebuilt from these ids.
        /// </summary>
        [SerializeField]
        private string villagerId;

        [SerializeField]
        private string otherVillagerId;

        [SerializeField]
        private SocialRelationOwner.EnumCategory category;

        /// <summary>
        /// Defaults to 1, the lowest level at which AddTrait is reached through Decrease or
        /// SetLevel.
        /// </summary>
        [SerializeField]
        private int level = 1;

        private Villager villager;

        private Villager otherVillager;

        /// <summary>
        /// Holds either the instance created by AddTrait or the template read by RemoveTrait,
        /// whichever ran last.
        /// </summary>
        private RelationTrait tempTrait;

        /// <summary>
        /// Once level reaches LevelMax, returns DontDisplayInJournal and changes nothing; otherwise
        /// swaps the old level's trait for the next one. Example: with LevelMax 3, level 2 becomes
        /// 3 and the call returns DisplayInJournal; a further call leaves it at 3.
        /// </summary>
        public Relation.EnumResult Grow()
        {
            if (this.level >= this.LevelMax)
            {
                return Relation.EnumResult.DontDisplayInJournal;
            }
            RemoveTrait();
            level++;
            this.AddTrait();
            return Relation.EnumResult.DisplayInJournal;
        }

        /// <summary>
        /// Level 0 is the floor. The old trait is removed before the decrement because RemoveTrait
        /// looks it up by the current level. Going from 1 to 0 leaves the villager with no trait
        /// and returns DontDisplayInJournal; going from 2 to 1 adds the level-1 trait and returns
        /// DisplayInJournal.
        /// </summary>
        public Relation.EnumResult Decrease()
        {
            if (this.level <= 0)
            {
                return Relation.EnumResult.DontDisplayInJournal;
            }

            RemoveTrait();
            this.level--;

            if (this.level > 0)
            {
                this.AddTrait();
                return Relation.EnumResult.DisplayInJournal;
            }
            return Relation.EnumResult.DontDisplayInJournal;
        }

        /// <summary>
        /// Stores the value as given. A level of zero or below ends with no trait attached and
        /// returns DontDisplayInJournal.
        /// </summary>
        public Relation.EnumResult SetLevel(int level)
        {
            RemoveTrait();

            this.level = level;

            if (this.level > 0)
            {
                this.AddTrait();
                return Relation.EnumResult.DisplayInJournal;
            }
            return Relation.EnumResult.DontDisplayInJournal;
        }

        /// <summary>
        /// Removing first takes off the trait for this category and level before a fresh copy is
        /// attached. The copy is a new RelationTrait filled from the category and level template
        /// and given the two identity ids, so each relation holds its own instance rather than the
        /// template asset.
        /// </summary>
        public void AddTrait()
        {
            RemoveTrait();

            tempTrait = ScriptableObject.CreateInstance<RelationTrait>();
            tempTrait.Copy(TPSingleton<global::Kingdom.Run.Town.TownManager>.Instance.SocialRelationOwner.GetRelationTraitForCategory(category, level));
            tempTrait.Init(villagerId, otherVillagerId);
            GetVillager().TraitsOwner.AddTraits(new Trait.Trait[] { tempTrait }, false, false, false, TPSingleton<global::Kingdom.Run.Town.TownManager>.Instance.SocialRelationOwner.DisplayAddRemoveTraitInJournal);

            OnARelationChanged?.Invoke(villager, otherVillager);
        }

        public void RemoveTrait()
        {
            // A relation with category None never looks up a trait template.
            if (category == SocialRelationOwner.EnumCategory.None)
            {
                return;
            }

            // Mathf.Max keeps the lookup at level 1 or above, so at level 0 it still uses the
            // level-1 template and its id.
            tempTrait = TPSingleton<global::Kingdom.Run.Town.TownManager>.Instance.SocialRelationOwner.GetRelationTraitForCategory(category, Mathf.Max(level, 1));

            // The key is the template id followed by the two identity ids. RemoveTrait is only
            // called when HasTrait finds that key.
            if (GetVillager().TraitsOwner.HasTrait(tempTrait.Id + villagerId + otherVillagerId))
            {
                GetVillager().TraitsOwner.RemoveTrait(tempTrait.Id + villagerId + otherVillagerId, TPSingleton<global::Kingdom.Run.Town.TownManager>.Instance.SocialRelationOwner.DisplayAddRemoveTraitInJournal);
            }
        }

        /// <summary>
        /// Looks up the template for the exact current level, without the minimum of 1 that
        /// RemoveTrait applies.
        /// </summary>
        public Trait.Trait GetCurrentTrait()
        {
            return TPSingleton<global::Kingdom.Run.Town.TownManager>.Instance.SocialRelationOwner.GetRelationTraitForCategory(category, level);
        }

        /// <summary>
        /// Only ids, category and level are written; villager references are rebuilt lazily after
        /// load.
        /// </summary>
        public ISerializedData Serialize()
        {
            return new RelationSerialized()
            {
                VillagerId = this.villagerId,
                OtherVillagerId = this.otherVillagerId,
                Category = this.category,
                Level = this.level,
            };
        }

        /// <summary>
        /// Restores the fields and recomputes LevelMax, but does not resolve the villagers or call
        /// AddTrait.
        /// </summary>
        public void Deserialize(ISerializedData serializedData)
        {
            RelationSerialized relationSerialized = serializedData as RelationSerialized;
            this.villagerId = relationSerialized.VillagerId;
            this.otherVillagerId = relationSerialized.OtherVillagerId;
            this.category = relationSerialized.Category;
            this.level = relationSerialized.Level;
            this.LevelMax = TPSingleton<global::Kingdom.Run.Town.TownManager>.Instance.SocialRelationOwner.GetMaxLevelForCategory(this.category);
        }

        /// <summary>
        /// Tells the caller whether the change should be written to the journal.
        /// </summary>
        public enum EnumResult
        {
            DisplayInJournal,
            DontDisplayInJournal
        }

        public class RelationSerialized : ISerializedData
        {
            public string VillagerId { get; set; }
            public string OtherVillagerId { get; set; }
            public SocialRelationOwner.EnumCategory Category { get; set; }
            public int Level { get; set; }
        }
    }
}
