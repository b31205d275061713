/*
 * Drives a neighbourhood notification badge whose green dot shows while a recruitment is both
 * available and payable, or while any trade is possible. Start hides the dot and subscribes
 * RefreshNotification to four events: the recruit-cost resource, recruitment availability, the
 * villager list and the trade check. OnDestroy removes those subscriptions again. Each refresh
 * re-evaluates the condition and acts only when the result changes: it toggles the dot, punches
 * and raises OnRefreshTooltip. As a tooltip client it offers a tooltip only under the same
 * condition, with one localized line for each reason that currently holds.
 */
namespace Kingdom.Run.Neighbourhood.Display
{
    using TPLib;
    using TPLib.Debugging;
    using TPLib.Localization;
    using TPLib.UI.Tooltips;
    using UnityEngine;

    public class NeighbourhoodNotif : NotificationDisplay, Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces.ITooltipMinimalisticClient
    {
        [SerializeField] private GameObject greenDot;

        /// <summary>
        /// Holds the last evaluated state. Comparing against it makes RefreshNotification act only
        /// on transitions, so repeated events with no change neither punch nor raise the tooltip
        /// event.
        /// </summary>
        private bool isActionAvailable;

        /// <summary>
        /// Starts with an empty delegate so invoking it never finds a null list. It is raised only
        /// after the availability state has changed.
        /// </summary>
        public event System.Action OnRefreshTooltip = delegate { };

        protected override void RefreshNotification()
        {
            // && binds tighter than ||, so this reads as (available and payable) or possible
            // trade. Example: recruitment available, cost unpayable and no trade gives false; any
            // possible trade alone gives true.
            bool actionIsAvailable =
                TPSingleton<Kingdom.Run.Neighbourhood.NeighbourhoodManager>.Instance.NeighbourRecruitment.IsRecruitmentAvailable
                && TPSingleton<Kingdom.Run.Neighbourhood.NeighbourhoodManager>.Instance.NeighbourRecruitment.RecruitmentSettings.RecruitCost.IsPayable()
                || TPSingleton<Kingdom.Run.Neighbourhood.NeighbourhoodManager>.Instance.NeighbourTrading.HasAPossibleTrade;

            if (actionIsAvailable == isActionAvailable)
                return;

            greenDot.SetActive(actionIsAvailable);
            Punch();
            // The new state is stored before the event fires, so a listener that calls back into
            // this object sees the updated value.
            isActionAvailable = actionIsAvailable;
            OnRefreshTooltip?.Invoke();
        }

        /// <summary>
        /// Each manager is checked before unsubscribing, since either may be gone when this is
        /// destroyed. The resource lookup inside the town check also needs the neighbourhood
        /// manager.
        /// </summary>
        private void OnDestroy()
        {
            if (TPSingleton<Kingdom.Run.Neighbourhood.NeighbourhoodManager>.Exist())
            {
                TPSingleton<Kingdom.Run.Neighbourhood.NeighbourhoodManager>.Instance.NeighbourRecruitment.OnRecruitmentAvailableChanged -= RefreshNotification;
                TPSingleton<Kingdom.Run.Neighbourhood.NeighbourhoodManager>.Instance.NeighbourTrading.OnCheckTradeAvailability -= RefreshNotification;
            }
            if (TPSingleton<Kingdom.Run.Town.TownManager>.Exist())
            {
                if (TPSingleton<Kingdom.Run.Neighbourhood.NeighbourhoodManager>.Exist())
                    TPSingleton<Kingdom.Run.Town.TownManager>.Instance.ResourcesOwner.GetResourceById(TPSingleton<Kingdom.Run.Neighbourhood.NeighbourhoodManager>.Instance.NeighbourRecruitment.RecruitmentSettings.RecruitCost.Resource.Id).OnResourceChanged -= RefreshNotification;
                TPSingleton<Kingdom.Run.Town.TownManager>.Instance.VillagerOwner.OnVillagerListChanged -= RefreshNotification;
            }
        }

        private void Start()
        {
            // Starts hidden, so the first refresh that finds an action shows the dot and punches.
            isActionAvailable = false;
            greenDot.SetActive(false);

            // Listens to the resource that pays the recruit cost, so gaining or spending it
            // re-checks payability. Both managers must already exist when Start runs.
            TPSingleton<Kingdom.Run.Town.TownManager>.Instance.ResourcesOwner.GetResourceById(TPSingleton<Kingdom.Run.Neighbourhood.NeighbourhoodManager>.Instance.NeighbourRecruitment.RecruitmentSettings.RecruitCost.Resource.Id).OnResourceChanged += RefreshNotification;
            TPSingleton<Kingdom.Run.Neighbourhood.NeighbourhoodManager>.Instance.NeighbourRecruitment.OnRecruitmentAvailableChanged += RefreshNotification;
            TPSingleton<Kingdom.Run.Town.TownManager>.Instance.VillagerOwner.OnVillagerListChanged += RefreshNotification;

            TPSingleton<Kingdom.Run.Neighbourhood.NeighbourhoodManager>.Instance.NeighbourTrading.OnCheckTradeAvailability += RefreshNotification;

            // TooltipDisplayer comes from the base class and may be unset; without it the tooltip
            // client is never registered.
            if (TooltipDisplayer != null)
            {
                TooltipDisplayer.SetTooltipClient(this);
            }
        }

        /// <summary>
        /// Uses the same condition as RefreshNotification but computes it live rather than reading
        /// isActionAvailable.
        /// </summary>
        public bool CanDisplayTooltip()
        {
            return TPSingleton<Kingdom.Run.Neighbourhood.NeighbourhoodManager>.Instance.NeighbourRecruitment.IsRecruitmentAvailable
                && TPSingleton<Kingdom.Run.Neighbourhood.NeighbourhoodManager>.Instance.NeighbourRecruitment.RecruitmentSettings.RecruitCost.IsPayable()
                || TPSingleton<Kingdom.Run.Neighbourhood.NeighbourhoodManager>.Instance.NeighbourTrading.HasAPossibleTrade;
        }

        public Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces.IconString[] GetTooltipLines()
        {
            System.Collections.Generic.List<Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces.IconString> lines = new System.Collections.Generic.List<Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces.IconString>();

            // The recruitment line needs both availability and payability. The two checks are
            // independent, so both lines can appear together.
            if (TPSingleton<Kingdom.Run.Neighbourhood.NeighbourhoodManager>.Instance.NeighbourRecruitment.IsRecruitmentAvailable && TPSingleton<Kingdom.Run.Neighbourhood.NeighbourhoodManager>.Instance.NeighbourRecruitment.RecruitmentSettings.RecruitCost.IsPayable())
            {
                lines.Add(new Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces.IconString()
                {
                    Text = Localizer.Get("NotificationTooltip_Sentence_Neighbour"),
                    Icon = null,
                });
            }
            if (TPSingleton<NeighbourhoodManager>.Instance.NeighbourTrading.HasAPossibleTrade)
            {
                lines.Add(new Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces.IconString()
                {
                    Text = Localizer.Get("NotificationTooltip_Sentence_Trading"),
                    Icon = null,
                });
            }

            // The result is empty when neither case holds, which is also when CanDisplayTooltip
            // returns false.
            return lines.ToArray();
        }
    }
}
