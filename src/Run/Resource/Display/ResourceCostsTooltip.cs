/*
 * A tooltip that lists a title, a description and the costs of an action. It adds an extra box
 * when a discountable cost can be covered by the builder's assigned tickets. SetContent only
 * stores the keys and the costs; the texts and cost slots are built in RefreshContent when the
 * tooltip base refreshes. A localization change refreshes the tooltip again while it has follow
 * data, so its texts switch language in place.
 */
using UnityEngine;

using TPLib;
using TPLib.Localization;
using TPLib.UI;

using Kingdom.Run.Resource;
using Kingdom.Run.Town;
using UnityEngine.UI;
using TMPro;

namespace Kingdom.Run.Resource.Display
{
    public class ResourceCostsTooltip : TooltipBase
    {
        #region Costs
        public ResourceCosts ResourceCosts { get; private set; }
        #endregion

        #region Linked data
        /// <summary>
        /// Null when the tooltip's follow element is of another type.
        /// </summary>
        public DirectedFollowElement DirectedFollowElement => FollowElement as DirectedFollowElement;
        #endregion

        #region Content
        [SerializeField]
        private TextMeshProUGUI titleText;

        [SerializeField]
        private TextMeshProUGUI descriptionText;

        [SerializeField]
        private ResourceCostDisplay[] resourceCostDisplays;

        [SerializeField]
        private GameObject builderBoxGameObject;

        [SerializeField]
        private GameObject descriptionSpace;

        [SerializeField]
        private TextMeshProUGUI builderDescription;

        [SerializeField]
        private DataColor builderTextColor;
        #endregion

        #region Localization keys
        private string descriptionLocaKey;
        private string titleLocaKey;
        #endregion

        #region Set content
        /// <summary>
        /// Nothing is redrawn here; the new content appears on the next RefreshContent.
        /// </summary>
        public void SetContent(string titleKey, string descriptionKey, ResourceCosts newCosts)
        {
            titleLocaKey = titleKey;
            descriptionLocaKey = descriptionKey;

            ResourceCosts = newCosts;
        }
        #endregion

        #region Tooltip base methods
        protected override void Awake()
        {
            base.Awake();

            // Subscribed for the whole life of the object and removed in OnDestroy.
            Localizer.onLocalize += RefreshTextAndMove;
        }

        protected override bool CanBeDisplayed()
        {
            return true;
        }

        protected override void RefreshContent()
        {
            //Title
            titleText.text = Localizer.Get(titleLocaKey);

            //Description
            descriptionText.text = Localizer.Get(descriptionLocaKey);

            // When the costs are discountable, this reads TownManager.Instance to get the ticket
            // count.
            bool builderCanPay = ResourceCosts != null && ResourceCosts.CanBeDiscounted && TownManager.Instance.BuildingOwner.Builder.AssignedTickets > 0;

            //If there is a builderCanPayBox
            builderBoxGameObject.SetActive(builderCanPay);

            //Text
            if (builderCanPay)
            {
                // Fills the localized template with the builder color as RGB hex (without alpha)
                // and the current ticket count.
                builderDescription.text = Localizer.Format("Builder_ResourceCostsTooltip_UseTickets", ColorUtility.ToHtmlStringRGB(builderTextColor._Color), TownManager.Instance.BuildingOwner.Builder.AssignedTickets);
            }

            //Cost
            bool hasCost = ResourceCosts?.Costs != null;

            RefreshCosts();

            // The space below the description shows whenever the builder box or a cost list is
            // shown; a tooltip with no costs and no usable tickets hides it.
            descriptionSpace.SetActive(builderCanPay || hasCost);
        }
        #endregion

        #region Unity methods
        private void OnDestroy()
        {
            Localizer.onLocalize -= RefreshTextAndMove;
        }
        #endregion

        #region Refresh cost
        private void RefreshCosts()
        {
            if (ResourceCosts != null)
            {
                // Unlike ResourceCostsGroupDisplay, this rebinds every slot on each refresh. When
                // ResourceCosts is null, every slot is hidden.
                for (int i = 0; i < resourceCostDisplays.Length; i++)
                {
                    bool validIndex = ResourceCosts?.Costs != null && i < ResourceCosts.Costs.Length;

                    resourceCostDisplays[i].gameObject.SetActive(validIndex);

                    if (validIndex)
                    {
                        resourceCostDisplays[i].ChangeCost(ResourceCosts.Costs[i]);
                        resourceCostDisplays[i].Refresh();
                    }
                }
            }
            else
            {
                for (int i = 0; i < resourceCostDisplays.Length; i++)
                    resourceCostDisplays[i].gameObject.SetActive(false);
            }
        }
        #endregion

        /// <summary>
        /// Refreshes only while the tooltip has follow data; a tooltip without follow data is left
        /// as it is.
        /// </summary>
        private void RefreshTextAndMove()
        {
            if(DirectedFollowElement.CurrentFollowDatas != null)
                Refresh();
        }
    }
}
