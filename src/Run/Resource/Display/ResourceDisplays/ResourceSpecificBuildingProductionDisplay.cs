/*
 * Shows how much of its linked resource one building's workers produce, and switches the scene
 * objects between the built and unbuilt look. Start looks up the live building by the id of the
 * referenced asset and subscribes to its construction event. Production-type changes of the
 * resource, assignments and construction then all lead to RefreshOnProductionChanged. That method
 * sets the objects for the built state and writes a signed, colour-styled value taken from
 * GetProductionValue, which subclasses override to use other sources.
 */
using Kingdom.Run.Resource.Display.ResourceDisplays.Interfaces;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Resource.Display.ResourceDisplays
{
    public class ResourceSpecificBuildingProductionDisplay : ResourceDisplay, IResourceProductionChangedListener, ILinkedResourceAssignListener
    {
        [SerializeField]
        private Misc.ColoredTextMeshProUGUI valueLabel;
        [SerializeField]
        [Tooltip("If the building is built, they'll be displayed, if not, they'll be hidden")]
        private GameObject[] objectsMatchingBuildingBuiltState;
        /// <summary>
        /// Only its Id is used to find the live building, and to tell whether the building is the
        /// castle.
        /// </summary>
        [SerializeField]
        private  Building.Building refBuilding;
        [SerializeField]
        [Tooltip("If the building is built, they'll be hidden, if not, they'll be show")]
        private GameObject[] objectsOpposingBuildingBuiltState;
        [SerializeField]
        private Building.Display.BuildingNameDisplay buildingNameDisplay;

        /// <summary>
        /// Hidden whenever the summed production is zero, including when no resource or building is
        /// linked.
        /// </summary>
        public override bool IsDisplayed => LinkedResource != null && GetProductionValue != 0;
        /// <summary>
        /// The live building found in Start. It stays null when the town has no building with the
        /// referenced id.
        /// </summary>
        public Building.Building CurrentBuilding { get; protected set; }

        #region Getters / Setters

        public GameObject[] ObjectsMatchingBuildingBuiltState => objectsMatchingBuildingBuiltState;
        public Misc.ColoredTextMeshProUGUI ValueLabel => valueLabel;

        protected virtual int GetProductionValue
        {
            get
            {
                if (LinkedResource == null || CurrentBuilding == null)
                {
                    return 0;
                }

                int totalAmount = 0;

                ResourceProduction.ResourceProductionType productionType;

                // The castle's workers are recorded under CastleProd and all other buildings under
                // BuildingProduction, so the lookup key depends on this check.
                if (this.refBuilding.Id == TPSingleton<Town.TownManager>.Instance.BuildingOwner.Castle.Id)
                {
                    productionType = ResourceProduction.ResourceProductionType.CastleProd;
                } 
                else
                {
                    productionType = ResourceProduction.ResourceProductionType.BuildingProduction;
                }

                // Only slots that are worker slots, have a villager and have an entry under their
                // UniqueId are counted. For example, staffed slots giving 3 and 2 and an empty
                // slot give 5.
                for (int i = 0; i < CurrentBuilding.BuildingSlots.Length; i++)
                {
                    if (CurrentBuilding.BuildingSlots[i].Villager != null)
                    {
                        if (CurrentBuilding.BuildingSlots[i] is Building.BuildingProduction.WorkerSlot workerSlot && LinkedResource.ResourceProduction.Productions.ContainsKey(productionType)
                             && LinkedResource.ResourceProduction.Productions[productionType].Contains(workerSlot.UniqueId))
                        {
                            totalAmount += LinkedResource.ResourceProduction.Productions[productionType][workerSlot.UniqueId].GetAmount();
                        }
                    }
                }
                return totalAmount;
            }
        }

        #endregion

        #region Refresh Methods

        public void RefreshOnAssign()
        {
            RefreshOnProductionChanged();
        }

        public virtual void RefreshOnProductionChanged()
        {
            // Without a live building there is nothing to mirror, so the objects keep the state
            // Start set.
            if (CurrentBuilding == null)
            {
                return;
            }
            if (!CheckCanRefreshOrDirty())
            {
                return;
            }
            for (int i = 0; i < ObjectsMatchingBuildingBuiltState.Length; i++)
            {
                if (ObjectsMatchingBuildingBuiltState[i].activeSelf != CurrentBuilding.IsBuilt)
                {
                    ObjectsMatchingBuildingBuiltState[i].SetActive(CurrentBuilding.IsBuilt);
                }
            }
            for (int i = 0; i < objectsOpposingBuildingBuiltState.Length; i++)
            {
                // Opposing objects are active exactly when the building is not built, the reverse
                // of the matching group.
                if (objectsOpposingBuildingBuiltState[i].activeSelf != !CurrentBuilding.IsBuilt)
                {
                    objectsOpposingBuildingBuiltState[i].SetActive(!CurrentBuilding.IsBuilt);
                }
            }

            int productionValue = 0;
            // An unbuilt building always shows 0, even if production entries exist.
            if(CurrentBuilding.IsBuilt){
                productionValue = this.GetProductionValue;
            }
            bool isPositive = productionValue > 0;
            // Gives, for example, "+5" with the Positive style, "0" with Normal, and "-2" with
            // Negative, which has no plus sign.
            ValueLabel.UpdateAll((isPositive? "+" : string.Empty) + productionValue, isPositive ? "Positive" : productionValue == 0 ? "Normal" : "Negative");
            LogRefresh();
        }

        #endregion

        #region Events

        /// <summary>
        /// Only building and castle production changes trigger a refresh.
        /// </summary>
        protected void CheckProductionChanged(ResourceProduction.ResourceProductionType productionType)
        {
            if (productionType != ResourceProduction.ResourceProductionType.BuildingProduction
                && productionType != ResourceProduction.ResourceProductionType.CastleProd)
            {
                return;
            }
            RefreshOnProductionChanged();
        }

        #endregion

        #region Monobehaviours Callbacks

        protected override void Start()
        {
            if (this.buildingNameDisplay != null)
            {
                this.buildingNameDisplay.LinkedBuilding = refBuilding;
                this.buildingNameDisplay.Refresh();
            }

            // Resolved before base.Start runs. RefreshOnProductionChanged returns early until
            // CurrentBuilding is set.
            this.CurrentBuilding = TPSingleton<Town.TownManager>.Instance.BuildingOwner.GetBuildingById(refBuilding.Id);
            if (this.CurrentBuilding != null)
            {
                // Construction refreshes the display, so the built-state objects switch as soon as
                // the building is built.
                this.CurrentBuilding.OnBuildingConstruction += TriggerEventsOnRefresh;
            }
            else
            {
                // With no live building, the unbuilt look is forced, because the refresh path
                // never runs for it.
                for (int i = 0; i < ObjectsMatchingBuildingBuiltState.Length; i++)
                {
                    ObjectsMatchingBuildingBuiltState[i].SetActive(false);
                }
                for (int i = 0; i < objectsOpposingBuildingBuiltState.Length; i++)
                {
                    objectsOpposingBuildingBuiltState[i].SetActive(true);
                }
            }
            base.Start();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (CurrentBuilding != null)
            {
                // Paired with the subscription in Start. It only applies when a building was
                // found.
                CurrentBuilding.OnBuildingConstruction -= TriggerEventsOnRefresh;
            }
        }

        #endregion

        #region Switch Methods

        protected override void TriggerEventsOnRefresh()
        {
            base.TriggerEventsOnRefresh();
            // Stops the production refresh when the base refresh step reports that refreshing is
            // not allowed.
            if (!CanRefresh)
            {
                return;
            }
            this.RefreshOnProductionChanged();
        }

        protected override void RegisterEvents(Resource newResource)
        {
            base.RegisterEvents(newResource);
            // Changes of any production type arrive here. CheckProductionChanged only passes on
            // building and castle changes.
            newResource.OnProductionTypeChanged += CheckProductionChanged;
        }

        protected override void UnregisterEvents()
        {
            if (LinkedResource == null)
            {
                return;
            }
            LinkedResource.OnProductionTypeChanged -= CheckProductionChanged;
        }
        #endregion
    }
}
