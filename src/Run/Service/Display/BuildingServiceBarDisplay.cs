/*
 * Draws one service's gauge for a given building, leaving that building's own contribution out of
 * the fill. ChangeBuilding sets which building is used as the source key. ChangeService binds the
 * live service instance along with its icon, tooltip and step markers, then subscribes Refresh to
 * the service's value and activation events. Each notification runs RefreshBar and then raises
 * OnBarChanged, and the subscription is dropped when the service is swapped or the object is
 * destroyed.
 */
using System;
using Kingdom.Run.Building;
using Kingdom.Run.Town;
using TPLib;
using TPLib.Debugging;
using TPLib.Log;
using TPLib.UI.Tooltips;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.Service.Display
{
    public class BuildingServiceBarDisplay : ServiceBarDisplay
    {
        #region Events

        public event Action OnBarChanged = () => { };

        #endregion

        #region Fields

        [SerializeField] private Image serviceIcon;
        [SerializeField] private DataSpriteDictionary iconDictionnary;

        #endregion

        #region Properties

        /// <summary>
        /// RefreshBar reads its NameLocaKey, so ChangeBuilding has to run before the first refresh.
        /// </summary>
        private Building.Building LinkedBuilding { get; set; }

        #endregion

        public void ChangeBuilding(Building.Building newBuilding)
        {
            LinkedBuilding = newBuilding;
        }

        #region ChangeService

        public void ChangeService(Service newService)
        {
            // Rebinding the same service is skipped, so its handlers are not removed and added
            // again.
            if (newService == LinkedService) return;

            // Detaches from the previous service first; otherwise that service would keep calling
            // Refresh on this bar.
            UnSubscribeServiceChanged();

            // Looks the service up again by id in the town's ServicesOwner, so the bar binds to
            // the live instance even when it is handed a template or another copy.
            LinkedService = newService != null ? TPSingleton<TownManager>.Instance.ServicesOwner.GetServiceById(newService.Id) : null;

            serviceIcon.sprite = iconDictionnary.GetSpriteById(LinkedService.Id);
            TpGenericTooltipDisplayer?.SetTooltipClient(TPSingleton<TownManager>.Instance.ServicesOwner.GetServiceById(LinkedService?.Id));

            SubscribeServiceChanged();

            if (LinkedService != null)
            {
                InitGaugeSteps();

                // Step displayer i is paired with step i of the service's ServiceSteps, so both
                // lists have to be index-aligned.
                if (LinkedStepDisplayers != null)
                    for (int i = 0; i < LinkedStepDisplayers.Count; i++)
                        LinkedStepDisplayers[i]?.SetService(LinkedService, LinkedService.ServiceSteps?.Values[i], i);
            }
        }

        public void Refresh()
        {
            RefreshBar();
            // Raised after the bar has been recomputed, so listeners see the new fill and color.
            OnBarChanged?.Invoke();
        }

        public override void RefreshBar()
        {
            if (TPSingleton<TownManager>.Exist() && BarImage != null)
            {
                // Sources are keyed by the building's NameLocaKey; when this building contributes,
                // the fill shows the service without its share.
                if (LinkedService.HasSource(LinkedBuilding.NameLocaKey))
                {
                    float sourceAmount = LinkedService.GetSourceAmount(LinkedBuilding.NameLocaKey);

                    // A negative contribution falls back to plain completion; otherwise, with
                    // FinalValue 60, sourceAmount 15 and Boundary 100, the fill is (60 - 15) / 100
                    // = 0.45.
                    if (sourceAmount < 0f) BarImage.fillAmount = LinkedService.GetCompletion();
                    else
                        BarImage.fillAmount = (LinkedService.FinalValue - sourceAmount) / LinkedService.Boundary;
                }
                else
                    BarImage.fillAmount = LinkedService.GetCompletion();
            }

            // Step colors are indexed by the current step; an index past the palette logs an error
            // and paints the bar white instead of reading out of range.
            if (LinkedService.CurrentStepIndex >= StepColors._Colors.Length)
            {
                TPSingleton<TownManager>.Instance.ServicesOwner.LogError(LinkedService.Id + " has more steps than available colors. Add more colors in " +
                    StepColors.name +
                    ".");
                BarImage.color = Color.white;
                return;
            }

            BarImage.color = StepColors.GetColorAt(LinkedService.CurrentStepIndex);
        }
        #endregion

        /// <summary>
        /// Empty override, so nothing from the base Start runs; the bar is set up only through
        /// ChangeBuilding and ChangeService.
        /// </summary>
        protected override void Start() { }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Removes Refresh from the service so that a destroyed bar is no longer called back.
            UnSubscribeServiceChanged();
        }

        #region Events Management

        private void UnSubscribeServiceChanged()
        {
            if (LinkedService != null)
            {
                LinkedService.OnValueChanged -= Refresh;
                LinkedService.OnActivateStateChanged -= Refresh;
            }
        }

        private void SubscribeServiceChanged()
        {
            if (LinkedService != null)
            {
                LinkedService.OnValueChanged += Refresh;
                LinkedService.OnActivateStateChanged += Refresh;
            }
        }

        #endregion
    }
}
