/*
 * Turns social relation events into on-screen encounter bubbles. Init initializes every pooled
 * EncounterSpawn and subscribes five handlers to SocialRelationOwner's static events. Each handler
 * runs only while an encounter is being launched and a trait is present; it builds localized
 * journal-style text and calls Display. Display places the text on an unused bubble at a free
 * building anchor, or else recycles a random shown bubble that is not hovered. The serialized
 * tuning values are read by each EncounterSpawn for scale, bounce and timing.
 */
using DG.Tweening;
using Kingdom.Application.Localisation;
using Kingdom.Run.Building;
using Kingdom.Run.Town.TownJournal;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.SocialRelation;
using Kingdom.Run.Villager.Trait;
using System.Collections.Generic;
using System.Linq;
using TPLib;
using UnityEngine;

using TPLib.Localization;

namespace Kingdom.Run.Town
{
    public class EncounterSpawner : MonoBehaviour
    {
        /// <summary>
        /// Seconds from a bubble's first Exit to its Hide, not counting paused time.
        /// </summary>
        [SerializeField] private float timeDisplayed = 5;
        /// <summary>
        /// Upper bound for the zoom-based scale each bubble applies in its Update.
        /// </summary>
        [SerializeField] private float maxScaleOnMinZoom = 1.5f;
        [SerializeField] private float tweenJumpY = 40;
        [SerializeField] private float tweenScale = 1.25f;
        [SerializeField] private float tweenHalfDuration = 0.25f;
        [SerializeField] private float tweenPause = 0.5f;
        [SerializeField] private EncounterSpawn[] encounterSpawn;
        [SerializeField] private DataSpriteDictionary relationDictionary;
        [SerializeField] private DataSpriteDictionary traitDictionary;
        [SerializeField] private TownJournalEntry entryRelationAdded;
        [SerializeField] private TownJournalEntry entryRelationAddedFromBuilding;
        [SerializeField] private TownJournalEntry entryRelationRemovedFromBuilding;
        [SerializeField] private TownJournalEntry entryRelationRemoved;
        [SerializeField] private TownJournalEntry entryRelationTraitAdded;

        /// <summary>
        /// Rebuilt on each recycling pass; holds every spawn index, shuffled so the candidate is
        /// chosen at random.
        /// </summary>
        private List<int> listIndex;
        private EncounterSpawnHolder encounterSpawnHolder;

        /// <summary>
        /// Shared by all handlers and overwritten on each event.
        /// </summary>
        private string textContent;

        public float TimeDisplayed => timeDisplayed;
        public EncounterSpawn[] EncounterSpawn => encounterSpawn;
        public DataSpriteDictionary RelationDictionary => relationDictionary;
        public DataSpriteDictionary TraitDictionary => traitDictionary;

        public float MaxScaleOnMinZoom => maxScaleOnMinZoom;

        public float TweenJumpY => tweenJumpY;

        public float TweenScale => tweenScale;

        public float TweenHalfDuration => tweenHalfDuration;
        
        public float TweenPause => tweenPause;

        public void Init()
        {
            for (int i = 0; i < encounterSpawn.Length; i++)
                encounterSpawn[i].Init();

            SocialRelationOwner.OnRelationAdded += DisplayRelationAdded;
            SocialRelationOwner.OnRelationAddedFromBuilding += DisplayRelationAddedFromBuilding;
            SocialRelationOwner.OnRelationRemovedFromBuilding += DisplayRelationRemovedFromBuilding;
            SocialRelationOwner.OnRelationRemoved += DisplayRelationRemoved;
            SocialRelationOwner.OnRelationTraitAdded += DisplayRelationTraitAdded;
        }

        /// <summary>
        /// The entry format receives the importance color, the localized trait name and both
        /// villager ids. TextFormattingManager then formats the result with both villagers, and the
        /// trait id picks the icon.
        /// </summary>
        private void DisplayRelationAdded(Villager.Villager villagerA, Villager.Villager villagerB, Trait trait)
        {
            if (!TownManager.Instance.SocialRelationOwner.IsLaunchingAnEncounter || !trait)
                return;
            textContent = TextFormattingManager.Instance.Format(
                            Localizer.Format(entryRelationAdded.TextKey, entryRelationAdded.ImportanceColorHex, Localizer.Get(trait.NameLocaKey), villagerA.Id, villagerB.Id),
                            villagerA, villagerB);
            Display(villagerA, villagerB, trait.Id, true, textContent);            
        }

