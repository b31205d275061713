/*
 * Tracks how many tickets the player has assigned to a buyable and turns them into a percentage
 * discount. Every change to AssignedTickets goes through TryChangeAssignedTickets, which clamps
 * the value to the cap, the tickets owned and zero, and raises OnAssignedTicketsChanged only when
 * the value really changes. Init subscribes to the tickets resource and registers this instance as
 * the town's Builder, which the static console commands read; CheckOnRestart removes that
 * subscription. UseAssignedTickets spends the assigned tickets, broadcasts the count and then
 * resets the assignment to zero.
 */
using Framework;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Run.Resource;
using Kingdom.Run.Town;
using System;
using TPLib;
using TPLib.Debugging;
using TPLib.Debugging.Console;
using TPLib.Localization;
using TPLib.UI.Tooltips.TooltipClassInterface;
using UnityEngine;

namespace Kingdom.Run.Building
{
    [CreateAssetMenu(fileName = "Builder 01", menuName = "Kingdom/Building/New Builder", order = 0)]
    public class Builder : Building, ITooltipTitleClient, ITooltipValueClient
    {
        [SerializeField] private Resource.Resource refTicketsResource;
        [SerializeField, Range(1, 1000), Tooltip("This is how many tickets the player can use at the same time on something buyable.")] private int maxAssignableTickets = 10;
        [SerializeField, Range(0, 1), Tooltip("The discount value (%) applied when using one ticket on a buyable.")] private float ticketDiscountValue = .05f;

        public event Action OnAssignedTicketsChanged = () => { };
        public event Action OnRefreshTooltip = () => { };
        public static event Action<int> OnTicketsConsumed = (_) => { };

        public int AssignedTickets { get; set; }
        public int MaxAssignableTickets => this.maxAssignableTickets;

        public float TicketDiscountValue => ticketDiscountValue;

        /// <summary>
        /// Cached after the first lookup in the town's resource owner by the id of
        /// refTicketsResource, so the first access needs TownManager.Instance to be available.
        /// </summary>
        private Resource.Resource ticketsResource;
        public Resource.Resource TicketsResource
        {
            get
            {
                if (this.ticketsResource == null)
                    this.ticketsResource = TownManager.Instance.ResourcesOwner.GetResourceById(refTicketsResource.Id);

                return this.ticketsResource;
            }
        }

        /// <summary>
        /// Re-clamps the current assignment whenever the ticket count changes: with 5 assigned and
        /// the stock dropping to 3, the value becomes 3 and OnAssignedTicketsChanged fires.
        /// </summary>
        public void AdaptOnResourceUsed()
        {
            TryChangeAssignedTickets(this.AssignedTickets);
        }
        public override void Copy(Building buildingToCopy)
        {
            base.Copy(buildingToCopy);

            // buildingToCopy must be a Builder, because the as-cast yields null otherwise and the
            // field copies below dereference it.
            Builder newInstance = buildingToCopy as Builder;

            this.refTicketsResource = newInstance.refTicketsResource;
            this.maxAssignableTickets = newInstance.maxAssignableTickets;
            this.ticketDiscountValue = newInstance.ticketDiscountValue;
        }
        public override Building CreateInstance()
        {
            return ScriptableObject.CreateInstance<Builder>();
        }

        /// <summary>
        /// Zero returns early, and a negative value unassigns, because the sum goes through the
        /// same clamp.
        /// </summary>
        public void AssignTickets(int assignValue = 1)
        {
            if (assignValue == 0)
                return;

            this.TryChangeAssignedTickets(this.AssignedTickets + assignValue);
        }

        public override void Init()
        {
            base.Init();
            this.TicketsResource.OnResourceChanged += this.AdaptOnResourceUsed;
            TownManager.Instance.BuildingOwner.Builder = this;
        }

        public void ResetAssignedTickets()
        {
            TryChangeAssignedTickets(0);
        }

        public void UnassignTickets(int unassignValue = 1)
        {
            if (unassignValue == 0)
                return;

            this.TryChangeAssignedTickets(this.AssignedTickets - unassignValue);
        }

        /// <summary>
        /// The static event is raised before the reset, so AssignedTickets still holds the spent
        /// count while its listeners run.
        /// </summary>
        public void UseAssignedTickets()
        {
            int usedTickets = this.AssignedTickets;
            TownManager.Instance.ResourcesOwner.UseResource(refTicketsResource.Id, usedTickets);
            OnTicketsConsumed?.Invoke(usedTickets);
            this.ResetAssignedTickets();
        }

        protected override void CheckOnRestart()
        {
            base.CheckOnRestart();
            this.TicketsResource.OnResourceChanged -= this.AdaptOnResourceUsed;
        }

        /// <summary>
        /// Takes the smallest of the request, the cap and the owned tickets, then raises the result
        /// to at least zero. With a cap of 10 and 4 tickets owned, a request of 7 gives 4 and a
        /// request of -2 gives 0. Returns whether the value changed.
        /// </summary>
        bool TryChangeAssignedTickets(int newAssignedValue)
        {
            newAssignedValue = Mathf.Min(newAssignedValue, this.maxAssignableTickets, this.TicketsResource.CurrentValue);
            newAssignedValue = Mathf.Max(newAssignedValue, 0);

            if (newAssignedValue != this.AssignedTickets)
            {
                this.AssignedTickets = newAssignedValue;
                this.OnAssignedTicketsChanged();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Both console commands act on the Builder registered by Init and log the assigned count
        /// before and after the change.
        /// </summary>
        [DevConsoleCommand("BuilderUnassignTickets")]
        public static void DBG_BuilderUnassignTickets(int unassignValue = 1)
        {
            int oldAssignedValue = TownManager.Instance.BuildingOwner.Builder.AssignedTickets;
            TownManager.Instance.BuildingOwner.Builder.UnassignTickets(unassignValue);
            DebugManager.Instance.LogDevConsole($"Builder AssignedTickets {oldAssignedValue} => {TownManager.Instance.BuildingOwner.Builder.AssignedTickets}.");
        }
        [DevConsoleCommand("BuilderAssignTickets")]
        public static void DBG_BuilderAssignTickets(int assignValue = 1)
        {
            int oldAssignedValue = TownManager.Instance.BuildingOwner.Builder.AssignedTickets;
            TownManager.Instance.BuildingOwner.Builder.AssignTickets(assignValue);
            DebugManager.Instance.LogDevConsole($"Builder AssignedTickets {oldAssignedValue} => {TownManager.Instance.BuildingOwner.Builder.AssignedTickets}.");
        }

        public bool CanDisplayTooltip()
        {
            return true;
        }

        public string GetTitleTooltipText()
        {
            return Localizer.Get("BuilderPanel_Title");
        }

        public string GetTotalValueTooltipText()
        {
            // Each ticket adds ticketDiscountValue, so 0.05 with 3 tickets gives 0.15 * 100 = 15,
            // shown as -15%.
            string value = $"{Mathf.RoundToInt(this.TicketDiscountValue * this.AssignedTickets * 100)}%";
            return $"<style=\"Number\"><color=#{"603E2C"}>{"-"}{value}</color></style>";
        }
    }
}
