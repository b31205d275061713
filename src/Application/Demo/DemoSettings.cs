/*
 * Stores demo tuning as a Unity asset created from the Create menu. DemoManager reads the year
 * count from it to cap the run's end date.
 */
using UnityEngine;
using Sirenix.OdinInspector;

namespace Kingdom.Application.Demo
{
    [CreateAssetMenu(fileName = "Demo Settings", menuName = "Kingdom/Application/Demo Settings", order = 0)]
    public class DemoSettings : SerializedScriptableObject
    {
        #region Fields & Properties

        /// <summary>
        /// Years added to the current date when a sovereign is first crowned; the default is 1.
        /// </summary>
        [SerializeField, Tooltip("Number of years needed for demo to end, after the player have crowned a sovereign")]
        private int maxYearsNbAfterSovereignCrowned = 1;
        public int MaxYearsNbAfterSovereignCrowned => maxYearsNbAfterSovereignCrowned;

        #endregion
        #region Methods

        public void Init()
        {
        }

        #endregion
    }
}
