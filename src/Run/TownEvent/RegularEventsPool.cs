/*
 * A named group of regular events. The drawer deals each pool into its deck as a whole and deals
 * it in again once none of its events remain there.
 */
using Sirenix.OdinInspector;
using System;
using UnityEngine;

namespace Kingdom.Run.TownEvent
{
    [Serializable]
    public class RegularEventsPool
    {
        #region Properties

        public RegularEvent[] PoolEvents => poolEvents;

        public string Name => name;

        #endregion

        #region Inspector Fields

        [SerializeField]
        private string name;

        [SerializeField]
        private RegularEvent[] poolEvents;

        #endregion

    }
}
