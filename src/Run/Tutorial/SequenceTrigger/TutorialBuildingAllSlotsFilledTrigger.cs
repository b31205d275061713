/*
 * Launches when a villager is added to a slot and every slot of that slot's building then holds a
 * villager, but only for configured buildings. Init turns the serialized building array into a set
 * of ids, and the slot handler checks membership against that set. TriggerInfoText lists the same
 * ids for display.
 */
using TPLib;
using TPLib.Log;
using Kingdom.Run.Building;
using Kingdom.Run.Villager;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

namespace Kingdom.Run.Tutorial.SequenceTrigger
{
    public class TutorialBuildingAllSlotsFilledTrigger : TutorialSequenceTrigger
    {
        public override string TriggerInfoText
        {
            get
            {
                // For buildings A and B the loop appends "<b>A</b>, <b>B</b>, ", and the trailing
                // separator is removed afterwards. A null entry appends an empty bold pair.
                StringBuilder stringBuilder = new StringBuilder("All slots filled in any of these buildings: ");
                if (this.buildings != null && this.buildings.Length != 0)
                {
                    string stringSeparator = ", ";
                    for (int i = 0; i < this.buildings.Length; i++)
                    {
                        stringBuilder.Append("<b>" + this.buildings[i]?.Id + "</b>" + stringSeparator);
                    }
                    // This only runs when at least one entry was appended, so the removal never
                    // cuts into the prefix text.
                    stringBuilder.Remove(stringBuilder.Length - stringSeparator.Length, stringSeparator.Length);
                }
                return stringBuilder.ToString();
            }
        }

        [Tooltip("The trigger works if any of these buildings have all of their slots filled")]
        [SerializeField] private Kingdom.Run.Building.Building[] buildings;
        /// <summary>
        /// Filled by Init and read by CheckVillagerAdded, so Init has to run before slot events
        /// arrive.
        /// </summary>
        private HashSet<string> buildingsIds;

        public override void AddListener()
        {
            BuildingSlot.OnVillagerAddedToBuildingSlot += CheckVillagerAdded;
        }

        public override void Init()
        {
            // The set is rebuilt on every Init, before base.Init runs. Null entries are skipped
            // and a repeated id is stored once.
            this.buildingsIds = new HashSet<string>();
            if (this.buildings != null && this.buildings.Length != 0)
            {
                for (int i = 0; i < this.buildings.Length; i++)
                {
                    if (this.buildings[i] != null
                        && !this.buildingsIds.Contains(this.buildings[i].Id))
                    {
                        this.buildingsIds.Add(this.buildings[i].Id);
                    }
                }
            }

            base.Init();
        }

        public override void RemoveListener()
        {
            BuildingSlot.OnVillagerAddedToBuildingSlot -= CheckVillagerAdded;
        }

        protected virtual void CheckVillagerAdded(BuildingSlot slot, Villager.Villager villager)
        {
            // With no configured buildings, a warning is logged through the tutorial manager and
            // nothing launches.
            if (this.buildings == null || this.buildings.Length == 0)
            {
                TPSingleton<TutorialManager>.Instance.LogWarning("Missing building reference in trigger TutorialBuildingAllSlotsFilledTrigger", CLogLevel.Error, appendToWarningLogger: true);
                return;
            }
            // The null-conditional avoids dereferencing a slot that has no building. Matching is
            // by Id, so any building sharing a configured Id counts.
            if (this.buildingsIds.Contains(slot.Building?.Id))
            {
                // Returns at the first empty slot. For example, a building with 3 slots and 2
                // villagers does not launch, and filling the third slot does.
                for (int i = 0; i < slot.Building.BuildingSlots.Length; i++)
                {
                    if (slot.Building.BuildingSlots[i].Villager == null)
                    {
                        return;
                    }
                }
                LaunchTrigger();
            }
        }
    }
}
