/*
 * Met when at least one serialized pair has a completed sequence and the UI building popup is open
 * on a building with that pair's building Id. The popup state is shared by all pairs, so the loop
 * looks for a completed sequence whose paired building matches the open popup.
 */
using TPLib;
using Kingdom.Application.Generic;
using Kingdom.Run.Building.BuildingPopup;
using UnityEngine;
using Kingdom.Run.Building;

namespace Kingdom.Run.Tutorial.TutorialCondition
{
    public class TutorialSequenceCompletedAndBuildingOpenedCondition : TutorialCondition
    {
        [Tooltip("The condition is met if at least one of the entries has a complete sequence, and a building opened in building popup.")]
        [SerializeField] private TutorialSequenceAndBuilding[] sequenceAndBuildings;

        public override bool IsConditionMet()
        {
            // No pairs, or no UI linker, means not met.
            if (sequenceAndBuildings == null
                || sequenceAndBuildings.Length == 0
                || !TPSingleton<UILinker>.Exist())
            {
                return false;
            }
            TutorialSequenceAndBuilding sequenceAndBuilding;
            for (int i = 0; i < sequenceAndBuildings.Length; i++)
            {
                sequenceAndBuilding = sequenceAndBuildings[i];
                // Pairs with a null sequence or building are skipped, and IsOpened is checked
                // before LinkedBuilding.Id is read. For example, with pairs (S1 complete, X) and
                // (S2 active, Y) and the popup open on Y, the first fails on Id and the second on
                // state, so the result is false.
                if (sequenceAndBuilding.Sequence != null
                    && sequenceAndBuilding.Building != null
                    && sequenceAndBuilding.Sequence.CurrentState == SequenceState.Complete
                    && TPSingleton<UILinker>.Instance.BuildingPopup.IsOpened
                    && TPSingleton<UILinker>.Instance.BuildingPopup.LinkedBuilding.Id == sequenceAndBuilding.Building.Id)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Serialized holder pairing a sequence with a building, exposed through read-only
        /// properties.
        /// </summary>
        public class TutorialSequenceAndBuilding
        {
            public TutorialSequence Sequence => sequence;
            
            public Building.Building Building => building;
            
            [SerializeField] private TutorialSequence sequence;

            [SerializeField] private Building.Building building;
        }
    }
}
