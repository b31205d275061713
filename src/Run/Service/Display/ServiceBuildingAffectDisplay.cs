/*
 * Overlays one building's contribution on a service bar. Each time the linked bar raises
 * OnBarChanged, Refresh places a min marker at the bar's current fill and a max marker and
 * indicator fill at the value shifted by this building's source amount, then stretches a hover
 * area between them. The object is also its own tooltip client: the title comes from the service
 * name and the description from the building's unlocked worker slots. The bar subscription is
 * swapped in ChangeServiceBar and dropped in OnDestroy. The day-change subscription follows the
 * tooltip client's set and remove calls.
 */
using System;
using System.Linq;
using System.Text;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Run.Building;
using Kingdom.Run.Building.BuildingProduction;
using Kingdom.Run.Timing;
using TPLib;
using TPLib.Localization;
using TPLib.UI.Tooltips;
using TPLib.UI.Tooltips.TooltipClassInterface;
using UnityEngine;

namespace Kingdom.Run.Service.Display
{
    public class ServiceBuildingAffectDisplay : MonoBehaviour, ITooltipTitleClient, ITooltipClient, ITooltipDescriptionClient, IClientUtilsSetter, IClientUtilsRemoteEvent
    {
        /// <summary>
        /// Starts as an empty delegate, so invoking it never finds no subscribers.
        /// </summary>
        public event Action OnRefreshTooltip = () => { };

        [SerializeField] private Service refService;
        [SerializeField] private RectTransform trucHachure;
        [SerializeField] private UnityEngine.UI.Image indicatorGauge;
        [SerializeField] private RectTransform minGaugeBar;
        [SerializeField] private RectTransform maxGaugeBar;

        [SerializeField] private TPGenericTooltipDisplayer tooltipDisplayer;
        [SerializeField] private RectTransform tooltipDisplayerParent;

        private RectTransform rectTransform;
        public RectTransform RectTransform => rectTransform ?? (rectTransform = GetComponent<RectTransform>());

        public Kingdom.Run.Building.Building LinkedBuilding { get; set; }
        public BuildingServiceBarDisplay LinkedServiceBar { get; set; }

        /// <summary>
        /// Only stores the building; nothing redraws until the bar next raises OnBarChanged.
        /// </summary>
        public void ChangeBuilding(Kingdom.Run.Building.Building newBuilding)
        {
            LinkedBuilding = newBuilding;
        }

        public void ChangeServiceBar(BuildingServiceBarDisplay newServiceBar)
        {
            // Returning on the same bar avoids subscribing Refresh twice.
            if (newServiceBar == LinkedServiceBar)
                return;

            if (LinkedServiceBar != null)
            {
                LinkedServiceBar.OnBarChanged -= Refresh;
            }

            LinkedServiceBar = newServiceBar;

            if (LinkedServiceBar != null)
            {
                LinkedServiceBar.OnBarChanged += Refresh;
            }
        }

        private void OnDestroy()
        {
            if (LinkedServiceBar != null)
            {
                LinkedServiceBar.OnBarChanged -= Refresh;
            }
        }

