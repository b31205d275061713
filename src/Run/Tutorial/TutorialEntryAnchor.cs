/*
 * Chooses which on-screen display a tutorial box attaches to. Displays register at runtime through
 * AddAnchorDisplay and RemoveAnchorDisplay. GetMatchingAnchorDisplay sorts them by descending
 * Priority and returns the first one that passes the anchor's conditions. Otherwise it defers to
 * the fallback anchor, and it logs and returns null when there is none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FMODUnity;
using Framework;
using Kingdom.Application.Generic.ScriptableData;
using Kingdom.Run.Town;
using Kingdom.Run.Tutorial.Display;
using Sirenix.OdinInspector;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Tutorial
{
    [CreateAssetMenu(fileName = "Tutorial Entry Anchor 01", menuName = "Kingdom/Tutorial/New Tutorial Entry Anchor")]
    public class TutorialEntryAnchor : SerializedScriptableObject, IIdentifiableScriptableObject
    {
        [SerializeField] private string id;
        [SerializeField] private TutorialEntryAnchorConditions anchorConditions;
        [SerializeField] [Tooltip("Only used when conditions are defined, this anchor will be used if no anchor display matches the defined conditions.")]
        private TutorialEntryAnchor anchorFallback;

        /// <summary>
        /// Runtime registry of displays, emptied by Reset; adding a display already present is
        /// ignored.
        /// </summary>
        private List<TutorialBoxAnchorDisplay> anchorDisplays = new List<TutorialBoxAnchorDisplay>();

        /// <summary>
        /// Cleared whenever a display is added and on Reset; removal keeps the order, so it leaves
        /// the flag as is.
        /// </summary>
        private bool anchorDisplaysSorted;

        public string IdentifierId => id;
        public bool IdentifierIdVisible => true;

        public void Reset()
        {
            anchorDisplays.Clear();
            anchorDisplaysSorted = false;
        }

        public void AddAnchorDisplay(TutorialBoxAnchorDisplay anchorDisplay)
        {
            if (!anchorDisplays.Contains(anchorDisplay))
            {
                anchorDisplays.Add(anchorDisplay);
                anchorDisplaysSorted = false;
            }
        }

        /// <summary>
        /// Example: displays with priorities 1, 5 and 3 are tried as 5, 3, 1; if 5 fails the
        /// conditions and 3 passes, 3 is returned. An empty list goes straight to the fallback.
        /// </summary>
        public TutorialBoxAnchorDisplay GetMatchingAnchorDisplay(TutorialEntry tutorialEntry)
        {
            if (anchorDisplays != null && anchorDisplays.Count > 0)
            {
                // Sorting runs once and is cached until another display is added.
                SortAnchorDisplaysByPriority();
                for (var aD = 0; aD < anchorDisplays.Count; aD++)
                {
                    if (IsMatchingAnchorRequirement(tutorialEntry, anchorDisplays[aD]))
                    {
                        return anchorDisplays[aD];
                    }
                }
            }

            // The fallback runs its own sort, conditions and fallback chain, and its result, null
            // included, is returned as is.
            if (anchorFallback != null)
            {
                return anchorFallback.GetMatchingAnchorDisplay(tutorialEntry);
            }
            
            TPSingleton<TutorialManager>.Instance.TutorialSequencesOwner.Log("Tutorial anchor " + name + " didn't find a matching anchor display for entry "
                                                                             + tutorialEntry?.Id + " and hasn't any anchor fallback linked !");

            return null;
        }

        public void RemoveAnchorDisplay(TutorialBoxAnchorDisplay anchorDisplay)
        {
            if (anchorDisplays.Contains(anchorDisplay))
            {
                anchorDisplays.Remove(anchorDisplay);
            }
        }

        /// <summary>
        /// With no conditions every display matches, so the highest-priority display wins and the
        /// fallback is reached only when no display is registered.
        /// </summary>
        protected virtual bool IsMatchingAnchorRequirement(TutorialEntry tutorialEntry, TutorialBoxAnchorDisplay anchorDisplay)
        {
            if (anchorConditions == null)
            {
                return true;
            }

            return anchorConditions.AreMatchingAnchorDisplay(tutorialEntry, anchorDisplay);
        }

        protected void SortAnchorDisplaysByPriority()
        {
            // OrderByDescending keeps insertion order between equal priorities, and the list is
            // replaced rather than sorted in place.
            if (anchorDisplays != null && anchorDisplays.Count > 1 && !anchorDisplaysSorted)
            {
                anchorDisplays =
                    anchorDisplays.OrderByDescending(aDisplay => aDisplay.Priority).ToList();
                anchorDisplaysSorted = true;
            }
        }
    }
}
