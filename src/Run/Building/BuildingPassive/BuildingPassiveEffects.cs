/*
 * Manages a building's passive effects. Init copies the inspector array into PassiveEffects and
 * sets each effect's back-reference before calling the effect's Init. ChangeBuilding hooks every
 * slot of the new building, so each villager change runs UpdateEffect on all effects. Enable,
 * disable and description calls work on PassiveEffects and do nothing, or return an empty string,
 * until it has been filled.
 */
using System;
using UnityEngine;

namespace Kingdom.Run.Building.BuildingPassive
{
    [Serializable]
    public class BuildingPassiveEffects
    {
        /// <summary>
        /// Serialized source list only; runtime code uses PassiveEffects, which Init leaves null
        /// when this array is null or empty.
        /// </summary>
        [SerializeField, SerializeReference]
        BuildingPassiveEffect[] passiveEffects;

        public Building Building { get; private set; }
        /// <summary>
        /// Only checks PassiveEffects, which Init fills only when at least one effect is
        /// configured.
        /// </summary>
        public bool HasPassiveEffects => PassiveEffects != null;
        public BuildingPassiveEffect[] PassiveEffects { get; set; }

        public void ChangeBuilding(Building newBuilding)
        {
            // Passing the current building again does nothing, so its slots are not hooked twice.
            if (newBuilding == Building) return;
            for (int i = 0; i < newBuilding.BuildingSlots.Length; i++)
            {
                // The villager argument is ignored; any change on any slot updates every effect.
                newBuilding.BuildingSlots[i].OnVillagerChanged += _ => UpdateEffects();
            }
            Building = newBuilding;
        }

        public void DisableEffects()
        {
            if (PassiveEffects == null) return;
            foreach (BuildingPassiveEffect bEffect in PassiveEffects)
            {
                bEffect.DisableEffect();
            }
        }

        public void EnableEffects()
        {
            if (PassiveEffects == null) return;
            foreach (BuildingPassiveEffect bEffect in PassiveEffects)
            {
                bEffect.EnableEffect();
            }
        }

        public string GetDescriptionLoca()
        {
            if (PassiveEffects == null) return string.Empty;
            string desc = string.Empty;
            for (int i = 0; i < PassiveEffects.Length; i++)
            {
                // A newline goes before every entry but the first.
                desc += i > 0 ? "\n" : string.Empty;
                desc += PassiveEffects[i].DescriptionLoca;
            }
            return desc;
        }

        public void Init()
        {
            if (passiveEffects != null && passiveEffects.Length > 0)
            {
                PassiveEffects = new BuildingPassiveEffect[passiveEffects.Length];
                for (int i = 0; i < PassiveEffects.Length; i++)
                {
                    // Copies references, so the runtime array holds the same effect instances as
                    // the serialized one.
                    PassiveEffects[i] = passiveEffects[i];
                    PassiveEffects[i].BuildingPassiveEffects = this;
                    PassiveEffects[i].Init();
                }
            }
        }

        void UpdateEffects()
        {
            if (PassiveEffects == null) return;
            for (int i = 0; i < PassiveEffects.Length; i++)
            {
                PassiveEffects[i].UpdateEffect();
            }
        }
    } 
}