        private void Refresh()
        {
            var barWidth = LinkedServiceBar.BarImageRectTransform.sizeDelta.x;
            var service = LinkedServiceBar.LinkedService;

            // Stops when this building's service effect does not target the bar's service, leaving
            // the overlay as it was.
            if (LinkedBuilding.BuildingEffects.ProductionsEffects.ServiceModification.ServiceEffect.GetTargetedServices().FirstOrDefault(x => x.Id == service.Id) == null)
                return;

            if (LinkedServiceBar.LinkedService.HasSource(LinkedBuilding.NameLocaKey))
            {
                var sourceAmount = LinkedServiceBar.LinkedService.GetSourceAmount(LinkedBuilding.NameLocaKey);
                // Both branches put the indicator at FinalValue plus the magnitude of the source
                // amount, as a share of Boundary: FinalValue 40, amount -10 and Boundary 100 give
                // fill 0.5.
                if (sourceAmount < 0)
                {
                    indicatorGauge.fillAmount = (float)(service.FinalValue - sourceAmount) / service.Boundary;
                }
                else
                {
                    indicatorGauge.fillAmount = (float)(service.FinalValue + sourceAmount) / service.Boundary;
                }

                minGaugeBar.gameObject.SetActive(true);
                maxGaugeBar.gameObject.SetActive(true);
                tooltipDisplayerParent.gameObject.SetActive(true);
                indicatorGauge.gameObject.SetActive(true);
            }
            else
            {
                // With no source from this building, every overlay element is hidden and layout is
                // skipped.
                minGaugeBar.gameObject.SetActive(false);
                maxGaugeBar.gameObject.SetActive(false);
                tooltipDisplayerParent.gameObject.SetActive(false);
                indicatorGauge.gameObject.SetActive(false);
                return;
            }

            var currPos = minGaugeBar.anchoredPosition;
            // Example: a bar 400 wide with fill 0.5 and indicator fill 0.65 puts the min marker at
            // 200 and the max marker at 260.
            currPos = new Vector2(LinkedServiceBar.BarImage.fillAmount * barWidth, currPos.y);
            minGaugeBar.anchoredPosition = currPos;

            var currMaxGaugePos = maxGaugeBar.anchoredPosition;
            currMaxGaugePos = new Vector2(indicatorGauge.fillAmount * barWidth, currMaxGaugePos.y);
            maxGaugeBar.anchoredPosition = currMaxGaugePos;

            // The max marker hides once it reaches or passes the end of the bar.
            maxGaugeBar.gameObject.SetActive(currMaxGaugePos.x < barWidth);
            tooltipDisplayerParent.anchoredPosition = new Vector2(currPos[0], tooltipDisplayerParent.anchoredPosition[1]);
            // The hover area spans from the min to the max marker, 60 wide in the example above.
            tooltipDisplayerParent.sizeDelta = new Vector2(currMaxGaugePos[0] - currPos[0], tooltipDisplayerParent.sizeDelta[1]);
        }

        private void Start()
        {
            tooltipDisplayer.SetTooltipClient(this, true);
        }

        public bool CanDisplayTooltip()
        {
            // The tooltip texts dereference all three links, so the tooltip shows only when they
            // are set.
            return LinkedServiceBar != null && LinkedServiceBar.LinkedService != null && LinkedBuilding != null;
        }

