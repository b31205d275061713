/*
 * A regular event drawer that draws only while the castle is built. Without a save, Init sets up
 * fresh settings, then either starts drawing at once or waits for the castle's construction event.
 * The daily check and the draw both return early while the castle is not built.
 */
using Kingdom.Run.Timing;
using Kingdom.Run.Town;
using System;
using System.Linq;
using TPLib;
using TPLib.Debugging;
using TPLib.Debugging.Console;
using UnityEngine;

namespace Kingdom.Run.TownEvent
{
    public class RoyalEventDrawer : RegularEventDrawer
    {
        /// <summary>
        /// Feeds the StringConverter on DBG_EventTriggerRoyal with ids from the TownManager's
        /// RoyalEventDrawer.
        /// </summary>
        public class StringToRoyalEventIdConverter : StringToStringCollectionEntryConverter
        {
            /// <summary>
            /// Returns the list of Ids of the event available in the TownManager RoyalEventDrawer.
            /// </summary>
            protected override System.Collections.Generic.List<string> Entries =>
                new System.Collections.Generic.List<string>(TPSingleton<TownManager>.Instance.EventOwner.RoyalEventDrawer.RegularEventsAvailable.Select(royalEvent => royalEvent.Id));
        }

        /// <summary>
        /// Only the draw settings are set up here. This override does not touch the pools,
        /// RegularEventsAvailable or the deck.
        /// </summary>
        public override void Init(Framework.Save.ISerializedData drawerSave = null)
        {
            if (drawerSave == null)// no backup, from inspector input initialize 
            {
                InitDrawSettings();
            }

            if (DrawSettings.IsDrawingDisabled == false)
            {
                if (TPSingleton<TownManager>.Instance.BuildingOwner.Castle.IsBuilt)
                {
                    StartDrawing();
                }
                else
                {
                    // StartDrawing subscribes to the day notifications once the castle is
                    // constructed.
                    TPSingleton<TownManager>.Instance.BuildingOwner.Castle.OnBuildingConstruction += StartDrawing;
                }
            }
            else
            {
                EventOwner.LogWarning("The " + GetType().Name + " drawing system was entirely disabled in the RegularEventDrawSettings.");
            }
        }

        protected override void CheckDrawToday(int daysPassed)
        {
            // Returns before any counter is decremented, so days without a castle are not counted.
            if (TPSingleton<TownManager>.Instance.BuildingOwner.Castle.IsBuilt == false) { return; }

            base.CheckDrawToday(daysPassed);
        }

        protected override void DrawRegularEvent()
        {
            if (TPSingleton<TownManager>.Instance.BuildingOwner.Castle.IsBuilt == false) { return; }

            base.DrawRegularEvent();
        }

        [DevConsoleCommand("EventTriggerRoyal",
            Options = DevConsoleCommandOptions.EnableService)]
        public static void DBG_EventTriggerRoyal([StringConverter(typeof(StringToRoyalEventIdConverter))] string eventId, bool force = false)
        {
            // Null when no royal event has that id; it is passed on unchanged together with force.
            RegularEvent eventToTrigger = Array.Find(TPSingleton<TownManager>.Instance.EventOwner.RoyalEventDrawer.RegularEventsAvailable,
                royalEvent => royalEvent.Id == eventId);

            EventOwner.DBG_TriggerEvent(eventId, eventToTrigger, force);
        }
    }
}
