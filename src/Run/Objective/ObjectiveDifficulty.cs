/*
 * Holds the data for one objective difficulty level: an id, a level number and the prestige amount
 * that Objective.CheckObjectiveCompleted grants when an objective of this difficulty is completed.
 */
using UnityEngine;
using Sirenix.OdinInspector;
namespace Kingdom.Run.Objective
{
    [CreateAssetMenu(fileName = "Objective Difficulty 01", menuName = "Kingdom/Objective/New Objective Difficulty", order = 0)]
    public class ObjectiveDifficulty : SerializedScriptableObject
    {
        [SerializeField]
        private string id = string.Empty;
        [SerializeField]
        private int level;
        [SerializeField]
        private int prestigeAmountReward;

        #region Getters/Setters

        public string Id => this.id;
        public int Level => this.level;
        public int PrestigeAmountReward => this.prestigeAmountReward;

        #endregion
    }
}
