/*
 * Shows a noble building's production gauge. The bar width follows progress, a text gives the
 * remaining time, and a warning icon appears when the building is neither producing nor able to
 * start. ChangeBuilding moves the gauge, completion and condition event subscriptions from the old
 * building to the new one, then syncs the display at once. Later progress arrives through
 * OnGaugeTimeChanged. The component also acts as a tooltip client that lists how the production
 * time is computed. OnGaugeCompletionChanged and OnGaugeCompleted pass progress and completion on
 * to other listeners.
 */
using System;
using System.Collections.Generic;
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Application.Localisation;
using Kingdom.Run.Building.BuildingPopup.Tooltip;
using TMPro;
using TPLib;
using TPLib.Localization;
using TPLib.UI.Tooltips;
using TooltipClassInterface = TPLib.UI.Tooltips.TooltipClassInterface;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.Building.BuildingPopup
{
    public class BuildingPopupNobleGauge : DynamicLocalizedMonoBehaviour, IGaugeDisplay, TooltipClassInterface.ITooltipTitleClient, TooltipClassInterface.ITooltipClient, ITooltipValueClient, ITooltipComputationClient
    {
        #region Properties
        public NobleBuilding LinkedBuilding { get; protected set; }
        #endregion

        #region Events
        /// <summary>
        /// Relayed from the linked building's own completion event through RefreshOnGaugeCompleted.
        /// </summary>
        public event Action OnGaugeCompleted = delegate { };
        public event Action OnGaugeCompletionChanged = delegate { };
        public event Action OnRefreshTooltip = delegate { };
        #endregion

        #region Serialized fields
        [SerializeField]
        Image productionGauge;
        [SerializeField]
        Image warningIcon;
        /// <summary>
        /// When false, the warning icon stays hidden whatever the production state.
        /// </summary>
        [SerializeField]
        bool canShowWarningIcon = true;
        [SerializeField]
        Image gaugeLine;
        [SerializeField]
		TextMeshProUGUI productionTimeText;
		/// <summary>
		/// Width of the bar at full progress. Partial progress scales it linearly.
		/// </summary>
		[SerializeField]
		int gaugeWidth = 286;
        [SerializeField]
        TPGenericTooltipDisplayer tooltipDisplayer;
        #endregion

        #region Private fields
        RectTransform productionGaugeRectTransform;
        RectTransform gaugeLineRectTransform;
        #endregion

        #region Methods
        public virtual void ChangeBuilding(NobleBuilding newBuilding)
        {
            if (newBuilding == LinkedBuilding)
                return;

            // remove from control
            if (LinkedBuilding != null)
            {
                LinkedBuilding.OnGaugeTimeChanged -= RefreshGaugeCompletion;
                LinkedBuilding.OnGaugeCompleted -= RefreshOnGaugeCompleted;

                // Condition and need events are subscribed only when the building has conditions,
                // so they are removed under the same check.
                if (LinkedBuilding.BuildingEffects.HasConditions)
				{
                    LinkedBuilding.BuildingEffects.ProductionsEffects.ProductionConditions.OnCanProduceChanged -= RefreshWarning;
                    LinkedBuilding.BuildingUpgrades.Need.OnReduceNeedChanged -= RefreshWarning;
                }
            }

            // add to control
            if (newBuilding != null)
            {
                newBuilding.OnGaugeTimeChanged += RefreshGaugeCompletion;
                newBuilding.OnGaugeCompleted += RefreshOnGaugeCompleted;
                if (newBuilding.BuildingEffects.HasConditions)
				{
                    newBuilding.BuildingEffects.ProductionsEffects.ProductionConditions.OnCanProduceChanged += RefreshWarning;
                    newBuilding.BuildingUpgrades.Need.OnReduceNeedChanged += RefreshWarning;
                }
            }

            LinkedBuilding = newBuilding;
            // Syncs the bar and the warning right away instead of waiting for the building's next
            // gauge event.
            if (LinkedBuilding != null)
            {
                RefreshGaugeCompletion(LinkedBuilding.CurrentGaugeTime);
                RefreshWarning();
            }
        }

        public void RefreshGaugeTime()
        {
            // Shows the remaining time rounded down. Example: a complete time of 12 and a current
            // time of 3.4 leave 8.6, which is shown as 8. With no building linked, the text is
            // empty.
            productionTimeText.text = LinkedBuilding != null ? Localizer.Format("WorkerSlot_GaugeDuration", Mathf.FloorToInt(LinkedBuilding.GaugeCompleteTime - LinkedBuilding.CurrentGaugeTime)) : string.Empty;
        }

        protected override void RefreshText()
        {
            RefreshGaugeTime();
        }

        protected override void Awake()
        {
            base.Awake();

            productionGaugeRectTransform = productionGauge.rectTransform;
            // With no gauge line assigned, this stays null, and RefreshGaugeCompletion then skips
            // the line.
            gaugeLineRectTransform = gaugeLine?.rectTransform;
            if (tooltipDisplayer != null)
                tooltipDisplayer.SetTooltipClient(this, true);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (LinkedBuilding != null)
            {
                LinkedBuilding.OnGaugeTimeChanged -= RefreshGaugeCompletion;
                if (LinkedBuilding.BuildingEffects.HasConditions)
                {
                    LinkedBuilding.BuildingEffects.ProductionsEffects.ProductionConditions.OnCanProduceChanged -= RefreshWarning;
                    LinkedBuilding.BuildingUpgrades.Need.OnReduceNeedChanged -= RefreshWarning;
                }
            }
        }

        protected void RefreshGaugeCompletion(float currentWorkTime)
        {
            if (LinkedBuilding == null)
                return;

            if (productionGaugeRectTransform != null)
            { 
                // Width is current / complete × gaugeWidth, with the cast forcing fractional
                // division. Example: 3 of 12 with width 286 gives 71.5.
                productionGaugeRectTransform.sizeDelta = new Vector2((float)LinkedBuilding.CurrentGaugeTime / LinkedBuilding.GaugeCompleteTime * gaugeWidth, productionGaugeRectTransform.sizeDelta.y);
            }

            if (gaugeLineRectTransform != null)
            {
                gaugeLineRectTransform.sizeDelta = new Vector2((float)LinkedBuilding.CurrentGaugeTime / LinkedBuilding.GaugeCompleteTime * gaugeWidth, gaugeLineRectTransform.sizeDelta.y);
            }
            // Raised after both widths are set, then the remaining-time text is refreshed.
            OnGaugeCompletionChanged();
            RefreshText();
        }

        protected virtual void RefreshOnGaugeCompleted()
        {
            OnGaugeCompleted();
        }

        protected virtual void RefreshWarning()
        {
            if (warningIcon != null)
                warningIcon.enabled = canShowWarningIcon && !LinkedBuilding.IsProducing && !LinkedBuilding.CanStartProduction(out _);
        }

        #endregion

        #region Tooltip Methods
        /// <summary>
        /// The tooltip needs a villager in the building's used worker slot.
        /// </summary>
        public bool CanDisplayTooltip() => LinkedBuilding != null && LinkedBuilding.UsedWorkerSlot.Villager != null;

        public ImportanceString[] GetComputationDetailsTooltipTexts()
        {
            var result = new List<ImportanceString>();
            // Returns null when any link in the chain down to the line interpreters is missing.
            var interpreters = LinkedBuilding.UsedWorkerSlot?.Building?.BuildingEffects?.ProductionsEffects?.TooltipComputationLinesInterpreter?.TooltipComputationLineInterpreters;
            if (interpreters == null)
                return null;
            // Full details are requested only when the slot's building is built and the slot has a
            // gauge, is unlocked and holds a villager.
            var showAllDetails = LinkedBuilding.UsedWorkerSlot.Building.IsBuilt && LinkedBuilding.UsedWorkerSlot.HasGauge && !LinkedBuilding.UsedWorkerSlot.IsLocked && LinkedBuilding.UsedWorkerSlot.Villager != null;
            for (int i = 0; i < interpreters.Length; i++)
            {
                var res = interpreters[i].Interpret( LinkedBuilding.UsedWorkerSlot, Vector2.zero, 0, showAllDetails, LinkedBuilding.UsedWorkerSlot.Building.BuildingProfile.BuildingMainCarac, null);
                // Interpreters that return null add no line.
                if (res != null)
                {
                    result.Add(res);
                }
            }
            return result.ToArray();
        }

        public string GetTotalValueTooltipText()
        {
            var timeToProduce = LinkedBuilding.BuildingEffects.ProductionsEffects.GetFinalTimeToProduce(LinkedBuilding.UsedWorkerSlot);
            // The time is wrapped in the "Number" style tag, with an empty prefix, before it goes
            // into the localized format. Example: 8 becomes <style="Number">8</style>.
            return Localizer.Format("WorkerSlot_GaugeDuration", string.Format("<style=\"Number\">{0}{1}</style>", string.Empty, timeToProduce));
        }

        public string GetTitleTooltipText()
        {
            return Localizer.Get("WorkerSlot_GaugeTooltip_Title");
        }
        #endregion
    }
}
