/*
 * Shows this canvas only while the builder has no assigned tickets and still has tickets
 * available. Start subscribes to both the assigned-tickets event and the ticket resource's change
 * event, hides the canvas, and evaluates the state once. Later changes are applied only when the
 * computed visibility differs from the last value applied.
 */
using TPLib;
using Kingdom.Run.Town;
using UnityEngine;

namespace Kingdom.Run.Building.Display
{
    [RequireComponent(typeof(Canvas))]
    public class BuilderNotification : MonoBehaviour
    {
        Canvas canvasToDisplay;

        bool previousDisplayed;

        void DisplayCanvas()
        {
            // With 0 assigned and 2 tickets available the canvas shows. With 1 assigned, or with 0
            // assigned and 0 tickets, it stays hidden.
            bool canvasCanBeDisplayed = (TPSingleton<TownManager>.Instance.BuildingOwner.Builder.AssignedTickets == 0 && TPSingleton<TownManager>.Instance.BuildingOwner.Builder.TicketsResource.CurrentValue > 0);

            if (canvasCanBeDisplayed != previousDisplayed)
            {
                canvasToDisplay.enabled = canvasCanBeDisplayed;

                previousDisplayed = canvasCanBeDisplayed;
            }
        }


        // Start is called before the first frame update
        void Start()
        {
            canvasToDisplay = GetComponent<Canvas>();

            TPSingleton<TownManager>.Instance.BuildingOwner.Builder.OnAssignedTicketsChanged += DisplayCanvas;
            TPSingleton<TownManager>.Instance.BuildingOwner.Builder.TicketsResource.OnResourceChanged += DisplayCanvas;

            // Hiding the canvas first makes it agree with previousDisplayed being false, so the
            // DisplayCanvas call below applies the correct state.
            canvasToDisplay.enabled = false;
            DisplayCanvas();
        }

        void OnDestroy()
        {
            if (TPSingleton<TownManager>.Exist())
            {
                TPSingleton<TownManager>.Instance.BuildingOwner.Builder.OnAssignedTicketsChanged -= DisplayCanvas;
                TPSingleton<TownManager>.Instance.BuildingOwner.Builder.TicketsResource.OnResourceChanged -= DisplayCanvas;
            }
        }
    }
}
