/*
 * Changes a text's font material, and optionally its colour, while the builder has assigned
 * tickets, and restores the values captured at Start when none remain. The assigned-tickets event
 * is its only trigger. The previous-state flag means, for example, that going from 0 to 2 tickets
 * swaps the material, while going from 2 to 3 does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

using TPLib;

using TMPro;

using Kingdom.Run.Town;

namespace Kingdom.Run.Building.Display
{
    public class BuilderTextMaterialChanger : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI targetedText;
        [SerializeField] private Material builderMaterial;

        /// <summary>
        /// When false, only the material is swapped and initColor is never captured or used.
        /// </summary>
        [SerializeField] private bool changeColor = false;
        [SerializeField] private Color builderColor = Color.white;

        private Color initColor;
        /// <summary>
        /// Both originals are read in Start before subscribing, so they are what gets restored when
        /// the count drops to zero.
        /// </summary>
        private Material initMaterial;

        private bool previousHasSomeAssignedTickets;

        private void ChangeMaterial()
        {
            bool hasSomeAssignedTickets = TownManager.Instance.BuildingOwner.Builder.AssignedTickets > 0;

            if (hasSomeAssignedTickets != previousHasSomeAssignedTickets)
            {
                // The material is always swapped; the colour follows only when changeColor is set.
                targetedText.fontMaterial = hasSomeAssignedTickets ? builderMaterial : initMaterial;

                if (changeColor)
                {
                    targetedText.color = hasSomeAssignedTickets ? builderColor : initColor;
                }

                previousHasSomeAssignedTickets = hasSomeAssignedTickets;
            }
        }
        private void OnDestroy()
        {
            if (TownManager.Exist())
            {
                TownManager.Instance.BuildingOwner.Builder.OnAssignedTicketsChanged -= ChangeMaterial;
            }
        }

        private void Start()
        {
            initMaterial = targetedText.fontMaterial;

            // Read here and again in ChangeMaterial, so the colour is captured and restored
            // consistently only if the flag keeps its inspector value.
            if (changeColor)
            {
                initColor = targetedText.color;
            }

            TownManager.Instance.BuildingOwner.Builder.OnAssignedTicketsChanged += ChangeMaterial;
        }
    }
}
