/*
 * Holds the runtime stats of one owner in a single array built from a template owner and addressed
 * by id through a parallel id array. Copy instantiates every stat from the template in a fixed
 * order: standard stats, skills, characteristics, then stat groups. Init must run after Copy to
 * give each stat its owner, and Reset later rewrites the same instances from a template. Serialize
 * and Deserialize rely on that same index order. Every stat id built is collected in a static list
 * that feeds the stat id converter used by the dev console commands.
 */
namespace Kingdom.Run.Stat
{
    using Framework;
    using System.Collections.Generic;
    using System;
    using UnityEngine;
    using Sirenix.Serialization;

    using TPLib;
    using Application.Generic;
    using System.Linq;
    using Villager.Identity;
    using TPLib.Debugging.Console;
    using TPLib.Debugging;


    using Framework.Save;
    using Kingdom.Run.Town;
    using Kingdom.Run.Building;

    [Serializable]
    [CreateAssetMenu( fileName = "StatsOwner 01", menuName = "Kingdom/Stat/New StatsOwner", order = 0 )]
    public class StatsOwner : Owner, ISerializable
    {
        /// <summary>
        /// Template-side stat definitions, read from the template owner in Copy and Reset; each
        /// entry produces one stat instance.
        /// </summary>
        [SerializeField] private CustomizedStat.CustomizedStat[] customizedStats;
        [OdinSerialize] private CustomizedStat.CustomizedStatGroup customizedSkills;
        [OdinSerialize] private CustomizedStat.CustomizedStatGroupWithPointsPool customizedCharacteristics = new CustomizedStat.CustomizedStatGroupWithPointsPool();
        /// <summary>
        /// Group templates are instantiated after all other stats, so they occupy the last indices.
        /// </summary>
        [SerializeField] private StatGroup[] groupedStatsReferences;
        /// <summary>
        /// Template health stat; its Id is used to find this owner's own instance.
        /// </summary>
        [SerializeField] private HealthStat healthStat;

        /// <summary>
        /// Runtime instances, null until Copy runs; index i here matches statIds[i] and the i-th
        /// serialized entry.
        /// </summary>
        private Stat[] stats;
        /// <summary>
        /// Kept parallel to stats so that GetStatById can find an index with Array.IndexOf.
        /// </summary>
        private string[] statIds;

        /// <summary>
        /// Shared by all owners; each id is added once as stats are built.
        /// </summary>
        public static List<string> ExistingStatIds { get; private set; } = new List<string>();

        public CustomizedStat.CustomizedStatGroup CustomizedSkills => this.customizedSkills;
        public ICanDie CanDieOwner { get; set; }
        public Villager.Villager Villager { get; set; }

        public override void Copy(Owner ownerToCopy)
        {
            base.Copy( ownerToCopy );
            StatsOwner copyOwner = ownerToCopy as StatsOwner;

            this.customizedSkills = copyOwner.customizedSkills;
            this.customizedCharacteristics = copyOwner.customizedCharacteristics;

            // The template's groups are initialised before their CustomizedStats are counted and
            // read below.
            copyOwner.customizedSkills.Init();
            copyOwner.customizedCharacteristics.Init();

            int statNb = copyOwner.customizedStats.Length;
            int skillsNb = copyOwner.customizedSkills.CustomizedStats.Length;
            int caracsNb = copyOwner.customizedCharacteristics.CustomizedStats.Length;
            int groupedStatsNb = copyOwner.groupedStatsReferences.Length;
            // Groups are counted in the size but filled last: with 3 stats, 2 skills, 4
            // characteristics and 1 group, indices 0-2 are stats, 3-4 skills, 5-8 characteristics
            // and 9 the group.
            stats = new Stat[statNb + groupedStatsNb + skillsNb + caracsNb];

            this.statIds = new string[this.stats.Length];

            this.healthStat = copyOwner.healthStat;

            Stat stat = null;
            // Each slot gets a new instance from its template's CreateInstance and then takes its
            // values from the customized entry; groups use CopyStat with the group template
            // instead.
            for ( int i = 0; i < stats.Length; i++ )
            {
                if ( i < statNb ) // standard stats
                {
                    stat = copyOwner.customizedStats[i].Stat.CreateInstance();
                    stat.Copy( copyOwner.customizedStats[i] );
                }
                else if ( i < statNb + skillsNb ) // skills
                {
                    stat = copyOwner.customizedSkills.CustomizedStats[i - statNb].Stat.CreateInstance();
                    stat.Copy( copyOwner.customizedSkills.CustomizedStats[i - statNb] );
                }
                else if ( i < statNb + skillsNb + caracsNb ) // characteristics
                {
                    stat = copyOwner.customizedCharacteristics.CustomizedStats[i - (statNb + skillsNb)].Stat.CreateInstance();
                    stat.Copy( copyOwner.customizedCharacteristics.CustomizedStats[i - (statNb + skillsNb)] );
                }
                else // stat groups
                {
                    stat = copyOwner.groupedStatsReferences[i - (statNb + skillsNb + caracsNb)].CreateInstance();
                    stat.CopyStat( copyOwner.groupedStatsReferences[i - (statNb + skillsNb + caracsNb)] );
                }
                stats[i] = stat;
                statIds[i] = stats[i].Id;
                // The Contains check keeps each id once across all owners, at a linear cost per
                // stat.
                if ( !ExistingStatIds.Contains( stats[i].Id ) ) 
                    ExistingStatIds.Add( stats[i].Id );
            }
        }

