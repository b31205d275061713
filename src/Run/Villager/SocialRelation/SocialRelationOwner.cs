/*
 * Holds the tuning for villager social relations and runs the periodic encounters that create or
 * change them. It is a ScriptableObject asset (CreateAssetMenu) and a saveable owner. Init
 * registers it as the static instance and subscribes OnDayChanged to the day clock. Each day
 * advances dayCount, and once the count reaches the interval read from the encounter frequency
 * table, LaunchEncounter picks a villager pair and hands off to a result path chosen by
 * mustHaveARelation. The weighted GetResult overloads, the category lookups and the journal event
 * raisers serve that flow, and dev console commands drive the same relation calls by villager id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Kingdom.Application.Generic;
using Kingdom.Run.Building;
using Kingdom.Run.Timing;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.FilterBar.VillagerGroups;
using Kingdom.Run.Villager.Identity;
using Kingdom.Run.Villager.Trait;
using Sirenix.Serialization;
using TPLib.Debugging.Console;
using TPLib;
using TPLib.Debugging;
using UnityEngine;
using UnityEngine.Serialization;
using StringToVillagerIdConverter =
	Kingdom.Run.Villager.Identity.Identity.StringToVillagerIdConverter;

namespace Kingdom.Run.Villager.SocialRelation
{
	[CreateAssetMenu(fileName = "SocialRelationOwner 01", menuName = "Kingdom/SocialRelation/New SocialRelationOwner")]
	public class SocialRelationOwner : Framework.Owner, Framework.Save.ISerializable
	{
		/// <summary>
		/// Every static event starts with an empty handler, so invoking it with no subscribers does
		/// not throw a NullReferenceException.
		/// </summary>
		public static event Action<Kingdom.Run.Villager.Villager, Kingdom.Run.Villager.Villager, Kingdom.Run.Villager.Trait.Trait> OnRelationAdded = (a, b, e) => { };

		/// <summary>
		/// These are the building variants of the added and removed events. They carry the building
		/// alongside the pair and the trait.
		/// </summary>
		public static event Action<Kingdom.Run.Villager.Villager, Kingdom.Run.Villager.Villager, Kingdom.Run.Villager.Trait.Trait, Kingdom.Run.Building.Building> OnRelationAddedFromBuilding = (a, b, e, g) => { };
		public static event Action<Kingdom.Run.Villager.Villager, Kingdom.Run.Villager.Villager, Kingdom.Run.Villager.Trait.Trait, Kingdom.Run.Building.Building> OnRelationRemovedFromBuilding = (a, b, e, g) => { };

		public static event Action<Kingdom.Run.Villager.Villager, Kingdom.Run.Villager.Villager, Kingdom.Run.Villager.Trait.Trait> OnRelationRemoved = (a, b, e) => { };
		public static event Action<Kingdom.Run.Villager.Villager, Kingdom.Run.Villager.Villager, Kingdom.Run.Villager.Trait.Trait> OnRelationTraitAdded = (a, b, e) => { };

		/// <summary>
		/// Only the day counter is saved. The tuning comes from the asset, and the encounter pair
		/// lives only during one encounter.
		/// </summary>
		public class SocialRelationOwnerSerialized : Framework.Save.ISerializedData
		{
		    public int DayCount { get; set; }
		}

		/// <summary>
		/// Categories are matched against socialRelationCategory entries by the lookup methods
		/// below. None is the value passed to GetRelationWith when any relation between two
		/// villagers is wanted.
		/// </summary>
		public enum EnumCategory
		{
			None,
			Matrimony,
			Adultery,
			Friendship,
			Enmity,
			Mentorship,
			Exploitation,
			Romance,
			Lust
		}

		/// <summary>
		/// These are the outcomes of the weighted decision nodes. The chance-based GetResult
		/// returns TypeNeighboursFamily when no entry is picked.
		/// </summary>
		public enum EnumNodeType
		{
			TypeNeighboursFamily,
			TypeCoworkers,
			TypeOthers,
			KeepHaveRelation,
			KeepNoRelation,
			AddTempTrait,
			GrowRelation,
			AddTempTraitPositive,
			AddTempTraitNegative,
			GrowRelationPositive,
			GrowRelationNegative,
			NewRelationPositive,
			NewRelationNegative,
			NewPositiveRelationTowardFriendship,
			NewPositiveRelationTowardRomance,
			NewPositiveRelationTowardLust
		}

        /// <summary>
        /// This is the minimum number of living villagers for a scheduled encounter. OnDayChanged
        /// reads it through TownManager.Instance.SocialRelationOwner rather than through this
        /// object.
        /// </summary>
        [SerializeField] private int encounterNeededVillagerCount = 5;
        public int EncounterNeededVillagerCount => encounterNeededVillagerCount;

		/// <summary>
		/// Init sets this field, so the most recently initialized owner wins.
		/// </summary>
		private static SocialRelationOwner instance;
		public static SocialRelationOwner Instance => instance;

		/// <summary>
		/// This is the pair of the encounter in progress. LaunchEncounter clears it, and
		/// SetVillagerInfo fills it. GetWeightedResult reads these fields, not parameters.
		/// </summary>
		[SerializeField, HideInInspector]
		private Kingdom.Run.Villager.Villager villagerA;
		public Kingdom.Run.Villager.Villager VillagerA => villagerA;

		[SerializeField, HideInInspector]
		private Kingdom.Run.Villager.Villager villagerB;
		public Kingdom.Run.Villager.Villager VillagerB => villagerB;

		/// <summary>
		/// SetVillagerInfo sets this flag, and LaunchEncounter uses it to choose between the
		/// relation and no-relation result paths.
		/// </summary>
		[SerializeField, HideInInspector]
		private bool mustHaveARelation;
		public bool MustHaveARelation => mustHaveARelation;

        /// <summary>
        /// This is the number of steps GetEncounterFrequencies spreads between the minimum and
        /// maximum villager counts.
        /// </summary>
        [SerializeField] private int encounterFrequencyCount = 20;
        public int EncounterFrequencyCount => encounterFrequencyCount;

        /// <summary>
        /// MinVillager and MaxVillager bound the villager counts of the generated frequency table.
        /// </summary>
        [SerializeField] private int minVillager = 5;
        public int MinVillager => minVillager;

        [SerializeField] private int maxVillager = 50;
        public int MaxVillager => maxVillager;

        /// <summary>
        /// MinFrequency is the encounter interval in days at the largest town, and MaxFrequency is
        /// the interval at the smallest.
        /// </summary>
        [SerializeField] private int minFrequency = 60;
        public int MinFrequency => minFrequency;

        [SerializeField] private int maxFrequency = 210;
        public int MaxFrequency => maxFrequency;

        /// <summary>
        /// Each category entry holds its leveled relation traits, indexed by level minus one, plus
        /// lists of random positive and negative traits.
        /// </summary>
        [SerializeField, FormerlySerializedAs("SocialRelationCategory")] private List<SocialRelationCategory> socialRelationCategory;
		public List<SocialRelationCategory> SocialRelationCategory => socialRelationCategory;

		/// <summary>
		/// The table must be sorted by ascending villager count, because GetEncounterDay takes the
		/// first entry large enough. GetEncounterFrequencies builds it in that order.
		/// </summary>
		[SerializeField, FormerlySerializedAs("EncounterFrequency")] private List<EncounterFrequency> encounterFrequency;
		public List<EncounterFrequency> EncounterFrequency => encounterFrequency;

		/// <summary>
		/// The chance nodes are weighted tables. The chance-based GetResult picks one Result from
		/// them in proportion to PercentageChance.
		/// </summary>
		[SerializeField, FormerlySerializedAs("Node1PartnerType")] private SocialRelationNodeChance[] node1PartnerType;
		public SocialRelationNodeChance[] Node1PartnerType => node1PartnerType;

		[SerializeField, FormerlySerializedAs("Node2RelationExist")] private SocialRelationNodeChance[] node2RelationExist;
		public SocialRelationNodeChance[] Node2RelationExist => node2RelationExist;

		[SerializeField, FormerlySerializedAs("Node3AddTempTraitOrGrowRelation")] private SocialRelationNodeChance[] node3AddTempTraitOrGrowRelation;
		public SocialRelationNodeChance[] Node3AddTempTraitOrGrowRelation => node3AddTempTraitOrGrowRelation;

		[SerializeField, FormerlySerializedAs("Node4AddTempTraitType")] private SocialRelationNodeChance[] node4AddTempTraitType;
		public SocialRelationNodeChance[] Node4AddTempTraitType => node4AddTempTraitType;

		/// <summary>
		/// The affinity nodes are read as two-entry arrays. Entry 0 holds the threshold and the
		/// result for high affinity, and entry 1 holds the fallback.
		/// </summary>
		[SerializeField, FormerlySerializedAs("Node5GrowRelationType")] private SocialRelationNodeAffinity[] node5GrowRelationType;
		public SocialRelationNodeAffinity[] Node5GrowRelationType => node5GrowRelationType;

		[SerializeField, FormerlySerializedAs("Node6NewRelationType")] private SocialRelationNodeAffinity[] node6NewRelationType;
		public SocialRelationNodeAffinity[] Node6NewRelationType => node6NewRelationType;

		[SerializeField, FormerlySerializedAs("Node7NewPositiveRelationType")] private SocialRelationNodeChance[] node7NewPositiveRelationType;
		public SocialRelationNodeChance[] Node7NewPositiveRelationType => node7NewPositiveRelationType;

		/// <summary>
		/// Level n reads index n - 1 through GetAffectionFromMatrimonyLevel.
		/// </summary>
		[Header("Affection must be inferior or equal"), SerializeField, FormerlySerializedAs("MatrimonyThreshold")] private List<float> matrimonyThreshold;
        public List<float> MatrimonyThreshold => matrimonyThreshold;

        [SerializeField] private bool displayAddRemoveTraitInJournal;
        public bool DisplayAddRemoveTraitInJournal => displayAddRemoveTraitInJournal;

        [SerializeField] private bool displayRelationTraitInCharacterSheet;
        public bool DisplayRelationTraitInCharacterSheet => displayRelationTraitInCharacterSheet;

        [SerializeField] private RelationSlot relationSlot;
		public RelationSlot RelationSlot => relationSlot;

		/// <summary>
		/// This counts the days since the last encounter check fired. It is the only value saved.
		/// </summary>
		private int dayCount;
		/// <summary>
		/// These scratch values are for the weighted roll in GetResult. They are shared instance
		/// state that each call overwrites.
		/// </summary>
		private float percentageFloat;
		private float randomFloat;
		private float totalFloat;
		/// <summary>
		/// This is a scratch slot reused by RefreshMentorshipRelation.
		/// </summary>
		private Relation tempRelation;
		/// <summary>
		/// The flag is true only while the result path of LaunchEncounter runs, so code called from
		/// it can tell an encounter is underway.
		/// </summary>
		private bool isLaunchingAnEncounter;
		public bool IsLaunchingAnEncounter => isLaunchingAnEncounter;

		/// <summary>
		/// Lists and arrays are assigned by reference, so the copy shares the same tuning data as
		/// the source. The frequency tuning ints are not copied.
		/// </summary>
		public override void Copy(Framework.Owner ownerToCopy)
		{
			base.Copy(ownerToCopy);

			// The source must be a SocialRelationOwner. Any other owner makes the cast null, and
			// the next line throws. The runtime fields (day counter, encounter pair,
			// mustHaveARelation) are not copied.
			SocialRelationOwner ownerSource = ownerToCopy as SocialRelationOwner;
			encounterNeededVillagerCount = ownerSource.encounterNeededVillagerCount;
			socialRelationCategory = ownerSource.socialRelationCategory;
			encounterFrequency = ownerSource.encounterFrequency;
			node1PartnerType = ownerSource.node1PartnerType;
			node2RelationExist = ownerSource.node2RelationExist;
			node3AddTempTraitOrGrowRelation = ownerSource.node3AddTempTraitOrGrowRelation;
			node4AddTempTraitType = ownerSource.node4AddTempTraitType;
			node5GrowRelationType = ownerSource.node5GrowRelationType;
			node6NewRelationType = ownerSource.node6NewRelationType;
			node7NewPositiveRelationType = ownerSource.node7NewPositiveRelationType;
			matrimonyThreshold = ownerSource.matrimonyThreshold;
			displayAddRemoveTraitInJournal = ownerSource.displayAddRemoveTraitInJournal;
			displayRelationTraitInCharacterSheet = ownerSource.displayRelationTraitInCharacterSheet;
			relationSlot = ownerSource.relationSlot;
		}

		/// <summary>
		/// The day handler stays subscribed until CheckOnRestart runs. Calling Init twice without a
		/// restart subscribes it twice, and then each day advances dayCount by two.
		/// </summary>
		public void Init(SocialRelationOwnerSerialized serializedData = null)
		{
			base.Init(serializedData);

            instance = this;

            TimeManager.Instance.OnDayChanged += OnDayChanged;
            SceneLoader.Instance.OnRestart += CheckOnRestart;
        }

        /// <summary>
        /// On a scene restart this detaches both handlers, including itself. That keeps this owner
        /// from reacting to days in the next run.
        /// </summary>
        private void CheckOnRestart()
        {
            TimeManager.Instance.OnDayChanged -= OnDayChanged;
            SceneLoader.Instance.OnRestart -= CheckOnRestart;
        }

        /// <summary>
        /// Levels are 1-based. Level 1 reads index 0. Level 0, a negative level, or a level past
        /// the list returns 0.
        /// </summary>
        public float GetAffectionFromMatrimonyLevel(int level)
		{
			int levelId = level - 1;

			if (levelId >= 0 && levelId < matrimonyThreshold.Count)
			{
				return matrimonyThreshold[levelId];
			}

			return 0;
		}

		/// <summary>
		/// With an interval of 60 days, the check fires on the 60th call. The counter resets even
		/// when there are too few villagers, so a skipped encounter waits a full new interval.
		/// </summary>
		public void OnDayChanged()
		{ 
			dayCount++;

			if (dayCount >= GetEncounterDay())
			{
				dayCount = 0;
				
				if (TownManager.Instance.VillagerOwner.LivingVillagers.Count >= TownManager.Instance.SocialRelationOwner.EncounterNeededVillagerCount)
				{
					LaunchEncounter();
				}
			}
		}

		/// <summary>
		/// The forced villagers pass straight to the pair selection. If either slot is still null
		/// afterwards, the method returns without setting the encounter flag or rolling a result.
		/// </summary>
		public void LaunchEncounter(Kingdom.Run.Villager.Villager forcedVillagerA = null, Kingdom.Run.Villager.Villager forcedVillagerB = null)
		{
			villagerA = null;
			villagerB = null;

			SocialRelationGetVillagers.GetVillagers(forcedVillagerA, forcedVillagerB);

			if (villagerA == null || villagerB == null)
			{
				return;
			}

			isLaunchingAnEncounter = true;

			if (MustHaveARelation)
			{
				SocialRelationGetResultRelation.GetResult();
			}
			else
			{
				SocialRelationGetResultNoRelation.GetResult();
			}

			isLaunchingAnEncounter = false;
		}

		/// <summary>
		/// This is a roulette pick. With weights 20, 30 and 50, the total is 100. A roll of 35
		/// passes the cumulative 20 and stops at 50, so the second entry wins. An empty array skips
		/// both loops and returns the fallback. When all weights are zero, the roll is 0 and the
		/// first entry matches at 0 &lt;= 0. The weights use the villagerA and villagerB fields, so
		/// the encounter pair must be set first.
		/// </summary>
		public EnumNodeType GetResult(SocialRelationNodeChance[] socialRelationNodeChance)
		{
			percentageFloat = 0;
			totalFloat = 0;

			for (int i = 0; i < socialRelationNodeChance.Length; i++)
			{
				totalFloat += GetWeightedResult(socialRelationNodeChance[i]);
			}

			randomFloat = UnityEngine.Random.Range(0, totalFloat);

			for (int i = 0; i < socialRelationNodeChance.Length; i++)
			{
				percentageFloat += GetWeightedResult(socialRelationNodeChance[i]);

				if (randomFloat <= percentageFloat)
				{
					return socialRelationNodeChance[i].Result;
				}
			}

			return EnumNodeType.TypeNeighboursFamily;
		}

		/// <summary>
		/// The array needs at least two entries. Affinity at or above entry 0's AffinityNeeded
		/// gives entry 0's result, and anything lower gives entry 1's. This overload uses its
		/// parameters, not the stored pair.
		/// </summary>
		public EnumNodeType GetResult(SocialRelationNodeAffinity[] socialRelationNodeAffinity, Kingdom.Run.Villager.Villager villagerA, Kingdom.Run.Villager.Villager villagerB)
		{
			if (Run.Villager.Affinity.CoupleAffinityCalculation.GetAffinity(villagerA, villagerB, false) >= socialRelationNodeAffinity[0].AffinityNeeded)
			{
				return socialRelationNodeAffinity[0].Result;
			}
			else
			{
				return socialRelationNodeAffinity[1].Result;
			}
		}

		/// <summary>
		/// Only the three "toward" results are scaled. For chance p and bonuses a and b, the weight
		/// is p * (1 + (a - 1) + (b - 1)). For example, p = 10, a = 1.5 and b = 0.8 give 10 + 5 - 2
		/// = 13. The weight is floored at 0, so strong penalties cannot make it negative.
		/// </summary>
		private float GetWeightedResult(SocialRelationNodeChance nodeChance)
		{
			switch (nodeChance.Result)
			{
				case EnumNodeType.NewPositiveRelationTowardFriendship:
					return Mathf.Max(nodeChance.PercentageChance + ((villagerA.PassiveBonus.SocialRelationFriendshipBonus - 1f) * nodeChance.PercentageChance) + ((villagerB.PassiveBonus.SocialRelationFriendshipBonus - 1f) * nodeChance.PercentageChance), 0f);
				case EnumNodeType.NewPositiveRelationTowardRomance:
					return Mathf.Max(nodeChance.PercentageChance + ((villagerA.PassiveBonus.SocialRelationRomanceBonus - 1f) * nodeChance.PercentageChance) + ((villagerB.PassiveBonus.SocialRelationRomanceBonus - 1f) * nodeChance.PercentageChance), 0f);
				case EnumNodeType.NewPositiveRelationTowardLust:
					return Mathf.Max(nodeChance.PercentageChance + ((villagerA.PassiveBonus.SocialRelationLustBonus - 1f) * nodeChance.PercentageChance) + ((villagerB.PassiveBonus.SocialRelationLustBonus - 1f) * nodeChance.PercentageChance), 0f);
				default:
					return nodeChance.PercentageChance;
			} 
		}

        /// <summary>
        /// The first entry with a matching category is used. The level is 1-based. A level out of
        /// range, or a category that is missing, returns null.
        /// </summary>
        public RelationTrait GetRelationTraitForCategory(EnumCategory category, int level)
		{
			for (int i = 0; i < SocialRelationCategory.Count; i++)
			{
				if (SocialRelationCategory[i].Category == category)
				{
					if (level - 1 < 0 || level - 1 >= SocialRelationCategory[i].Trait.Count)
					{
						return null;
					}

					return SocialRelationCategory[i].Trait[level - 1];
				}
			}

			return null;
		}

		/// <summary>
		/// The first matching category is used. An empty positive or negative list gives
		/// Random.Range(0, 0) = 0, and indexing that empty list throws. A category that is missing
		/// returns null.
		/// </summary>
		public Run.Villager.Trait.Trait GetRandomTraitForCategory(EnumCategory category, bool positive)
		{
			for (int i = 0; i < SocialRelationCategory.Count; i++)
			{
				if (SocialRelationCategory[i].Category == category)
				{
					if (positive)
					{
						return SocialRelationCategory[i].RandomPositivetrait[UnityEngine.Random.Range(0, SocialRelationCategory[i].RandomPositivetrait.Count)];
					}
					else
					{
						return SocialRelationCategory[i].RandomNegativetrait[UnityEngine.Random.Range(0, SocialRelationCategory[i].RandomNegativetrait.Count)];
					}
				}
			}

			return null;
		}

		/// <summary>
		/// The highest level equals the number of leveled traits in the category. A category that
		/// is missing gives 0.
		/// </summary>
		public int GetMaxLevelForCategory(EnumCategory category)
		{
			for (int i = 0; i < SocialRelationCategory.Count; i++)
			{
				if (SocialRelationCategory[i].Category == category)
				{
					return SocialRelationCategory[i].Trait.Count;
				}
			}

			return 0;
		}

		/// <summary>
		/// The answer depends only on the runtime type of the trait.
		/// </summary>
		public bool IsARelationTrait(Run.Villager.Trait.Trait trait, Kingdom.Run.Villager.Villager villager)
		{
			return trait is RelationTrait;
		}

		/// <summary>
		/// A level 2 mentorship becomes a level 2 friendship, and a level 2 exploitation becomes a
		/// level 2 enmity. At any other level, either one is removed on both sides. Other
		/// categories, and pairs with no relation, are left unchanged. The A side gets false and
		/// the B side gets true, matching the other paired calls.
		/// </summary>
		public void RefreshMentorshipRelation(Kingdom.Run.Villager.Villager villagerA, Kingdom.Run.Villager.Villager villagerB)
		{
			tempRelation = villagerA.SocialRelations.GetRelationWith(villagerB, EnumCategory.None);

			if (tempRelation == null)
			{
				return;
			}

			switch (tempRelation.Category)
			{
				case EnumCategory.Mentorship:
					if (tempRelation.Level == 2)
					{
						villagerA.SocialRelations.NewRelation(villagerB, EnumCategory.Friendship, false, 2);
						villagerB.SocialRelations.NewRelation(villagerA, EnumCategory.Friendship, true, 2);
					}
					else
					{
						villagerA.SocialRelations.RemoveRelation(villagerB, false);
						villagerB.SocialRelations.RemoveRelation(villagerA, true);
					}
					break;
				case EnumCategory.Exploitation:
					if (tempRelation.Level == 2)
					{
						villagerA.SocialRelations.NewRelation(villagerB, EnumCategory.Enmity, false, 2);
						villagerB.SocialRelations.NewRelation(villagerA, EnumCategory.Enmity, true, 2);
					}
					else
					{
						villagerA.SocialRelations.RemoveRelation(villagerB, false);
						villagerB.SocialRelations.RemoveRelation(villagerA, true);
					}
					break;
			}
		}

		/// <summary>
		/// This is the setter for the encounter pair and the result path read by LaunchEncounter.
		/// </summary>
		public void SetVillagerInfo(Kingdom.Run.Villager.Villager villagerA, Kingdom.Run.Villager.Villager villagerB, bool mustHaveARelation)
		{
			this.villagerA = villagerA;
			this.villagerB = villagerB;
			this.mustHaveARelation = mustHaveARelation;
		}

		/// <summary>
		/// The journal methods only raise the matching static event. Whatever listens to it does
		/// the work.
		/// </summary>
		public void AddRelationToJournal(Kingdom.Run.Villager.Villager villagerA, Kingdom.Run.Villager.Villager villagerB, Run.Villager.Trait.Trait trait)
		{
			OnRelationAdded(villagerA, villagerB, trait);
		}

		public void AddRelationToJournalFromBuilding(Kingdom.Run.Villager.Villager villagerA, Kingdom.Run.Villager.Villager villagerB, Run.Villager.Trait.Trait trait, Run.Building.Building building)
		{
			OnRelationAddedFromBuilding(villagerA, villagerB, trait, building);
		}

		public void RemoveRelationToJournalFromBuilding(Kingdom.Run.Villager.Villager villagerA, Kingdom.Run.Villager.Villager villagerB, Run.Villager.Trait.Trait trait, Run.Building.Building building)
		{
			OnRelationRemovedFromBuilding(villagerA, villagerB, trait, building);
		}

		public void RemoveRelationToJournal(Kingdom.Run.Villager.Villager villagerA, Kingdom.Run.Villager.Villager villagerB, Run.Villager.Trait.Trait trait)
		{
			OnRelationRemoved(villagerA, villagerB, trait);
		}

		public void AddRelationTraitToJournal(Kingdom.Run.Villager.Villager villagerA, Kingdom.Run.Villager.Villager villagerB, Run.Villager.Trait.Trait trait)
		{
			OnRelationTraitAdded(villagerA, villagerB, trait);
		}

		/// <summary>
		/// This replaces the table with EncounterFrequencyCount + 1 entries. With the defaults (5
		/// to 50 villagers, 20 steps, 60 to 210 days), the villager step is 2.25 and the bonus step
		/// is round((1 - 60/210) / 20, 3) = 0.036. Entry 0 is 5 villagers at 210 days. Entry 1 is
		/// 7.25, rounded to 7 villagers, with bonus 0.964, giving ceil(202.44) = 203 days. Entry 19
		/// is 47.75, rounded to 48, giving ceil(0.316 * 210) = 67 days. The last entry is 50
		/// villagers at 60 days.
		/// </summary>
		public void GetEncounterFrequencies()
		{
			encounterFrequency = new List<EncounterFrequency>();

			EncounterFrequency.Add(new EncounterFrequency());

			EncounterFrequency[0].SetVillagerCount(MinVillager);
			EncounterFrequency[0].SetFloatVillagerCount(MinVillager);
			EncounterFrequency[0].SetDayCount(MaxFrequency);

			for (int i = 1; i < EncounterFrequencyCount; i++)
			{
				EncounterFrequency.Add(new EncounterFrequency());

				EncounterFrequency[EncounterFrequency.Count - 1].SetFloatVillagerCount(EncounterFrequency[i - 1].FloatVillagerCount + ((MaxVillager - (float)MinVillager) / EncounterFrequencyCount));
				EncounterFrequency[EncounterFrequency.Count - 1].SetVillagerCount(Mathf.RoundToInt(EncounterFrequency[EncounterFrequency.Count - 1].FloatVillagerCount));
				EncounterFrequency[EncounterFrequency.Count - 1].SetBonus(1f - (float)Math.Round(((1f - (float)MinFrequency / MaxFrequency) / EncounterFrequencyCount), 3) * i);
				// Here EncounterFrequency[i] is the entry just added, because the list count is
				// always i + 1 at this point.
				EncounterFrequency[EncounterFrequency.Count - 1].SetDayCount(Mathf.CeilToInt(EncounterFrequency[i].Bonus * MaxFrequency));
			}

			EncounterFrequency.Add(new EncounterFrequency());

			EncounterFrequency[EncounterFrequency.Count - 1].SetVillagerCount(MaxVillager);
			EncounterFrequency[EncounterFrequency.Count - 1].SetFloatVillagerCount(MaxVillager);
			EncounterFrequency[EncounterFrequency.Count - 1].SetDayCount(MinFrequency);
		}

		/// <summary>
		/// This returns the first entry whose VillagerCount is at least the living count. With the
		/// default table, 12 villagers skip 5, 7 and 10 and match the 12-villager entry, which
		/// waits ceil(0.892 * 210) = 188 days. A larger town than the last entry uses the last
		/// entry. An empty table makes the fallback index -1 and throws.
		/// </summary>
		private int GetEncounterDay()
		{
			for (int i = 0; i < EncounterFrequency.Count; i++)
			{
				if (TownManager.Instance.VillagerOwner.LivingVillagers.Count <= EncounterFrequency[i].VillagerCount)
				{
					return EncounterFrequency[i].DayCount;
				}
			}

			return EncounterFrequency[EncounterFrequency.Count - 1].DayCount;
		}

        /// <summary>
        /// This is a parameterless wrapper that rebuilds the frequency table. It overwrites the
        /// serialized list.
        /// </summary>
        private void NamedButton()
		{
			GetEncounterFrequencies();
		}

		/// <summary>
		/// A forced pair is used only when both ids are given. An id that matches no living
		/// villager makes List.Find return null, which is passed on like an omitted argument.
		/// </summary>
		[DevConsoleCommand("RelationLaunchEncounter", Options = DevConsoleCommandOptions.Optional)]
		public static void DBG_LaunchEncounter([StringConverter(typeof(StringToVillagerIdConverter))] string villagerId = null,
			[StringConverter(typeof(StringToVillagerIdConverter))] string otherVillagerId = null)
		{
			if (villagerId != null && otherVillagerId != null)
			{
				TownManager.Instance.SocialRelationOwner.LaunchEncounter(TownManager.Instance.VillagerOwner.LivingVillagers.Find(villager => villager.Identity.Id == villagerId),
					TownManager.Instance.VillagerOwner.LivingVillagers.Find(villager => villager.Identity.Id == otherVillagerId));
			}
			else
			{
				TownManager.Instance.SocialRelationOwner.LaunchEncounter();
			}
		}

		/// <summary>
		/// The relation is created on both sides, with false for the first villager and true for
		/// the second. An unknown id gives a null villager, and the call on it throws.
		/// </summary>
		[DevConsoleCommand("RelationAddNew", Options = DevConsoleCommandOptions.Optional)]
		public static void DBG_AddRelation([StringConverter(typeof(StringToVillagerIdConverter))] string villagerId,
			[StringConverter(typeof(StringToVillagerIdConverter))] string otherVillagerId, EnumCategory category, int level = 1)
		{
			TownManager.Instance.VillagerOwner.LivingVillagers.Find(villager => villager.Identity.Id == villagerId).
				SocialRelations.NewRelation(TownManager.Instance.VillagerOwner.LivingVillagers.Find(villager => villager.Identity.Id == otherVillagerId),
					category, false, level);
			TownManager.Instance.VillagerOwner.LivingVillagers.Find(villager => villager.Identity.Id == otherVillagerId).
				SocialRelations.NewRelation(TownManager.Instance.VillagerOwner.LivingVillagers.Find(villager => villager.Identity.Id == villagerId),
					category, true, level);
		}

		/// <summary>
		/// This grows the relation on both sides, with false for the first villager and true for
		/// the second.
		/// </summary>
		[DevConsoleCommand("RelationGrow", Options = DevConsoleCommandOptions.Optional)]
		public static void DBG_GrowRelation([StringConverter(typeof(StringToVillagerIdConverter))] string villagerId,
			[StringConverter(typeof(StringToVillagerIdConverter))] string otherVillagerId)
		{
			TownManager.Instance.VillagerOwner.LivingVillagers.Find(villager => villager.Identity.Id == villagerId).
				SocialRelations.GrowRelation(TownManager.Instance.VillagerOwner.LivingVillagers.Find(villager => villager.Identity.Id == otherVillagerId), false);
			TownManager.Instance.VillagerOwner.LivingVillagers.Find(villager => villager.Identity.Id == otherVillagerId).
				SocialRelations.GrowRelation(TownManager.Instance.VillagerOwner.LivingVillagers.Find(villager => villager.Identity.Id == villagerId), true);
		}

		/// <summary>
		/// This lowers the relation on both sides, using the same false and true split as the other
		/// paired calls.
		/// </summary>
		[DevConsoleCommand("RelationReduce", Options = DevConsoleCommandOptions.Optional)]
		public static void DBG_DecreaseRelation([StringConverter(typeof(StringToVillagerIdConverter))] string villagerId,
			[StringConverter(typeof(StringToVillagerIdConverter))] string otherVillagerId)
		{
			TownManager.Instance.VillagerOwner.LivingVillagers.Find(villager => villager.Identity.Id == villagerId).
				SocialRelations.DecreaseRelation(TownManager.Instance.VillagerOwner.LivingVillagers.Find(villager => villager.Identity.Id == otherVillagerId), false);
			TownManager.Instance.VillagerOwner.LivingVillagers.Find(villager => villager.Identity.Id == otherVillagerId).
				SocialRelations.DecreaseRelation(TownManager.Instance.VillagerOwner.LivingVillagers.Find(villager => villager.Identity.Id == villagerId), true);
		}

		/// <summary>
		/// The matrimony check has to read the relation before RemoveRelation runs. The affected
		/// family villagers are gathered first, and OnFamiliesSituationChanged fires only if there
		/// are any.
		/// </summary>
		[DevConsoleCommand("RelationRemove", Options = DevConsoleCommandOptions.Optional)]
		public static void DBG_RemoveRelation([StringConverter(typeof(StringToVillagerIdConverter))] string villagerId,
			[StringConverter(typeof(StringToVillagerIdConverter))] string otherVillagerId)
		{
			Run.Villager.Villager villagerA = TownManager.Instance.VillagerOwner.LivingVillagers.Find(villager => villager.Identity.Id == villagerId);
			Run.Villager.Villager villagerB = TownManager.Instance.VillagerOwner.LivingVillagers.Find(villager => villager.Identity.Id == otherVillagerId);
			Relation relationBetween = villagerA.SocialRelations.GetRelationWith(villagerB, EnumCategory.None);
			List<Run.Villager.Villager> affectedVillagers = null;

			if (relationBetween != null &&
				relationBetween.Category == EnumCategory.Matrimony)
			{
				VillagerGroups.GetAffectedVillagers(ref affectedVillagers, villagerA, villagerB);
			}

			villagerA.SocialRelations.RemoveRelation(villagerB, false);
			villagerB.SocialRelations.RemoveRelation(villagerA, true);

			if (affectedVillagers != null &&
				affectedVillagers.Count > 0)
			{
				VillagerGroups.OnFamiliesSituationChanged?.Invoke(affectedVillagers);
			}
		}

		/// <summary>
		/// The level is forced into 1 to 4, so 7 becomes 4 and 0 becomes 1, before it is applied to
		/// both sides.
		/// </summary>
		[DevConsoleCommand("RelationSetLevel", Options = DevConsoleCommandOptions.Optional)]
		public static void DBG_SetLevelRelation([StringConverter(typeof(StringToVillagerIdConverter))] string villagerId,
			[StringConverter(typeof(StringToVillagerIdConverter))] string otherVillagerId, int level)
		{
			level = Mathf.Clamp(level, 1, 4);
			TownManager.Instance.VillagerOwner.LivingVillagers.Find(villager => villager.Identity.Id == villagerId).
				SocialRelations.SetLevelRelation(TownManager.Instance.VillagerOwner.LivingVillagers.Find(villager => villager.Identity.Id == otherVillagerId), level, false);
			TownManager.Instance.VillagerOwner.LivingVillagers.Find(villager => villager.Identity.Id == otherVillagerId).
				SocialRelations.SetLevelRelation(TownManager.Instance.VillagerOwner.LivingVillagers.Find(villager => villager.Identity.Id == villagerId), level, true);
		}

		/// <summary>
		/// With no id, this lists every relation of every living villager. With an id, it lists
		/// only that villager's relations, and an unknown id prints nothing. A relation whose level
		/// has no trait in its category makes the lookup return null, and reading Id then throws.
		/// </summary>
		[DevConsoleCommand("RelationDisplay", Options = DevConsoleCommandOptions.Optional)]
		public static void DBG_Display([StringConverter(typeof(StringToVillagerIdConverter))] string villagerId = null)
		{
			Relation relation;

			if (villagerId == null)
			{
				for (int i = 0; i < TownManager.Instance.VillagerOwner.LivingVillagers.Count; i++)
				{
					Kingdom.Run.Villager.Villager villager = TownManager.Instance.VillagerOwner.LivingVillagers[i];

					for (int j = 0; j < villager.SocialRelations.Relations.Count; j++)
					{
						relation = villager.SocialRelations.Relations[j];
						DebugManager.Instance.LogDevConsole($"{villager.Identity.Id} {TownManager.Instance.SocialRelationOwner.GetRelationTraitForCategory(relation.Category, relation.Level).Id} with {relation.GetOtherVillager().Identity.Id} ({relation.Category} level {relation.Level})");
					}
				}

				return;
			}

			Kingdom.Run.Villager.Villager villagerRef = Identity.Identity.GetVillagerById(villagerId);

			if (villagerRef == null) return;

			for (int i = 0; i < villagerRef.SocialRelations.Relations.Count; i++)
			{
				relation = villagerRef.SocialRelations.Relations[i];
				DebugManager.Instance.LogDevConsole($"{villagerRef.Identity.Id} {TownManager.Instance.SocialRelationOwner.GetRelationTraitForCategory(relation.Category, relation.Level).Id} with {relation.GetOtherVillager().Identity.Id} ({relation.Category} level {relation.Level})");
			}
		}

		/// <summary>
		/// Each iteration creates one adult and treats the last living villager as the new one. It
		/// then forces an encounter between that villager and the target, so the result can be no
		/// relation at all.
		/// </summary>
		[DevConsoleCommand("RelationCreate", Options = DevConsoleCommandOptions.Optional)]
        public static void DBG_CreateLotRelations([StringConverter(typeof(StringToVillagerIdConverter))] string villagerId, int relationAmount = 1)
        {
            Kingdom.Run.Villager.Villager villagerRef = TownManager.Instance.VillagerOwner.LivingVillagers.Find(villager => villager.Identity.Id == villagerId);

            for (int i = 0; i < relationAmount; i++)
            {
                VillagersOwner.DBG_CreateAdult(1);

                var newVillager = TownManager.Instance.VillagerOwner.LivingVillagers.Last();
                TownManager.Instance.SocialRelationOwner.LaunchEncounter(villagerRef, newVillager);
            }
        }

        /// <summary>
        /// The new villager is taken as the last living villager, then linked to the target with
        /// the requested category and level on both sides.
        /// </summary>
        [DevConsoleCommand("CreateVillagerWithRelation", Options = DevConsoleCommandOptions.Optional)]
        public static void DBG_CreateVillagerWithRelation([StringConverter(typeof(StringToVillagerIdConverter))] string villagerId, EnumCategory category, int level = 1)
        {
            VillagersOwner.DBG_CreateAdult(1);
            var newVillager = TownManager.Instance.VillagerOwner.LivingVillagers.Last();
            DBG_AddRelation(villagerId, newVillager.Id, category, level);
        }

        /// <summary>
        /// Only dayCount is saved. The frequency table and node tables come from the asset itself.
        /// </summary>
        public Framework.Save.ISerializedData Serialize()
        {
            return new SocialRelationOwnerSerialized
            {
                DayCount = dayCount
            };
        }

        /// <summary>
        /// The data must be a SocialRelationOwnerSerialized. Any other type makes the cast null,
        /// and reading DayCount throws.
        /// </summary>
        public void Deserialize(Framework.Save.ISerializedData serializedData)
        {
            SocialRelationOwnerSerialized serializedInstance = serializedData as SocialRelationOwnerSerialized;

            dayCount = serializedInstance.DayCount;
        }
    }
}
