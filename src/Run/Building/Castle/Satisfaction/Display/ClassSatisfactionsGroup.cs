/*
 * Turns on a low-satisfaction image when at least one class is on its lowest step, index 0. The
 * check runs at Start and again on every change reported by the castle's satisfaction set.
 */
using Kingdom.Run.Town;
using TPLib;
using UnityEngine;
using UnityEngine.UI;


namespace Kingdom.Run.Building.Castle.Satisfaction.Display
{
    public class ClassSatisfactionsGroup : MonoBehaviour
    {
        [SerializeField] private Image lowSatisfactionFeedback;

        private void DisplaySatisfactionFeedback()
        {
            // The loop stops at the first low class; an empty set leaves the image off.
            var atLeastOneIsLow = false; 
            foreach (var item in TownManager.Instance.BuildingOwner.Castle.CastleSatisfaction.ClassesSatisfaction)
            {
                if (item.Value.CurrentStepIndex == 0)
                {
                    atLeastOneIsLow = true;
                    break;
                }
            }
            lowSatisfactionFeedback.enabled = atLeastOneIsLow;
        }

        private void Start()
        {
            TownManager.Instance.BuildingOwner.Castle.CastleSatisfaction.OnOneSatisfactionChanged += DisplaySatisfactionFeedback;

            DisplaySatisfactionFeedback();
        }
    }
}
