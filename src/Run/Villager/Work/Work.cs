/*
 * Defines a work as a ScriptableObject asset tied to a building, a linked trait and a transition
 * time, and supplies static helpers that rate how well a villager fits a work. Ability is the mean
 * of the villager's ratios for the building's main characteristic and primary skill.
 * GetWorksOrderedByAbility copies the configured adult work list and sorts it with WorkComparer on
 * that score, and a dev console command prints the result. Display names come from the localizer,
 * keyed by the work id.
 */
using UnityEngine;
using TPLib;
using Sirenix.OdinInspector;
using TPLib.Debugging;
using TPLib.Debugging.Console;
using System.Collections.Generic;
using Kingdom.Run.Building;
using Kingdom.Run.Town.TownJournal;
using Kingdom.Run.Town.TownJournal.TextLink;
using Kingdom.Run.Villager.Identity;
using Kingdom.Run.Stat;
using Kingdom.Application.Generic.ScriptableData;
using TPLib.Localization;
using Kingdom.Run.Villager.Trait;
using System.Text;
using Kingdom.Application.Generic;
using TPLib.UI.Tooltips;
using Kingdom.Application.Localisation;
using Kingdom.Application.Localisation.TextFormatting;

namespace Kingdom.Run.Villager.Work
{
    [CreateAssetMenu(fileName = "Work 01", menuName = "Kingdom/Villager/Work/Work", order = 0)]
    public class Work : SerializedScriptableObject, IIdentifiableScriptableObject
    {
        /// <summary>
        /// Key used by WorkBodyPartDictionary. It defaults to Id, and subclasses override it so
        /// several works can share one outfit.
        /// </summary>
        public virtual string ClothId => this.Id;

        [SerializeField]
        private string id;
        public string Id => this.id;

        [SerializeField]
        private Building.Building building;
        public Building.Building Building => this.building;

        [SerializeField]
        private bool hasTransitionTime = true;
        public bool HasTransitionTime => this.hasTransitionTime;
        
        /// <summary>
        /// Identity data for IIdentifiableScriptableObject: the identifier is the work id and is
        /// flagged as not visible.
        /// </summary>
        public string IdentifierId => this.Id;
        public bool IdentifierIdVisible => false;
        
        [SerializeField]
        private int mainClassTransitionTime = 365;
        public int MainClassTransitionTime => this.mainClassTransitionTime;

        [SerializeField]
        private Trait.Trait linkedTrait;
        public Trait.Trait LinkedTrait => this.linkedTrait;

        /// <summary>
        /// Get the average result of the addition of the main char and the main skills of the building
        /// </summary>
        /// <param name="building"></param>
        /// <param name="villager"></param>
        /// <returns></returns>
        public static float GetVillagerWorkAbility(Building.Building building, Villager villager)
        {
            // A building without a main characteristic or primary skill contributes 0 for that
            // part, which drags the mean down. For example, ratios 0.8 and 0.4 give 0.6, but 0.8
            // with no skill gives 0.4.
            float carac = building.BuildingProfile.BuildingMainCarac != null ? villager.StatsOwner.GetStatById(building.BuildingProfile.BuildingMainCarac.Id).GetCurrentRatio() : 0f;
            float skill = building.BuildingProfile.BuildingPrimarySkill != null ? villager.StatsOwner.GetStatById(building.BuildingProfile.BuildingPrimarySkill.Id).GetCurrentRatio() : 0f;
            return (carac + skill) / 2f;
        }

        public static string GetLocalizedWorkName(BuildingSlot buildingSlot)
        {
            // No slot means the villager is unemployed, so the Work_Unemployed text is returned.
            if (buildingSlot == null) return Localizer.Get("Work_Unemployed");
            return buildingSlot.GetLocalizedWorkName();
        }

        public static Work[] GetWorksOrderedByAbility(Villager worker, bool isAscending = false)
        {
            // Copying into a new array keeps the sort from reordering the shared settings list.
            Work[] orderedWorksArray = new Work[TPSingleton<SettingsLinker>.Instance.AdultWorkItems.Items.Length];
            TPSingleton<SettingsLinker>.Instance.AdultWorkItems.Items.CopyTo(orderedWorksArray, 0);

            // Without a worker the configured order is returned unsorted. Array.Sort is not
            // stable, so works with equal ability may come out in any order.
            if (worker != null) System.Array.Sort(orderedWorksArray, new WorkComparer(worker, isAscending));
            return orderedWorksArray;
        }
        
