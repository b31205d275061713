/*
 * Editor-created settings asset holding the number of slots needed for attendees (0 to 20, default
 * 4) and a formula that turns how many other workers have been picked into a chance.
 */
using Kingdom.Application.Formula;
using UnityEngine;
using Formula = Kingdom.Application.Formula.Formula;

namespace Kingdom.Run.Building
{
    [CreateAssetMenu(fileName = "Building Settings", menuName = "Kingdom/Building/New Building Settings", order = 0)]
    public class BuildingGlobalSettings : Sirenix.OdinInspector.SerializedScriptableObject
    {
        [SerializeField, Range(0, 20)] int attendeeNecessarySlotsCount = 4;
        public int AttendeeNecessarySlotsCount => attendeeNecessarySlotsCount;

        [SerializeField] private Formula pickOtherWorkersFormula;
        /// <summary>
        /// The pick number is passed to the expression under the name OtherWorkerPickNb before
        /// Value is read, so Init must have prepared the formula first.
        /// </summary>
        public float GetOtherWorkersChance(int otherWorkerPickNb)
        {
            FormulaManager.FindGeneralData(pickOtherWorkersFormula.Expression, "OtherWorkerPickNb", otherWorkerPickNb);
            return (float)pickOtherWorkersFormula.Expression.Value;
        }

        public void Init()
        {
            pickOtherWorkersFormula.Init();
        }
    }
}
