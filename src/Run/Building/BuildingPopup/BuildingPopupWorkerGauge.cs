/*
 * Draws a worker slot's production progress as a horizontal bar, tints it by a production state,
 * and supplies the gauge's tooltip title, computation lines and emphasis text. ChangeBuildingSlot
 * moves the event subscriptions from the previous slot to the new one and then redraws at once.
 * After that, slot events drive RefreshGaugeCompletion (bar width and label), RefreshGaugeState
 * (state and colour) and RefreshOnVillagerChanged (visibility). OnDestroy removes the same
 * handlers. Awake caches the bar's rect transforms, so a completion refresh only resizes anything
 * after Awake has run.
 */
namespace Kingdom.Run.Building.BuildingPopup {
    using Kingdom.Application.Generic;
    using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
    using Kingdom.Application.Localisation;
    using System;
    using System.Collections.Generic;
    using System.Text;
    using TMPro;
    using TPLib;
    using TPLib.Localization;
    using TPLib.UI.Tooltips;
    using TPLib.UI.Tooltips.TooltipClassInterface;
    using UnityEngine;
    using UnityEngine.UI;

    public class BuildingPopupWorkerGauge :
        DynamicLocalizedMonoBehaviour,
        IGaugeDisplay,
        ITooltipTitleClient,
        ITooltipComputationClient,
        ITooltipEmphasisClient {
        /// <summary>
        /// Each event starts with an empty delegate, so it can be invoked without a null check even
        /// when nobody has subscribed.
        /// </summary>
        public event Action OnGaugeCompleted = delegate { };
        public event Action OnGaugeCompletionChanged = delegate { };
        public event Action OnRefreshTooltip = delegate { };

        #region ProductionGaugeState enum

        /// <summary>
        /// None is the default until RefreshGaugeState first runs, and RefreshGaugeColor does
        /// nothing while the state is None.
        /// </summary>
        public enum ProductionGaugeState {
            None,
            Legal,
            Illegal,
            Warning
        } // enum ProductionGaugeState

        #endregion // ProductionGaugeState enum

        public virtual bool CanRefreshGaugeColor => BuildingSlot != null && BuildingSlot.Villager != null && BuildingSlot is Run.Building.BuildingProduction.WorkerSlot && CurrentGaugeState != ProductionGaugeState.None;
        public ProductionGaugeState CurrentGaugeState { get; protected set; }

        /// <summary>
        /// Every state RefreshGaugeState can assign (Legal, Illegal, Warning) needs an entry in
        /// both dictionaries, because RefreshGaugeColor indexes them directly and a missing key
        /// throws.
        /// </summary>
        [SerializeField] protected Dictionary<ProductionGaugeState, Color> gaugeColors = new Dictionary<ProductionGaugeState, Color>();
        [SerializeField] protected Dictionary<ProductionGaugeState, Sprite> gaugeFGSprites = new Dictionary<ProductionGaugeState, Sprite>();
        [SerializeField] protected bool canShowWarningIcon = true;
        [SerializeField] protected Image productionGauge;
        [SerializeField] protected Image gaugeLine;
        /// <summary>
        /// Bar width reached when the current gauge time equals the complete time; progress scales
        /// linearly up to it.
        /// </summary>
        [SerializeField] protected int gaugeWidth = 286;
        [SerializeField] protected Image gaugeFGImage;

        [SerializeField] protected Image warningIcon;
        [SerializeField] protected TextMeshProUGUI productionTimeText;
        [SerializeField] protected TPGenericTooltipDisplayer tooltipDisplayer;

        /// <summary>
        /// Cached in Awake. gaugeLine is optional, so gaugeLineRectTransform can be null, and the
        /// completion refresh checks for that.
        /// </summary>
        protected RectTransform productionGaugeRectTransform;
        protected RectTransform gaugeLineRectTransform;

        public BuildingSlot BuildingSlot { get; protected set; }

        /// <summary>
        /// Returning early for the same slot keeps handlers from being attached twice. The old
        /// slot's handlers are removed before the new ones are added. A null newSlot only detaches
        /// and leaves the last drawn width and colour in place.
        /// </summary>
        public virtual void ChangeBuildingSlot(BuildingSlot newSlot) {
            if (newSlot == BuildingSlot) {
                return;
            }

            if (BuildingSlot != null) {
                BuildingSlot.OnGaugeTimeChanged -= RefreshGaugeCompletion;
                BuildingSlot.OnGaugeCompleted -= RefreshOnGaugeCompleted;
                BuildingSlot.OnVillagerChanged -= RefreshOnVillagerChanged;

                // The condition and need events are only hooked when the building has conditions,
                // so removal uses the same check.
                if (BuildingSlot.Building.BuildingEffects.HasConditions) {
                    BuildingSlot.Building.BuildingEffects.ProductionsEffects.ProductionConditions.OnCanProduceChanged -= RefreshGaugeState;
                    BuildingSlot.Building.BuildingUpgrades.Need.OnReduceNeedChanged -= RefreshGaugeState;
                }
            }
            if (newSlot != null) {
                newSlot.OnGaugeTimeChanged += RefreshGaugeCompletion;
                newSlot.OnGaugeCompleted += RefreshOnGaugeCompleted;
                newSlot.OnVillagerChanged += RefreshOnVillagerChanged;

                if (newSlot.Building.BuildingEffects.HasConditions) {
                    newSlot.Building.BuildingEffects.ProductionsEffects.ProductionConditions.OnCanProduceChanged += RefreshGaugeState;
                    newSlot.Building.BuildingUpgrades.Need.OnReduceNeedChanged += RefreshGaugeState;
                }
            }

            // Assigned after subscribing so that the immediate refresh below reads the new slot's
            // times and building.
            BuildingSlot = newSlot;
            if (BuildingSlot != null) {
                RefreshGaugeCompletion(BuildingSlot.CurrentGaugeTime);
                RefreshGaugeState();
            }
        } // ChangeBuildingSlot()

        /// <summary>
        /// Example: a GaugeCompleteTime of 3 gives "3 " followed by the localised days word. With
        /// no slot the label is emptied.
        /// </summary>
        public void RefreshGaugeTime() {
            productionTimeText.text = BuildingSlot != null ? BuildingSlot.GaugeCompleteTime.ToString() + " " + Localizer.Get("BuildingPopupTitle_StatTooltip_ComputationDays") : string.Empty;
        } // RefreshGaugeTime()

        /// <summary>
        /// Subclass hook for RefreshOnVillagerChanged. In this class the gauge is shown only while
        /// a villager occupies the slot.
        /// </summary>
        protected virtual bool CanDisplayOnVillagerChanged(Kingdom.Run.Villager.Villager newVillager) {
            return (newVillager != null);
        } // CanDisplayOnVillagerChanged()

        #region DynamicLocalizedMonoBehaviour

        /// <summary>
        /// The same label refresh also runs at the end of every completion refresh.
        /// </summary>
        protected override void RefreshText() {
            RefreshGaugeTime();
        } // RefreshText()

        #endregion // DynamicLocalizedMonoBehaviour

        #region MonoBehaviour

        protected override void Awake() {
            base.Awake();

            // productionGauge is required here, while gaugeLine is read with a null-conditional
            // and may be left unassigned.
            productionGaugeRectTransform = productionGauge.rectTransform;
            gaugeLineRectTransform = gaugeLine?.rectTransform;

            // Changes nothing unless a state other than None is already set.
            RefreshGaugeColor();

            // Makes this object the source the tooltip asks for its title, computation lines and
            // emphasis text.
            if (tooltipDisplayer != null) {
                tooltipDisplayer.SetTooltipClient(this);
            }
        } // Awake()

        /// <summary>
        /// Detaches every handler added in ChangeBuildingSlot from the current slot.
        /// </summary>
        protected override void OnDestroy() {
            base.OnDestroy();

            if (BuildingSlot != null) {
                BuildingSlot.OnGaugeTimeChanged -= RefreshGaugeCompletion;
                BuildingSlot.OnGaugeCompleted -= RefreshOnGaugeCompleted;
                BuildingSlot.OnVillagerChanged -= RefreshOnVillagerChanged;

                // Same condition check as when subscribing, so only handlers that were added are
                // removed.
                if (BuildingSlot.Building.BuildingEffects.HasConditions) {
                    BuildingSlot.Building.BuildingEffects.ProductionsEffects.ProductionConditions.OnCanProduceChanged -= RefreshGaugeState;
                    BuildingSlot.Building.BuildingUpgrades.Need.OnReduceNeedChanged -= RefreshGaugeState;
                }
            }
        } // OnDestroy()

        #endregion // MonoBehaviour

        #region RefreshOn...

        /// <summary>
        /// Applies the tint and foreground sprite for the current state. The warning icon is
        /// optional, and it is shown only when allowed and the state is Warning; otherwise it is
        /// hidden.
        /// </summary>
        protected void RefreshGaugeColor() {
            if (CurrentGaugeState == ProductionGaugeState.None) {
                return;
            }

            productionGauge.color = gaugeColors[CurrentGaugeState];
            gaugeFGImage.sprite = gaugeFGSprites[CurrentGaugeState];

            if (warningIcon != null) {
                warningIcon.enabled = canShowWarningIcon && CurrentGaugeState == ProductionGaugeState.Warning;
            }
        } // RefreshGaugeColor()

        /// <summary>
        /// Width is computed from the slot's own CurrentGaugeTime and GaugeCompleteTime, not from
        /// currentWorkTime. Example: 2 of 4 days with gaugeWidth 286 gives 143, and the height is
        /// kept. Listeners are notified before the label is rewritten.
        /// </summary>
        protected void RefreshGaugeCompletion(float currentWorkTime) {
            if (BuildingSlot == null) {
                return;
            }

            if (productionGaugeRectTransform != null) {
                productionGaugeRectTransform.sizeDelta = new Vector2((float)BuildingSlot.CurrentGaugeTime / (float)BuildingSlot.GaugeCompleteTime * (float)gaugeWidth, productionGaugeRectTransform.sizeDelta.y);
            }

            if (gaugeLineRectTransform != null) {
                gaugeLineRectTransform.sizeDelta = new Vector2((float)BuildingSlot.CurrentGaugeTime / (float)BuildingSlot.GaugeCompleteTime * (float)gaugeWidth, gaugeLineRectTransform.sizeDelta.y);
            }

            OnGaugeCompletionChanged();
            RefreshText();
        } // RefreshGaugeCompletion()

        /// <summary>
        /// Expects a non-null BuildingSlot. Warning takes precedence: either a castle slot with no
        /// villager, or a building with conditions whose CanProduce rejects this slot (the slot is
        /// passed as a WorkerSlot, which is null for other slot types). Otherwise an
        /// IllegalBuilding gives Illegal and anything else gives Legal. Colours are reapplied only
        /// when the state actually changes.
        /// </summary>
        public virtual void RefreshGaugeState() {
            ProductionGaugeState oldGaugeState = CurrentGaugeState;

            if ((BuildingSlot.Building is Run.Building.Castle.Castle && BuildingSlot.Villager == null) ||
                (BuildingSlot.Building.BuildingEffects.HasConditions && !BuildingSlot.Building.BuildingEffects.ProductionsEffects.ProductionConditions.CanProduce(BuildingSlot as Run.Building.BuildingProduction.WorkerSlot))) {
                CurrentGaugeState = ProductionGaugeState.Warning;
            } else if (BuildingSlot.Building is IllegalBuilding) {
                CurrentGaugeState = ProductionGaugeState.Illegal;
            } else {
                CurrentGaugeState = ProductionGaugeState.Legal;
            }

            if (CurrentGaugeState != oldGaugeState) {
                RefreshGaugeColor();
            }
        } // RefreshGaugeState()

        /// <summary>
        /// Passes the slot's completion on to this display's own listeners. It is virtual so that
        /// subclasses can react as well.
        /// </summary>
        protected virtual void RefreshOnGaugeCompleted() {
            OnGaugeCompleted();
        } // RefreshOnGaugeCompleted()

        /// <summary>
        /// Hides or shows the whole gauge object depending on CanDisplayOnVillagerChanged. Width
        /// and state are refreshed only when the gauge is shown.
        /// </summary>
        protected void RefreshOnVillagerChanged(Kingdom.Run.Villager.Villager newVillager) {
            if (BuildingSlot == null) {
                return;
            }

            bool canDisplay = CanDisplayOnVillagerChanged(newVillager);
            gameObject.SetActive(canDisplay);
            if (!canDisplay) {
                return;
            }

            RefreshGaugeCompletion(BuildingSlot?.CurrentGaugeTime ?? 0);
            RefreshGaugeState();
        } // RefreshOnVillagerChanged()

        #endregion // RefreshOn...

        #region ITooltipClient

        /// <summary>
        /// The tooltip is only offered for a worker slot that has a villager and is not locked.
        /// </summary>
        public virtual bool CanDisplayTooltip() {
            var workerSlot = BuildingSlot as Run.Building.BuildingProduction.WorkerSlot;
            if (workerSlot == null) {
                return false;
            }

            return workerSlot != null && workerSlot.Villager != null && !workerSlot.IsLocked;
        } // CanDisplayTooltip()

        /// <summary>
        /// Builds one line per computation interpreter and skips interpreters that return null.
        /// Returns null for a non-worker slot, or when the interpreter list cannot be reached.
        /// </summary>
        public virtual ImportanceString[] GetComputationDetailsTooltipTexts() {
            var workerSlot = BuildingSlot as Run.Building.BuildingProduction.WorkerSlot;
            if (workerSlot == null) {
                return null;
            }

            var tooltipTexts = new List<ImportanceString>();
            var tooltipComputationLineInterpreters = workerSlot?.Building?.BuildingEffects?.ProductionsEffects?.TooltipComputationLinesInterpreter?.TooltipComputationLineInterpreters;
            if (tooltipComputationLineInterpreters == null) {
                return null;
            }

            // The lines are marked as active only when the building is built and the slot has a
            // gauge, is unlocked and is occupied.
            bool isActivated = workerSlot.Building.IsBuilt && workerSlot.HasGauge && !workerSlot.IsLocked && workerSlot.Villager != null;

            // This is the villager's stat whose id matches the building's main characteristic. It
            // is null when the slot is empty.
            var stat = workerSlot?.Villager?.StatsOwner?.GetStatById(workerSlot.Building.BuildingProfile.BuildingMainCarac.Id);

            foreach (var tooltipComputationLineInterpreter in tooltipComputationLineInterpreters) {
                var importanceStrings = tooltipComputationLineInterpreter.Interpret(workerSlot, Vector2.zero, 0, isActivated, stat, null);
                if (importanceStrings != null) {
                    tooltipTexts.Add(importanceStrings);
                }
            }

            return tooltipTexts.ToArray();
        } // GetComputationDetailsTooltipTexts()

        /// <summary>
        /// Inserts the final time to produce into the localised duration text, wrapped in the
        /// Number style; the empty-string prefix adds nothing. Example: 2.5 days gives
        /// &lt;style="Number"&gt;2.5&lt;/style&gt; inside that text. Non-worker slots get the
        /// literal ERROR.
        /// </summary>
        public virtual string GetTotalValueTooltipText() {
            var tooltipText = new StringBuilder();

            var workerSlot = BuildingSlot as Run.Building.BuildingProduction.WorkerSlot;
            if (workerSlot != null) {
                float workDays = BuildingSlot.Building.BuildingEffects.ProductionsEffects.GetFinalTimeToProduce(workerSlot);
                tooltipText.Append(Localizer.Format("WorkerSlot_GaugeDuration", string.Format("<style=\"Number\">{0}{1}</style>", string.Empty, workDays)));
            } else {
                tooltipText.Append("ERROR");
            }

            return tooltipText.ToString();
        } // GetTotalValueTooltipText()

        public virtual string GetTitleTooltipText() {
            return Localizer.Get("WorkerSlot_GaugeTooltip_Title");
        } // GetTitleTooltipText()

        #endregion // ITooltipClient

        /// <summary>
        /// Returns the missing-resources message only when the building has production conditions
        /// that this worker slot currently fails. Otherwise, including for non-worker slots, it
        /// returns null.
        /// </summary>
        public string GetEmphasisTooltipText() {
            if (!(BuildingSlot is Run.Building.BuildingProduction.WorkerSlot)) {
                return null;
            }

            var workerSlot = (Run.Building.BuildingProduction.WorkerSlot)BuildingSlot;

            var productionConditions = workerSlot?.Building?.BuildingEffects?.ProductionsEffects?.ProductionConditions;
            if (productionConditions != null && productionConditions.HasConditions) {
                if (!workerSlot.Building.BuildingEffects.ProductionsEffects.ProductionConditions.CanProduce(workerSlot)) {
                    return Localizer.Get("BuildingNoblePopup_Tooltip_StartProdMissingResources");
                }
            }
            return null;
        } // GetEmphasisTooltipText()

        /// <summary>
        /// This gauge never supplies an emphasis icon.
        /// </summary>
        public ScaledSprite GetEmphasisTooltipIcon() {
            return null;
        }
    } // class BuildingPopupWorkerGauge
} // namespace Kingdom.Run.Building.BuildingPopup
