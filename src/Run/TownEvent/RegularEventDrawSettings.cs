/*
 * Inspector values that drive RegularEventDrawer's timing and odds. The delays count the days
 * reported by TimeManager, and the chances are probabilities compared with a uniform roll between
 * 0 and 1.
 */
using Framework;
using Kingdom.Run.Town;
using Sirenix.OdinInspector;
using System;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.TownEvent
{
    /// <summary>
    /// Handles all the parameters for random drawing events in inspector.
    /// </summary>
    [Serializable]
    public class RegularEventDrawSettings
    {
        public int CooldownAfterEvent => cooldownAfterEvent;

        public float CooldownChances => cooldownChances;

        public bool IsDrawingDisabled => isDrawingDisabled;

        public float DrawEventChances => drawEventChances;

        public int DrawEventDelay => drawEventDelay;

        public int DrawResetDelay => drawResetDelay;

        [SerializeField]
        private bool isDrawingDisabled;

        [SerializeField, Range(1,360)]
        private int drawEventDelay =30;

        [SerializeField]
        private int drawResetDelay = 1000;

        [SerializeField, Range(0f, 1f)]
        private float drawEventChances = 0.75f;

        [SerializeField, Range(0f, 5000f)]
        private int cooldownAfterEvent = 180;

        /// <summary>
        /// Takes the place of the draw chance during the cooldown after a drawn event. The default
        /// 0 means no roll can succeed until the cooldown ends.
        /// </summary>
        [SerializeField, Range(0f, 1f)]
        private float cooldownChances;

    }
}
