/*
 * Tooltip client with fixed content that also follows a button's interactable state. Init reads
 * the current state and subscribes to changes. Each change is stored and triggers a tooltip
 * refresh, and CanDisplayTooltip adds that state to the base check, so a non-interactable button
 * gives no tooltip.
 */
using System;

using TPLib.Localization;
using UnityEngine;

using Framework.UI;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces.Constants;

namespace Kingdom.Application.Generic.Tooltip.GenericTooltipSystem
{
    /// <summary>
    /// Constant implementation of the dependant tooltip client 
    /// </summary>
    [Serializable]
    public class ConstantSelectableTitleDescTooltipClient : ConstantMinimalisticTooltipClient, ISelectableDependantTooltipUtils
    {
        [SerializeField]
        private BetterButton selectable;

        public BetterButton Selectable => selectable;
        
        
        public override bool CanDisplayTooltip()
        {
            return base.CanDisplayTooltip() && IsSelectableInteractable();
        }

        public bool IsSelectableInteractable()
        {
            return isInteractable;
        }

        /// <summary>
        /// Starts true, so display is allowed before Init has read the button's real state.
        /// </summary>
        bool isInteractable = true;

        /// <summary>
        /// Selectable must be assigned before this runs, because it is read and subscribed to here.
        /// </summary>
        public override void Init()
        {
            base.Init();

            isInteractable = Selectable.IsInteractable();
            selectable.OnInteractableChanged += OnInteractableChanged;
        }

        private void OnInteractableChanged(bool state)
        {
            isInteractable = state;
            TriggerRefreshTooltip();
        }
    }
}
