/*
 * Shows, hides or re-skins a target object according to the linked resource's production. In
 * Numeric mode it picks one production figure by resourceProductionType and compares it with
 * targetValue using comparisonType; in Binary mode it checks whether the resource has production
 * or is produced, and compares that with targetState. Either result then turns the target on or
 * off when toggleObject is set, or else swaps its sprite and material when changeImage is set. The
 * handlers are subscribed to the resource's produced, production and value events, and every
 * refresh is deferred through the focus and dirty rules of the base display.
 */
using System.Collections.Generic;
using Kingdom.Run.Resource.Display.ResourceDisplays.Interfaces;
using TPLib;
using UnityEngine;
using UnityEngine.UI;
using Resource = Kingdom.Run.Resource.Resource;

namespace Kingdom.Run.Resource.Display.ResourceDisplays
{
    public class ResourceDisplaySwitchProductionDisplay : ResourceDisplay, IResourceProductionChangedListener,
        IResourceProducedListener
    {
        public enum ProductionComparisonType
        {
            Numeric,
            Binary
        }
        
        [SerializeField] private GameObject targetObject;
        [SerializeField] private ProductionComparisonType productionComparisonType;
        [SerializeField] private ResourceProduction.ResourceProductionType resourceProductionType;
        [SerializeField] private TPHelpers.E_GenericComparison comparisonType = TPHelpers.E_GenericComparison.GreatThan;
        [SerializeField] private int targetValue = 1;
        [SerializeField] private bool targetState;
        [SerializeField] private bool toggleObject;
        [SerializeField] private bool changeImage;
        [SerializeField] private Sprite negativeSprite;
        [SerializeField] private Sprite positiveSprite;
        /// <summary>
        /// Maps the resource's production status to the sprite used on the image; this is read
        /// whenever changeImage is set, including the NotProduced entry in Numeric mode.
        /// </summary>
        [SerializeField] private Dictionary<Resource.EnumStatus, Sprite> spriteDictionary;
        /// <summary>
        /// When false, produced-state events are ignored entirely, including the production refresh
        /// they would otherwise chain into.
        /// </summary>
        [SerializeField] protected bool adaptOnProducedChanged;
        [SerializeField] private Material notProducedMaterial;
        [SerializeField] private Material producedMaterial;
        [SerializeField] private Image image;
        /// <summary>
        /// The Image on targetObject, fetched in Start or on first use.
        /// </summary>
        private Image targetImage;
        
        public void RefreshOnProductionChanged()
        {
            // Without a resource or a target there is nothing to compare or show.
            if (LinkedResource == null || targetObject == null)
            {
                return;
            }

            if (CheckCanRefreshOrDirty() == false)
            {
                return;
            }

            switch(productionComparisonType)
            {
                case ProductionComparisonType.Numeric:
                    NumericUpdate();
                    break;
                case ProductionComparisonType.Binary:
                    BinaryUpdate();
                    break;
                default:
                    // An unknown mode returns before the status sprite update below.
                    return;
            }
            
            // After the mode-specific update, the status sprite on the image is refreshed as well.
            RefreshOnValueChanged();
            LogRefresh();
        }

        public void RefreshOnProducedChanged(bool produced)
        {
            if(!adaptOnProducedChanged)
                return;
            
            if (CheckCanRefreshOrDirty() == false)
            {
                return;
            }

            // The produced material is used if the resource has production or the event reports it
            // as produced.
            image.material = LinkedResource.ResourceProduction.HasProduction() || produced ? producedMaterial : notProducedMaterial;
                
            // A produced-state change can alter both comparisons, so the production display is
            // refreshed after it.
            RefreshOnProductionChanged();
            LogRefresh();
        }
        
        /// <summary>
        /// The int parameter only lets this method subscribe to OnValueChanged; the value itself is
        /// not read.
        /// </summary>
        private void RefreshOnValueChanged(int value=0)
        {
            if (!changeImage)
                return;

            image.sprite = spriteDictionary[LinkedResource.GetProductionStatus()];
        }

        private void BinaryUpdate()
        {
            // True when the resource has any production or is flagged produced; for example, with
            // targetState false, the object shows only while neither holds.
            bool compareResult = LinkedResource.ResourceProduction.HasProduction() || LinkedResource.IsProduced;
            
            // toggleObject takes precedence, so changeImage is only applied when toggling is off.
            if (toggleObject)
            {
                targetObject.SetActive(compareResult == targetState);
            }
            else if (changeImage)
            {
                // The image is fetched lazily in case Start did not find it.
                if (targetImage == null)
                {
                    targetImage = targetObject.GetComponent<Image>();                    
                }

                
                targetImage.sprite = compareResult == targetState ? positiveSprite : negativeSprite;
                // The material reflects HasProduction only, not IsProduced.
                targetImage.material = LinkedResource.ResourceProduction.HasProduction() ? producedMaterial : notProducedMaterial;
            }
        }

        private void NumericUpdate()
        {
            // Computed before the switch because it chooses the NotProduced sprite below.
            bool isProduced = (LinkedResource.ResourceProduction.HasProduction() || LinkedResource.IsProduced);
            bool compareResult;
            int production;

            switch (resourceProductionType)
            {
                case ResourceProduction.ResourceProductionType.BuildingProduction:
                    production = LinkedResource.ResourceProduction.GetBuildingProduction();
                    break;
                case ResourceProduction.ResourceProductionType.BuildingConsumption:
                    // Building consumption is always queried with the illicit consumption type,
                    // whatever else is configured.
                    production = LinkedResource.ResourceProduction.GetBuildingConsumption(ResourceProduction.ResourceProductionType.IllicitBuildingConsumption);
                    break;
                case ResourceProduction.ResourceProductionType.Traits:
                    production = LinkedResource.ResourceProduction.GetTraitProduction();
                    break;
                case ResourceProduction.ResourceProductionType.Needs:
                    production = LinkedResource.ResourceProduction.GetNeedProduction();
                    break;
                case ResourceProduction.ResourceProductionType.Couples:
                    production = LinkedResource.ResourceProduction.GetCoupleProduction();
                    break;
                case ResourceProduction.ResourceProductionType.Peasant:
                    production = LinkedResource.ResourceProduction.GetPeasantProduction();
                    break;
                case ResourceProduction.ResourceProductionType.Artisan:
                    production = LinkedResource.ResourceProduction.GetArtisanProduction();
                    break;
                case ResourceProduction.ResourceProductionType.Noble:
                    production = LinkedResource.ResourceProduction.GetNobleProduction();
                    break;
                case ResourceProduction.ResourceProductionType.Taxes:
                    production = LinkedResource.ResourceProduction.GetTaxesProduction();
                    break;
                case ResourceProduction.ResourceProductionType.Total:
                    production = LinkedResource.ResourceProduction.GetTotalProduction();
                    break;
                // Types without a case compare a production of 0.
                default:
                    production = 0;
                    break;
            }

            compareResult = TPHelpers.GenericComparison(production, targetValue, comparisonType);
            
            if (toggleObject)
            {
                targetObject.SetActive(compareResult);
            }
            else if (changeImage)
            {
                if (targetImage == null)
                {
                    targetImage = targetObject.GetComponent<Image>();                    
                }

                // A resource that is not produced shows the NotProduced sprite whatever the
                // comparison gives; otherwise the comparison chooses between the positive and
                // negative sprite.
                targetImage.sprite = isProduced ? (compareResult ? positiveSprite : negativeSprite) : spriteDictionary[Resource.EnumStatus.NotProduced];
                targetImage.material = LinkedResource.ResourceProduction.HasProduction() ? producedMaterial : notProducedMaterial;
            }
        }
        
        protected override void Start()
        {
            // The image is fetched before base.Start, because linking there triggers a refresh
            // that may write to it.
            if (changeImage && targetObject != null)
            {
                targetImage = targetObject.GetComponent<Image>();
            }
            
            base.Start();
        }
        
        protected override void TriggerEventsOnRefresh()
        {
            base.TriggerEventsOnRefresh();
            if (CanRefresh == false)
            {
                return;
            }

            // Produced state is refreshed first; since that call also refreshes production when
            // adaptOnProducedChanged is set, production can be refreshed twice in one pass.
            RefreshOnProducedChanged(LinkedResource.IsProduced);
            RefreshOnProductionChanged();
        }
        
        protected override void RegisterEvents(Resource newResource)
        {
            base.RegisterEvents(newResource);
            
            newResource.OnProducedChanged += RefreshOnProducedChanged;
            newResource.OnProductionChanged += RefreshOnProductionChanged;
            newResource.OnValueChanged += RefreshOnValueChanged;
        }

        protected override void UnregisterEvents()
        {
            // Nothing is subscribed while unlinked.
            if (LinkedResource == null)
            {
                return;
            }

            LinkedResource.OnProducedChanged -= RefreshOnProducedChanged;
            LinkedResource.OnProductionChanged -= RefreshOnProductionChanged;
            LinkedResource.OnValueChanged -= RefreshOnValueChanged;
        }
    }
}
