/*
 * Shows a resource's maximum stock and briefly punches the scale of a UI element when that maximum
 * changes. The label is refreshed from the OnMaxStockChanged event and from the general refresh
 * path. The previous value and resource id are remembered so the punch plays only on a real change
 * of the same resource, not when the display switches to another resource.
 */
using DG.Tweening;
using Kingdom.Run.Resource.Display.ResourceDisplays.Interfaces;
using TMPro;
using UnityEngine;

namespace Kingdom.Run.Resource.Display.ResourceDisplays
{
    public class ResourceStockDisplay : ResourceDisplay, IResourceMaxStockChangedListener
    {
        [SerializeField, Range(0,2)]
        private float punchStrength = 0.3f;
        [SerializeField, Range(0, 3)]
        private float punchDuration = 0.5f;
        [SerializeField]
        private RectTransform rectToPunch;
        [SerializeField]
        private TextMeshProUGUI valueText;

        /// <summary>
        /// Last shown maximum. Compared with the next value to decide whether to punch.
        /// </summary>
        private float previousValue;
        /// <summary>
        /// Cleared on each resource switch, so the first refresh after a switch never punches.
        /// </summary>
        private string previousRefreshedResourceId;

        private Tween punchTween;

        public void RefreshOnMaxStockChanged(int value)
        {
            if (!CheckCanRefreshOrDirty())
            {
                return;
            }

            valueText.text = string.Format("{0}", value);
            // For example, going from 50 to 60 on the same resource punches, while showing 30
            // right after switching to another resource does not.
            if (this.previousValue != value && this.previousRefreshedResourceId == LinkedResource.Id)
            {
                if (this.punchTween != null)
                {
                    // The running punch is killed and the scale reset before a new punch.
                    // Otherwise a punch would start from an already distorted scale and drift.
                    punchTween.Kill();
                    this.rectToPunch.localScale = Vector3.one;
                }
                // DOTween punch with vibrato 2 and elasticity 0.2. The null-conditional leaves
                // punchTween null when no rect is assigned.
                this.punchTween = this.rectToPunch?.DOPunchScale(Vector3.one * punchStrength, this.punchDuration, 2, 0.2f);
            }
            this.previousValue = value;
            this.previousRefreshedResourceId = this.LinkedResource.Id;

            LogRefresh();
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (punchTween != null)
            {
                punchTween.Kill();
            }
        }

        protected override void RegisterEvents(Resource newResource)
        {
            base.RegisterEvents(newResource);
            newResource.OnMaxStockChanged += RefreshOnMaxStockChanged;
        }
        protected override void TriggerEventsOnRefresh()
        {
            base.TriggerEventsOnRefresh();
            if (!CanRefresh)
            {
                return;
            }
            RefreshOnMaxStockChanged(LinkedResource.CurrentMaxStock);
        }

        protected override bool TrySwitchLinkedResource(Resource newResource)
        {
            // Cleared before the base switch runs, so a refresh during the switch already sees the
            // reset id.
            this.previousRefreshedResourceId = string.Empty;
            return base.TrySwitchLinkedResource(newResource);
        }

        protected override void UnregisterEvents()
        {
            if (LinkedResource == null)
            {
                return;
            }
            LinkedResource.OnMaxStockChanged -= RefreshOnMaxStockChanged;
        }

    }
}