        public static List<Work> GetWorksByStat(Stat.Stat stat)
        {
            List<Work> worksByStat = new List<Work>();
            
            Work[] orderedWorksArray = new Work[TPSingleton<SettingsLinker>.Instance.AdultWorkItems.Items.Length];
            TPSingleton<SettingsLinker>.Instance.AdultWorkItems.Items.CopyTo(orderedWorksArray, 0);

            // A work whose main characteristic and primary skill are both the given stat is added
            // twice. Unlike GetVillagerWorkAbility, this loop reads both stats on every building
            // profile.
            for (int i = 0; i < orderedWorksArray.Length; i++)
            {
                if (orderedWorksArray[i].Building.BuildingProfile.BuildingMainCarac.Id == stat.Id)
                {
                    worksByStat.Add(orderedWorksArray[i]);
                }

                if (orderedWorksArray[i].Building.BuildingProfile.BuildingPrimarySkill.Id == stat.Id)
                {
                    worksByStat.Add(orderedWorksArray[i]);
                }
            }

            return worksByStat;
        }
        
        /// <summary>
        /// Get this work's name, as it appears for the player
        /// </summary>
        /// <returns></returns>
        public string GetLocalizedWorkName()
        {
            // The localization key is Work_Name_ followed by the id.
            return Localizer.Get("Work_Name_" + this.Id);
        }

        [DevConsoleCommand("WorkGetAbilityOrder")]
        public static void DBG_WorkGetAbilityOrder([StringConverterAttribute(typeof(Identity.Identity.StringToVillagerIdConverter))] string villagerId = null, bool isAscending = false)
        {
            // Without an id, the villager open in the villager popup is used.
            Villager villager = villagerId == null ? TPSingleton<UILinker>.Instance.VillagerPopup.Villager : Identity.Identity.GetVillagerById(villagerId);

            if (villager == null)
            {
                TPSingleton<DebugManager>.Instance.LogDevConsoleError("The villager " + villagerId + " does not exist.");
                return;
            }

            Work[] worksByAbility = GetWorksOrderedByAbility(villager, isAscending);

            // Seeds the builder with the first entry so that commas go only between entries,
            // giving output such as "a: 0.6, b: 0.45". At least one work is needed.
            System.Text.StringBuilder resultString = new System.Text.StringBuilder(GetWorkValueString(worksByAbility[0], villager));

            for (int i = 1; i < worksByAbility.Length; i++)
            {
                resultString.Append(", " + GetWorkValueString(worksByAbility[i], villager));
            }

            TPSingleton<DebugManager>.Instance.LogDevConsole(string.Format("{0} work abilities:\n{1}", villager.Id, resultString));
        }

        private static string GetWorkValueString(Work work, Villager villager)
        {
            return string.Format("{0}: {1}", work.Id, GetVillagerWorkAbility(work.Building, villager));
        }
        
        /// <summary>
        /// Orders works by GetVillagerWorkAbility for one villager. Ascending order compares A to
        /// B, while descending order swaps the operands so higher abilities sort first. A null
        /// worker makes every pair compare as equal.
        /// </summary>
        public class WorkComparer : Comparer<Work>
        {
            private Villager worker;
            private bool isAscending;
            
            public WorkComparer(Villager worker, bool isAscending)
            {
                this.worker = worker;
                this.isAscending = isAscending;
            }

            public override int Compare(Work workA, Work workB)
            {
                if (this.worker == null) return 0;
                if (this.isAscending)
                {
                    float villagerSkillA = GetVillagerWorkAbility(workA.Building, this.worker);
                    return villagerSkillA.CompareTo(GetVillagerWorkAbility(workB.Building, this.worker));
                }
                else
                {
                    float villagerSkillA = GetVillagerWorkAbility(workB.Building, this.worker);
                    return villagerSkillA.CompareTo(GetVillagerWorkAbility(workA.Building, this.worker));
                }
            }
        }
    }
}