        public void DecreaseStat( string statId, float amount )
        {
            // The id must exist, because an unknown id makes GetStatById return null and this line
            // throw. With a flat value of 10 and an amount of 3, the flat value passed is 7.
            this.GetStatById( statId ).SetFlatValue( this.GetStatById( statId ).FlatValue - amount );
        }

        public Stat GetStatById( string statId )
        {
            // Linear search; with duplicate ids the first match wins. Copy must have run first,
            // since Array.IndexOf throws on a null array.
            int statIndex = Array.IndexOf( this.statIds, statId );
            if ( statIndex != -1 )
                return stats[statIndex];
            return null;
        }

        public Stat[] GetStatsByCategory( Stat.StatCategory category )
        {
            // Builds a new array on each call, in the stats' index order.
            return this.stats.Where( x => x.Category == category ).ToArray();
        }

        /// <summary>
        /// A null villager counts as 0 in the average, so 4, null and 8 average to 4. An empty
        /// sequence makes Average throw, and a villager lacking the id throws on the null stat.
        /// </summary>
        public static float GetStatValuesAverage( IEnumerable<Villager.Villager> villagers, string id ) => villagers.Average( villager => villager != null ? villager.StatsOwner.GetStatById( id ).GetFinalValue() : 0 );

        public void IncreaseStat( string statId, float amount )
        {
            // Same rule as DecreaseStat: the id must exist, and a flat value of 10 plus 3 passes
            // 13.
            this.GetStatById( statId ).SetFlatValue( this.GetStatById( statId ).FlatValue + amount );
        }

        public override void Init(ISerializedData serializedData = null)
        {
            base.Init( serializedData );
            // Needs the array built by Copy; each stat gets its owner back-reference before its
            // own Init is called.
            for ( int i = 0; i < stats.Length; i++ )
            {
                stats[i].StatsOwner = this;
                this.stats[i].Init();
            }
        }

        public void SetStat( string statId, float value )
        {
            // Writes the flat value only; an unknown id throws, as in DecreaseStat.
            this.GetStatById( statId ).SetFlatValue( value );
        }

        /// <summary>
        /// Looks up this owner's instance by the template health stat's id. That instance must
        /// exist and be a HealthStat; otherwise the cast yields null and the call throws.
        /// </summary>
        public void StartTimedStats()
        {
            (this.GetStatById( healthStat.Id ) as HealthStat).StartLoseValue();
        }
        
        /// <summary>
        /// Mirrors StartTimedStats and has the same requirement.
        /// </summary>
        public void StopTimedStats()
        {
            (this.GetStatById( healthStat.Id ) as HealthStat).StopLoseValue();
        }
        
        public override string ToString()
        {
            string result = string.Empty;
            for ( int i = 0; i < stats.Length; i++ )
            {
                // Each stat adds a line that starts with a newline, so the result begins with one;
                // an owner whose stats were never built throws here.
                result += "\n" + stats[i].Id + " = " + stats[i].ToString();
            }
            return result;
        }



        public class StringToStatIdConverter : StringToStringCollectionEntryConverter
        {
            /// <summary>
            /// Returns a fresh copy each time, so the converter sees only ids of stats already
            /// built by some Copy.
            /// </summary>
            protected override List<string> Entries => new List<string>( ExistingStatIds );
        }

