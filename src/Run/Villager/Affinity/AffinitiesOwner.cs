/*
 * Holds a map of affinity bonuses keyed by string, plus a developer-console command that looks up
 * two villagers by id and runs the couple affinity calculation on them. The command stops with a
 * console error as soon as either id finds no villager, so the calculation runs only when both
 * villagers are found.
 */
using Kingdom.Run.Villager.Identity;
using System.Collections.Generic;
using TPLib;
using TPLib.Debugging;
using TPLib.Debugging.Console;
using UnityEngine;

namespace Kingdom.Run.Villager.Affinity
{
    public class AffinitiesOwner
    {
        /// <summary>
        /// Starts as an empty dictionary rather than null, so entries can be read or added without
        /// creating it first.
        /// </summary>
        public Dictionary<string, float> AffinityBonuses { get; set; } = new Dictionary<string, float>();

        #region Debug
        /// <summary>
        /// Exposed as the console command AffinityCoupleGet, and both arguments pass through the
        /// villager-id string converter before reaching this method.
        /// </summary>
        [DevConsoleCommand("AffinityCoupleGet")]
        public static void DBG_AffinityCoupleGet([StringConverter(typeof(Identity.Identity.StringToVillagerIdConverter))] string firstVillagerId, [StringConverter(typeof(Identity.Identity.StringToVillagerIdConverter))] string secondVillagerId)
        {
            Villager firstVillager = Identity.Identity.GetVillagerById(firstVillagerId);

			if (firstVillager == null)
			{
                TPSingleton<DebugManager>.Instance.LogDevConsoleError("The villager " + firstVillagerId + " does not exist.");
                return;
			}

            Villager secondVillager = Identity.Identity.GetVillagerById(secondVillagerId);

            if (secondVillager == null)
            {
                TPSingleton<DebugManager>.Instance.LogDevConsoleError("The villager " + secondVillagerId + " does not exist.");
                return;
            }

            CoupleAffinityCalculation.GetAffinity(firstVillager, secondVillager, true);

		}
        #endregion Debug
    }
}
