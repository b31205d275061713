/*
 * Shows a couple's affection level as a row of heart images and passes resource-production events
 * on to IChangeResourceDisplay listeners. ChangeCouple hooks the couple's marital-situation event.
 * AddCoupleEvent moves the affection-changed and resources-produced handlers onto the couple's
 * current CoupleAffection, which it stores so the handlers can be removed later. A marital change
 * rebinds to the couple's affection and redraws. Produced resources redraw the hearts and then
 * raise OnResourceChanged.
 */
using System;
using Kingdom.Run.Resource;
using Kingdom.Run.Resource.Display.ResourceDisplays;
using Kingdom.Run.Resource.Display.ResourceDisplays.Interfaces;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.Couple.Affection
{
    public class AffectionHeartGauge : MonoBehaviour, IChangeResourceDisplay
    {
        [SerializeField] private Image[] heartImages;
        [SerializeField] private Sprite enableSprite;
        [SerializeField] private Sprite disableSprite;
        [SerializeField] private AffectionTooltipDisplayer tooltipDisplayer;
        
        public Couple LinkedCouple { get; private set; }
        
        /// <summary>
        /// Affection that currently holds this component's handlers; AddCoupleEvent unhooks from it
        /// and then replaces it.
        /// </summary>
        private CoupleAffection oldCoupleAffection;
        
        public void ChangeCouple(Couple newCouple)
        {
            if (newCouple == LinkedCouple) {
                return;
            }

            if (LinkedCouple != null) {
                LinkedCouple.OnMaritalSituationChanged -= ChangeEventAndRefresh;
            }
            if (newCouple != null) {
                newCouple.OnMaritalSituationChanged += ChangeEventAndRefresh;
            }
            
            AddCoupleEvent(newCouple);
            LinkedCouple = newCouple;
            
            // Keeps the tooltip displayer on the same couple as the hearts.
            tooltipDisplayer?.ChangeLinkedCouple(LinkedCouple);
        }
        
        public void Refresh()
        {
            var affection = LinkedCouple?.CoupleAffection?.GetAffection() ?? 0;
            // A missing couple or affection counts as an affection of 0.
            var currentLevelIndex = CoupleAffection.GetAffectionLevel(affection);
            
            // Heart i is lit when the level index exceeds i. With level 2 and five hearts, hearts
            // 0 and 1 use enableSprite and hearts 2 to 4 use disableSprite.
            for (int i = 0; i < heartImages.Length; i++) {
                heartImages[i].sprite = currentLevelIndex > i ? enableSprite : disableSprite;
            }
        }
        
        private void AddCoupleEvent(Couple newCouple)
        {
            if (oldCoupleAffection != null) {
                oldCoupleAffection.OnAffectionChanged -= Refresh;
                oldCoupleAffection.OnResourcesProduced -= TriggerResourceChangedEventAndRefresh;
            }

            if (newCouple is { CoupleAffection: not null }) {
                newCouple.CoupleAffection.OnAffectionChanged += Refresh;
                newCouple.CoupleAffection.OnResourcesProduced += TriggerResourceChangedEventAndRefresh;
            }

            oldCoupleAffection = newCouple?.CoupleAffection;
        }

        private void ChangeEventAndRefresh()
        {
            AddCoupleEvent(LinkedCouple);
            Refresh();
        }

        private void OnDestroy()
        {
            if (LinkedCouple != null) {
                LinkedCouple.OnMaritalSituationChanged -= ChangeEventAndRefresh;
            }
            // Passing null only unhooks the affection handlers and clears the stored affection.
            AddCoupleEvent(null);
        }

        public event Action<ResourceAmount[]> OnResourceChanged = delegate { };

        private void TriggerResourceChangedEvent(ResourceAmount[] resourcesAmount)
        {
            OnResourceChanged?.Invoke(resourcesAmount);
        }

        /// <summary>
        /// The hearts are redrawn before listeners hear of the produced resources.
        /// </summary>
        private void TriggerResourceChangedEventAndRefresh(ResourceAmount[] resourcesAmount)
        {
            Refresh();
            TriggerResourceChangedEvent(resourcesAmount);
        }
    }
}
