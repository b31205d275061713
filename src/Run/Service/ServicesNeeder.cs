/*
 * Adds a set of service amounts to the town once and removes them once. A flag makes repeated
 * enable or disable calls do nothing, so they never stack.
 */
using Kingdom.Application.Generic;
using Kingdom.Run.Town;
using TPLib;
using TPLib.Debugging;
using TPLib.Debugging.Console;
using TPLib.Log;
using TPLib.UI;
using UnityEngine;

namespace Kingdom.Run.Service
{
    public class ServicesNeeder
    {
        #region Fields

        /// <summary>
        /// False at creation, so DisableNeeds does nothing until EnableNeeds has run.
        /// </summary>
        private bool enable;

        #endregion

        public void DisableNeeds(QuantifiedService[] quantifiedServices, string source = "")
        {
            if (!enable) return;

            for (int i = 0; i < quantifiedServices.Length; i++)
            {
                // Subtracts the amounts as they are at this moment, so they must equal the amounts
                // added earlier for the net change to be zero.
                TPSingleton<TownManager>.Instance.ServicesOwner.ChangeServiceValue(quantifiedServices[i].Service.Id, -quantifiedServices[i].ServiceAmountWithModifier,
                    source);
            }

            enable = false;
        }

        public void EnableNeeds(QuantifiedService[] quantifiedServices, string source = "")
        {
            if (enable) return;

            for (int i = 0; i < quantifiedServices.Length; i++)
            {
                // An amount of 5 adds 5 to that service under the given source label.
                TPSingleton<TownManager>.Instance.ServicesOwner.ChangeServiceValue(quantifiedServices[i].Service.Id, quantifiedServices[i].ServiceAmountWithModifier,
                    source);
            }

            enable = true;
        }
    }
}