        public StringCanDisplayTrait GetDescriptionTooltipText()
        {
            LinkedServiceBar.LinkedService.GetSourceDetails(LinkedBuilding.NameLocaKey);

            var sb = new StringBuilder();
            // Keyed by one-based slot number; the tuple holds the slot's applied sub-source
            // amount, its final service amount and the gauge time left.
            var savedKeys = new System.Collections.Generic.Dictionary<string, (float, int, int)>();
            if (LinkedServiceBar.LinkedService.HasSource(LinkedBuilding.NameLocaKey))
            {
                foreach (var buildingSlot in LinkedBuilding.BuildingSlots)
                {
                    if (buildingSlot is WorkerSlot workerSlot)
                    {
                        // Locked slots are left out of the tooltip.
                        if (workerSlot.IsLocked)
                            continue;

                        // Suffix 0 is listed as slot 1, while sub-source lookups still use the raw
                        // suffix.
                        var actualSlot = workerSlot.UniqueId.Suffix + 1;
                        if (LinkedServiceBar.LinkedService.HasSubSource(LinkedBuilding.NameLocaKey, workerSlot.UniqueId.Suffix.ToString()))
                        {
                            savedKeys[actualSlot.ToString()] = (LinkedServiceBar.LinkedService.GetSubSourceAmount(LinkedBuilding.NameLocaKey, workerSlot.UniqueId.Suffix.ToString()), 0, 0);
                        }

                        var hasConditions = workerSlot.Building.BuildingEffects.HasConditions;
                        // A slot whose building has no conditions counts as producing; otherwise
                        // the production conditions decide.
                        var finalAmount = LinkedBuilding.BuildingEffects.ProductionsEffects.ServiceModification.ServiceEffect.GetFinalServiceAmount(workerSlot, !hasConditions || workerSlot.Building.BuildingEffects.ProductionsEffects.ProductionConditions.CanProduce(workerSlot));

                        if (savedKeys.ContainsKey(actualSlot.ToString()))
                        {
                            savedKeys[actualSlot.ToString()] = (savedKeys[actualSlot.ToString()].Item1, finalAmount, workerSlot.GaugeCompleteTime - workerSlot.CurrentGaugeTime);
                        }
                        else
                        {
                            savedKeys[actualSlot.ToString()] = (0, finalAmount, workerSlot.GaugeCompleteTime - workerSlot.CurrentGaugeTime);
                        }
                    }
                }
            }

            foreach (var kvp in savedKeys)
            {
                // A nonzero applied amount whose size differs from the final amount gives the
                // delayed line: the applied effect now, then the time left and the final amount.
                if (kvp.Value.Item1 != 0 && kvp.Value.Item2 != 0 && Mathf.Abs(kvp.Value.Item1) != Mathf.Abs(kvp.Value.Item2))
                {
                    sb.AppendFormatLocalised("BuildingAffectService_Tooltip_SlotEffect", kvp.Key, $"<style=\"Number\">{(kvp.Value.Item1 > 0 ? "+" : string.Empty)}{kvp.Value.Item1}</style>");
                    sb.Append(" ");
                    sb.AppendFormatLocalised("BuildingAffectService_Tooltip_SlotEffectDetailDelayed", $"<style=\"Number\">{string.Empty}{kvp.Value.Item3}</style>", $"<style=\"Number\">{"-"}{kvp.Value.Item2}</style>");
                    sb.AppendLine(string.Empty);
                }

                // With nothing applied yet, the final amount is shown with a minus sign, followed
                // by the time left.
                if (kvp.Value.Item1 == 0)
                {
                    sb.AppendLine(Localizer.Format("BuildingAffectService_Tooltip_SlotEffect", kvp.Key, $"<style=\"Number\">{"-"}{kvp.Value.Item2}</style>") + " " + Localizer.Format("BuildingAffectService_Tooltip_SlotEffectDetail", $"<style=\"Number\">{string.Empty}{kvp.Value.Item3}</style>"));
                }

                // Equal magnitudes show only the applied amount with its sign; when both are zero,
                // this case and the previous one each append a line.
                if (Mathf.Abs(kvp.Value.Item1) == Mathf.Abs(kvp.Value.Item2))
                {
                    sb.AppendLine(Localizer.Format("BuildingAffectService_Tooltip_SlotEffect", kvp.Key, $"<style=\"Number\">{(kvp.Value.Item1 > 0 ? "+" : string.Empty)}{kvp.Value.Item1}</style>"));
                }
            }

            return sb.ToString();
        }

        public string GetTitleTooltipText()
        {
            return Localizer.Format("BuildingAffectService_Tooltip_Title", Localizer.Get(LinkedServiceBar.LinkedService.NameLocaKey));
        }

        /// <summary>
        /// Paired with OnClientSet, so the day-change handler stays attached only while this object
        /// is the tooltip client.
        /// </summary>
        public void OnClientRemove()
        {
            TimeManager.Instance.OnDayChanged -= TriggerRefreshTooltip;
        }

        public void OnClientSet()
        {
            TimeManager.Instance.OnDayChanged += TriggerRefreshTooltip;
        }

        /// <summary>
        /// Fired on each day change, so an open tooltip rebuilds its text with updated gauge times.
        /// </summary>
        public void TriggerRefreshTooltip()
        {
            OnRefreshTooltip?.Invoke();
        }
    }
}