        [DevConsoleCommand( "StatGet", Options = DevConsoleCommandOptions.DevOnly )]
        public static void DBG_StatGet( [StringConverter( typeof(Kingdom.Run.Villager.Identity.Identity.StringToVillagerIdConverter) )] string villagerId, [StringConverter( typeof( StringToStatIdConverter ) )] string statId)
        {
            // An unknown villager returns without any log, whereas a missing stat is reported.
            var villager = Kingdom.Run.Villager.Identity.Identity.GetVillagerById( villagerId );
            if (villager == null) return;
            if (villager.StatsOwner.GetStatById(statId) == null)
            {
                DebugManager.Instance.LogDevConsoleError( $"The villager {villager.Identity.FirstName} {villager.Identity.LastName} does not have this stat {statId}." );
                return;
            }
            // The stat is looked up again for each field; the output lists the flat value, trait
            // bonus, building bonus and final total.
            DebugManager.Instance.LogDevConsole( $"{villager.Identity.FirstName} {villager.Identity.LastName} stat {statId}:\nFlat = "
                                                + $"{villager.StatsOwner.GetStatById( statId ).FlatValue}\n+ Trait Bonus = {villager.StatsOwner.GetStatById( statId ).StatBonus.TraitBonus}\n+ Building Bonus = {villager.StatsOwner.GetStatById( statId ).StatBonus.GetBuildingBonus()}\nTotal = {villager.StatsOwner.GetStatById( statId ).GetFinalValue()}" );
        }

        [DevConsoleCommand( "StatSetFlat", Options = DevConsoleCommandOptions.DevOnly )]
        public static void DBG_StatSetFlat( [StringConverter( typeof(Kingdom.Run.Villager.Identity.Identity.StringToVillagerIdConverter) )] string villagerId, [StringConverter( typeof( StatsOwner.StringToStatIdConverter ) )] string statId, float value)
        {
            var villager = Kingdom.Run.Villager.Identity.Identity.GetVillagerById( villagerId );
            if (villager == null) return;
            if (villager.StatsOwner.GetStatById(statId) == null)
            {
                DebugManager.Instance.LogDevConsoleError( $"The villager {villager.Identity.FirstName} {villager.Identity.LastName} does not have this stat {statId}." );
                return;
            }
            float oldValue = villager.StatsOwner.GetStatById( statId ).FlatValue;
            villager.StatsOwner.SetStat( statId, value );
            // The new value is read back after SetStat, so the log shows what the stat stored.
            DebugManager.Instance.LogDevConsole( $"{villager.Identity.FirstName} {villager.Identity.LastName} stat {statId}: {oldValue} => {villager.StatsOwner.GetStatById( statId ).FlatValue}" );
        }

        [DevConsoleCommand( "StatSetCharacterPerfectForWork", Options = DevConsoleCommandOptions.DevOnly )]
        public static void DBG_StatSetCharacterPerfectForWork( [StringConverter( typeof(Kingdom.Run.Villager.Identity.Identity.StringToVillagerIdConverter) )] string villagerId, [StringConverter( typeof( Kingdom.Run.Building.Building.StringToBuildingIdConverter ) )] string buildingId)
        {
            var building = TownManager.Instance.BuildingOwner.GetBuildingById( buildingId );
            // An unknown building or villager ends the command without a message.
            if (building == null) return;

            var villager = Kingdom.Run.Villager.Identity.Identity.GetVillagerById( villagerId );
            if (villager == null) return;
            
            Stat primarySkill = villager.StatsOwner.GetStatById( building.BuildingProfile.BuildingPrimarySkill.Id );
            if (primarySkill == null)
            {
                DebugManager.Instance.LogDevConsoleError( $"The villager {villager.Identity.FirstName} {villager.Identity.LastName} does not have this stat {building.BuildingProfile.BuildingPrimarySkill.Id}." );
                return;
            }
            
            Stat primaryCarac = villager.StatsOwner.GetStatById( building.BuildingProfile.BuildingMainCarac.Id );
            if (primaryCarac == null)
            {
                DebugManager.Instance.LogDevConsoleError( $"The villager {villager.Identity.FirstName} {villager.Identity.LastName} does not have this stat {building.BuildingProfile.BuildingMainCarac.Id}." );
                return;
            }
            // Both stats are found before either one is changed, so a failed lookup leaves the
            // villager untouched.
            float previousPrimarySkillValue = primarySkill.FlatValue;
            float previousPrimaryCaracValue = primaryCarac.FlatValue;

            // Each flat value is set to the second boundary component, the same one the gauge
            // display reads as y.
            villager.StatsOwner.SetStat( primarySkill.Id, primarySkill.Boundaries[1] );
            villager.StatsOwner.SetStat( primaryCarac.Id, primaryCarac.Boundaries[1] );
            
            DebugManager.Instance.LogDevConsole( $"{villager.Identity.FirstName} {villager.Identity.LastName} stat {primarySkill.Id}: {previousPrimarySkillValue} => {villager.StatsOwner.GetStatById( primarySkill.Id ).FlatValue}" );
            DebugManager.Instance.LogDevConsole( $"{villager.Identity.FirstName} {villager.Identity.LastName} stat {primaryCarac.Id}: {previousPrimaryCaracValue} => {villager.StatsOwner.GetStatById( primaryCarac.Id ).FlatValue}" );
        }

