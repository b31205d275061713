/*
 * Event type created from the asset menu. CreateInstance returns a fresh, empty RegularEvent
 * ScriptableObject in place of the base factory.
 */
using Framework;
using Framework.Save;
using FMODUnity;
using Kingdom.Run.Timing;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using Sirenix.OdinInspector;
using TPLib;
using TPLib.Debugging;
using TPLib.Debugging.Console;
using UnityEngine;

namespace Kingdom.Run.TownEvent
{
    [CreateAssetMenu(fileName = "Regular Event 01", menuName = "Kingdom/Event/RegularEvent", order = 0)]
    public class RegularEvent : Event
    {
        #region Class Methods

        public override Event CreateInstance()
        {
            return CreateInstance<RegularEvent>();
        }

        #endregion
    }
}
