/*
 * Trait view that keeps an unlock button interactable only while its linked trait is not yet
 * Visible. It refreshes whenever the town's dating debug display is toggled, subscribing in Start
 * and unsubscribing in OnDestroy.
 */
using System;
using Kingdom.Application.Generic;
using Kingdom.Run.Timing;
using Kingdom.Run.Town;
using TPLib;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.Villager.Trait.Display
{
    public class TraitButtonDisplay: TraitDisplay, IUnlockableDisplay
    {
        [SerializeField] private Button unlockButton;
        /// <summary>
        /// The empty lambda means the event always has a handler, so it can be invoked without a
        /// null check.
        /// </summary>
        public event Action<bool> OnTryUnlockSucceed = _ => { };

        public void OnUnlockClick()
        {
            if (LinkedTrait == null)
            {
                return;
            }
        }

        public override void Refresh()
        {
            // Without a linked trait, the button keeps whatever interactable state it already had.
            if (LinkedTrait == null)
            {
                return;
            }

            if (unlockButton != null)
            {
                unlockButton.interactable = !LinkedTrait.Visible;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Exist guards against the TownManager singleton no longer being present when this
            // view is destroyed.
            if (TPSingleton<TownManager>.Exist())
            {
                TPSingleton<TownManager>.Instance.DatingOwner.OnShowDebugChanged -= Refresh;
            }
        }

        private void Start()
        {
            TPSingleton<TownManager>.Instance.DatingOwner.OnShowDebugChanged += Refresh;
        }
    }
}