        public void Reset( Owner ownerToResetFrom )
        {
            // An owner that was never copied is built from the given template first; the loop
            // below then rewrites the instances from that same template.
            if (stats == null || stats.Length == 0)
            {
                Copy( ownerToResetFrom );
            }
            // The template must have the same counts as the layout in stats; otherwise the index
            // arithmetic points at the wrong entries or goes out of range.
            StatsOwner copyOwner = ownerToResetFrom as StatsOwner;
            copyOwner.customizedSkills.Init();
            copyOwner.customizedCharacteristics.Init();

            int statNb = copyOwner.customizedStats.Length;
            int skillsNb = copyOwner.customizedSkills.CustomizedStats.Length;
            int caracsNb = copyOwner.customizedCharacteristics.CustomizedStats.Length;
            
            Stat stat = null;
            for ( int i = 0; i < stats.Length; i++ )
            {
                // Existing instances are reused, so handlers attached to them, such as a
                // StatDisplay's OnCurrentValueChanged subscription, stay attached.
                stat = stats[i];
                if ( i < statNb ) // standard stats
                {
                    stat.Copy( copyOwner.customizedStats[i] );
                }
                else if ( i < statNb + skillsNb ) // skills
                {
                    stat.Copy( copyOwner.customizedSkills.CustomizedStats[i - statNb] );
                }
                else if ( i < statNb + skillsNb + caracsNb ) // characteristics
                {
                    stat.Copy( copyOwner.customizedCharacteristics.CustomizedStats[i - (statNb + skillsNb)] );
                }
                else // stat groups
                {
                    // The group count is not recomputed: every index past the characteristics is
                    // treated as a group.
                    stat.CopyStat( copyOwner.groupedStatsReferences[i - (statNb + skillsNb + caracsNb)] );
                }
                stat.Init( true );
            }
        }

        public void Deserialize(ISerializedData serializedData)
        {
            StatsOwnerSerialized statsOwnerSerialized = serializedData as StatsOwnerSerialized;
            // Entries are matched by index, so the saved data must come from an owner with the
            // same layout and hold at least as many entries. A different type in serializedData
            // makes the as cast give null.
            for ( int i = 0; i < stats.Length; i++ )
            {
                stats[i].Deserialize( statsOwnerSerialized.StatsSerialize[i] );
            }
        }

        public ISerializedData Serialize()
        {
            Stat.StatSerialized[] result = new Stat.StatSerialized[stats.Length];
            for( int i = 0; i < stats.Length; i++ )
            {
                // Entries are stored in the same index order that Deserialize reads; a stat whose
                // Serialize result is not a Stat.StatSerialized leaves null here.
                result[i] = stats[i].Serialize() as Stat.StatSerialized;
            }

            return new StatsOwnerSerialized
            {
                StatsSerialize = result
            };
        }

        /// <summary>
        /// Save container holding the per-stat entries in index order.
        /// </summary>
        public class StatsOwnerSerialized : ISerializedData
        {
            public Stat.StatSerialized[] StatsSerialize { get; set; }
        }

        public static class Constants
        {
            public const string CharismaId = "Charisma";
            public const string MoraleId = "Morale";
        }
    }
}
