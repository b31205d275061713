/*
 * Shows a resource's current amount. It can colour the text by whether the resource is produced,
 * styles a second label as Negative at full or empty stock, and punches the scale when the amount
 * changes. It listens to value, produced, max-stock and production events of the linked resource,
 * and TriggerEventsOnRefresh replays all four handlers after a refresh. The previous value and
 * resource id control the punch, so switching resources never animates.
 */
using DG.Tweening;
using Kingdom.Run.Misc;
using Kingdom.Run.Resource.Display.ResourceDisplays.Interfaces;
using TMPro;
using UnityEngine;

namespace Kingdom.Run.Resource.Display.ResourceDisplays
{
    public class ResourceValueDisplay : ResourceDisplay, IResourceValueChangedListener, IResourceProducedListener, IResourceMaxStockChangedListener,
        IResourceProductionChangedListener
    {
        [SerializeField, Range(0, 2)]
        private float punchStrength = 0.3f;
        [SerializeField, Range(0, 3)]
        private float punchDuration = 0.5f;
        /// <summary>
        /// When false, the produced and production handlers leave the text colour unchanged.
        /// </summary>
        [SerializeField]
        private bool adaptOnProducedChanged;
        [SerializeField]
        private Color notProducedColor;
        [SerializeField]
        private Color producedColor;
        [SerializeField]
        private RectTransform rectToPunch;
        [SerializeField]
        private TextMeshProUGUI valueText;
        [SerializeField]
        private ColoredTextMeshProUGUI coloredValueText;

        /// <summary>
        /// Cleared on each switch, so the first value shown for a new resource does not punch.
        /// </summary>
        private string previousRefreshedResourceId;
        private float previousValue;

        private Tween punchTween;

        #region Getters / Setters

        protected bool AdaptOnProducedChanged => adaptOnProducedChanged;
        protected TextMeshProUGUI ValueText => valueText;

        #endregion

        #region Refresh Methods

        public void RefreshOnProducedChanged(bool produced)
        {
            if (adaptOnProducedChanged)
            {
                if (!CheckCanRefreshOrDirty())
                {
                    return;
                }
                // The produced colour applies if the flag is set or the resource has any
                // production, so a resource with production keeps that colour while the flag is
                // false.
                this.valueText.color = produced || this.LinkedResource.ResourceProduction.HasProduction() ? producedColor : notProducedColor;
                LogRefresh();
            }
        }

        public void RefreshOnMaxStockChanged(int value)
        {
            // The incoming maximum is ignored. The current value is shown again, because the
            // Negative style depends on the maximum stock.
            RefreshOnResourceValueChanged(LinkedResource.CurrentValue);
        }

        public void RefreshOnProductionChanged()
        {
            // Unlike RefreshOnProducedChanged, this handler checks valueText for null first.
            if (valueText == null)
            {
                return;
            }
            if (!adaptOnProducedChanged)
            {
                return;
            }
            if (!CheckCanRefreshOrDirty())
            {
                return;
            }

            valueText.color = LinkedResource.IsProduced || LinkedResource.ResourceProduction.HasProduction() ? producedColor : notProducedColor;
            LogRefresh();
        }

        public void RefreshOnResourceValueChanged(int value)
        {
            if (!CheckCanRefreshOrDirty())
            {
                return;
            }

            if (valueText != null)
            {
                valueText.text = string.Format("{0}", value);
            }
            if (this.coloredValueText != null)
            {
                // Negative when the value equals the maximum or is at most zero. For example, 100
                // of 100 and 0 are Negative, while 40 of 100 is Normal.
                coloredValueText.UpdateAll(value.ToString(), value == this.LinkedResource.CurrentMaxStock || value <= 0 ? "Negative" : "Normal");
            }
            // Same punch rule as the stock display: only a changed value on the same resource
            // animates.
            if (this.previousValue != value && this.previousRefreshedResourceId == LinkedResource.Id)
            {
                if (this.punchTween != null)
                {
                    punchTween.Kill();
                    this.rectToPunch.localScale = Vector3.one;
                }
                // DOTween punch with vibrato 2 and elasticity 0.2. No tween is created when
                // rectToPunch is unset.
                this.punchTween = this.rectToPunch?.DOPunchScale(Vector3.one * punchStrength, this.punchDuration, 2, 0.2f);
            }
            this.previousValue = value;
            this.previousRefreshedResourceId = this.LinkedResource.Id;
            LogRefresh();
        }

        #endregion

        #region Monobehaviours Callbacks
        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (punchTween != null)
            {
                punchTween.Kill();
            }
        }

        #endregion

        #region Switch Methods
        protected override void RegisterEvents(Resource newResource)
        {
            base.RegisterEvents(newResource);
            newResource.OnValueChanged += RefreshOnResourceValueChanged;
            newResource.OnProducedChanged += RefreshOnProducedChanged;
            newResource.OnMaxStockChanged += RefreshOnMaxStockChanged;
            newResource.OnProductionChanged += RefreshOnProductionChanged;
        }

        protected override bool TrySwitchLinkedResource(Resource newResource)
        {
            // Cleared before the base switch, so refreshes made during the switch do not punch.
            this.previousRefreshedResourceId = string.Empty;
            return base.TrySwitchLinkedResource(newResource);
        }

        protected override void TriggerEventsOnRefresh()
        {
            base.TriggerEventsOnRefresh();
            if (!CanRefresh)
            {
                return;
            }
            RefreshOnResourceValueChanged(LinkedResource.CurrentValue);
            RefreshOnProducedChanged(LinkedResource.IsProduced);
            // This shows the same value a second time. previousValue already matches, so no second
            // punch plays.
            RefreshOnMaxStockChanged(LinkedResource.CurrentMaxStock);
            RefreshOnProductionChanged();
        }

        protected override void UnregisterEvents()
        {
            if (LinkedResource == null)
            {
                return;
            }
            LinkedResource.OnValueChanged -= RefreshOnResourceValueChanged;
            LinkedResource.OnProducedChanged -= RefreshOnProducedChanged;
            LinkedResource.OnMaxStockChanged -= RefreshOnMaxStockChanged;
            LinkedResource.OnProductionChanged -= RefreshOnProductionChanged;
        }

        #endregion
    }
}