        /// <summary>
        /// Same as DisplayRelationAdded, with the building id and localized building name appended
        /// as two extra format arguments.
        /// </summary>
        private void DisplayRelationAddedFromBuilding(Villager.Villager villagerA, Villager.Villager villagerB, Trait trait, Building.Building building)
        {
            if (!TownManager.Instance.SocialRelationOwner.IsLaunchingAnEncounter || !trait)
                return;
            textContent = TextFormattingManager.Instance.Format(
                            Localizer.Format(entryRelationAddedFromBuilding.TextKey, entryRelationAddedFromBuilding.ImportanceColorHex, Localizer.Get(trait.NameLocaKey), villagerA.Id, villagerB.Id, building.Id, Localizer.Get(building.NameLocaKey)),
                            villagerA, villagerB);
            Display(villagerA, villagerB, trait.Id, true, textContent);
        }

        private void DisplayRelationRemovedFromBuilding(Villager.Villager villagerA, Villager.Villager villagerB, Trait trait, Building.Building building)
        {
            if (!TownManager.Instance.SocialRelationOwner.IsLaunchingAnEncounter || !trait)
                return;
            textContent = TextFormattingManager.Instance.Format(
                            Localizer.Format(entryRelationRemovedFromBuilding.TextKey, entryRelationRemovedFromBuilding.ImportanceColorHex, Localizer.Get(trait.NameLocaKey), villagerA.Id, villagerB.Id, building.Id, Localizer.Get(building.NameLocaKey)),
                            villagerA, villagerB); 
            Display(villagerA, villagerB, trait.Id, true, textContent);
        }

        private void DisplayRelationRemoved(Villager.Villager villagerA, Villager.Villager villagerB, Trait trait)
        {
            if (!TownManager.Instance.SocialRelationOwner.IsLaunchingAnEncounter || !trait)
                return;
            textContent = TextFormattingManager.Instance.Format(
                            Localizer.Format(entryRelationRemoved.TextKey, entryRelationRemoved.ImportanceColorHex, Localizer.Get(trait.NameLocaKey), villagerA.Id, villagerB.Id),
                            villagerA, villagerB);
            Display(villagerA, villagerB, trait.Id, true, textContent);
        }

        /// <summary>
        /// The only handler that passes isRelation false, so its bubble uses the trait icon holder
        /// sprite and positions.
        /// </summary>
        private void DisplayRelationTraitAdded(Villager.Villager villagerA, Villager.Villager villagerB, Trait trait)
        {
            if (!TownManager.Instance.SocialRelationOwner.IsLaunchingAnEncounter || !trait)
                return;
            textContent = TextFormattingManager.Instance.Format(
                            Localizer.Format(entryRelationTraitAdded.TextKey, entryRelationTraitAdded.ImportanceColorHex, Localizer.Get(trait.NameLocaKey), villagerA.Id, villagerB.Id),
                            villagerA, villagerB);
            Display(villagerA, villagerB, trait.Id, false, textContent);
        }


        /// <summary>
        /// With a free holder, the first undisplayed bubble in array order is shown there.
        /// Otherwise, or when every bubble is shown, a shown bubble with closed info is picked in
        /// shuffled order, cancelled and redisplayed at its current holder. For example, with three
        /// bubbles all shown and one hovered, one of the other two is reused at random. If every
        /// shown bubble is hovered, nothing is displayed.
        /// </summary>
        private void Display(Villager.Villager villagerA, Villager.Villager villagerB, string iconName, bool isRelation, string text)
        {
            encounterSpawnHolder = TownView.Instance.TownWorld.GetBuildingFreeEncounterSpawnHolder();

            if (encounterSpawnHolder)
            {
                for (int i = 0; i < encounterSpawn.Length; i++)
                {
                    if (encounterSpawn[i].IsDisplayed)
                        continue;

                    encounterSpawn[i].Display(encounterSpawnHolder, villagerA, villagerB, iconName, isRelation, text);
                    return;
                }
            }
            listIndex = new List<int>();

            for (int i = 0; i < encounterSpawn.Length; i++)
            {
                listIndex.Add(i);
            }

            TPHelpers.Shuffle(listIndex);
            for (int i = 0; i < listIndex.Count; i++)
            {
                if (encounterSpawn[listIndex[i]].IsDisplayed && !encounterSpawn[listIndex[i]].HasInfoDisplayed())
                {
                    encounterSpawn[listIndex[i]].CancelForReuse();
                    encounterSpawn[listIndex[i]].Display(encounterSpawn[listIndex[i]].Holder, villagerA, villagerB, iconName, isRelation, text);
                    return;
                }
            } 
        }

        /// <summary>
        /// Removes the static subscriptions so the events hold no reference to a destroyed spawner.
        /// </summary>
        private void OnDestroy()
        {
            SocialRelationOwner.OnRelationAdded -= DisplayRelationAdded;
            SocialRelationOwner.OnRelationAddedFromBuilding -= DisplayRelationAddedFromBuilding;
            SocialRelationOwner.OnRelationRemovedFromBuilding -= DisplayRelationRemovedFromBuilding;
            SocialRelationOwner.OnRelationRemoved -= DisplayRelationRemoved;
            SocialRelationOwner.OnRelationTraitAdded -= DisplayRelationTraitAdded;
        }
    }
}
