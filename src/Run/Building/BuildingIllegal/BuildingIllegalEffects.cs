/*
 * Holds a building's illegal effects, set in the inspector and kept as their own concrete types
 * through SerializeReference, together with the base time in days before they trigger. It joins
 * their descriptions, runs each effect's Init and triggers all of them in array order.
 */
using System;
using UnityEngine;

namespace Kingdom.Run.Building.BuildingIllegal
{
    [Serializable]
    public class BuildingIllegalEffects
    {
        [SerializeField, SerializeReference] BuildingIllegalEffect[] illegalEffects;
        /// <summary>
        /// Base time in days, limited in the inspector to 1 through 1100, with a default of 30.
        /// </summary>
        [SerializeField, Tooltip("This is the basic time (no bonuses included) needed to trigger the production effects in days."), Range(1, 1100)] int timeBaseIllegal = 30;

        public bool HasIllegalEffects => illegalEffects != null && IllegalEffects.Length > 0;
        public BuildingIllegalEffect[] IllegalEffects => illegalEffects;
        public int TimeBaseIllegal => timeBaseIllegal;

        public string GetDescriptionLoca()
        {
            string desc = string.Empty;
            if (HasIllegalEffects)
            {
                for (int i = 0; i < IllegalEffects.Length; i++)
                {
                    // A newline goes before every entry after the first, so three effects give A,
                    // newline, B, newline, C.
                    if (i > 0 || desc != string.Empty)
                    {
                        desc += "\n";
                    }
                    desc += IllegalEffects[i].DescriptionLoca;
                }
            }
            return desc;
        }

        public void Init()
        {
            if (HasIllegalEffects)
            {
                foreach (BuildingIllegalEffect illegalEffect in IllegalEffects)
                {
                    illegalEffect.Init();
                }
            }
        }

        public void TriggerIllegalEffects()
        {
            // Unlike Init and GetDescriptionLoca, this loop does not check HasIllegalEffects, so
            // the array must be set before it is called.
            foreach (BuildingIllegalEffect illegalEffect in IllegalEffects)
            {
                illegalEffect.TriggerEffect();
            }
        }
    }
}
