/*
 * Shows one need slot of a citizen, chosen by a target level. When the citizen's level has reached
 * that level, the slot unlocks and binds the owner's QuantifiedNeed at that index; otherwise it
 * shows a locked look with the required level and its own locked tooltip. While bound, it listens
 * to the need's updates and to the town resource the need consumes, and recolours the gauge by
 * whether the stock covers the amount needed. It also passes the need to a tooltip displayer, a
 * generic tooltip, a bubble, an optional trait group display and an optional label showing the
 * resource change from the need's effects.
 */
using Framework;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Citizen.Need.NeedEffect;
using Kingdom.Run.Villager.Trait.Display;
using System;
using System.Linq;
using TMPro;
using TPLib;
using TPLib.Localization;
using TPLib.UI.Tooltips;
using TPLib.UI.Tooltips.TooltipClassInterface;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.Villager.Citizen.Need.Display
{
    public class NeedDisplay : MonoBehaviour, ITooltipTitleClient, ITooltipDescriptionClient
    {
        #region Fields + Properties
        [SerializeField]
        private Color haveResourceColor = Color.white;
        [SerializeField]
        private Color notHaveResourceColor = Color.white;

        [SerializeField]
        private Need refNeed;
        [SerializeField]
        private GameObject lockedApperance;
        [SerializeField]
        private GameObject unlockedApperance;
        [SerializeField]
        private Image remainingTimeGauge;
        [SerializeField]
        private Image resourceIcon;
        [SerializeField]
        private DataSpriteDictionary resourceIconsDictionary;
        [SerializeField]
        private Image availableImage;
        [SerializeField]
        private Sprite availableSprite;
        [SerializeField]
        private Sprite unavailableSprite;
        [SerializeField]
        private TextMeshProUGUI levelLabel;
        [SerializeField]
        private TraitGroupDisplay linkedTraitGroupDisplay = null;
        [SerializeField]
        private TextMeshProUGUI linkedPrestigeDisplay = null;
        [SerializeField]
        private NeedTooltipDisplayer linkedDisplayer;
        [SerializeField]
        private TPGenericTooltipDisplayer genericTooltipDisplayer = null;
        [SerializeField]
        private TPGenericTooltipDisplayer lockedGenericTooltipDisplayer = null;
        [SerializeField]
        private NeedBubbleDisplayer linkedBubbleDisplayer;

        [SerializeField]
        private Need.NeedCategory needCategory;

        /// <summary>
        /// Null while the slot is locked or has no owner.
        /// </summary>
        public QuantifiedNeed LinkedNeed { get; private set; } = null;

        public Need RefNeed => refNeed;

        // Need Level
        private int targetLevel = 0;
        /// <summary>
        /// Starts locked, so Refresh shows the locked look until ChangeNeedOwner finds the
        /// citizen's level high enough. The targetLevel above is both the required level and the
        /// index into the owner's needs.
        /// </summary>
        private bool locked = true;

        private NeedOwner needOwner;

        // Effect
        private NeedEffect.AddTraitNeedEffect satisfiedAddTraitNeedEffect = null;
        /// <summary>
        /// These caches hold the first effect of each type from the need's satisfied and
        /// unsatisfied lists. They are recomputed only by ChangeLinkedTraits and
        /// ChangeLinkedProducedResource.
        /// </summary>
        private NeedEffect.AddTraitNeedEffect unsatisfiedAddTraitNeedEffect = null;
        private NeedEffect.ChangeResourceNeedEffect satisfiedChangeResourceNeedEffect = null;
        private NeedEffect.ChangeResourceNeedEffect unsatisfiedChangeResourceNeedEffect = null;
        #endregion Fields + Properties

        #region Generic Tooltip
        /// <summary>
        /// Initialised with an empty delegate, so it can be raised without a null check.
        /// </summary>
        public event Action OnRefreshTooltip = delegate { };
        #endregion Generic Tooltip

        public void ChangeNeedOwner(NeedOwner newNeedOwner)
        {
            needOwner = newNeedOwner;

            if(needOwner != null)
            {
                // For example, with targetLevel 2 and a citizen at level 3, the slot unlocks and
                // binds QuantifiedNeeds[2].
                if(needOwner.LinkedCitizen.CurrentLevel >= targetLevel)
                {
                    locked = false;
                    QuantifiedNeed correspondingNeed = needOwner.QuantifiedNeeds[targetLevel];
                    ChangeNeed(correspondingNeed);
                }
                else
                {
                    locked = true;
                    ChangeNeed(null);
                }
            }
            else
            {
                // With no owner the need is cleared, but the locked flag keeps its previous value.
                ChangeNeed(null);
            }
        }

        public void ChangeNeed(QuantifiedNeed newNeed)
        {
            if(LinkedNeed != null)
			{
                // Handlers come off the old need and its resource before rebinding, so the old
                // need stops refreshing this slot. The lookup uses the old need's resource id.
                LinkedNeed.OnNeedUpdated -= RefreshAll;
                TownManager.Instance.ResourcesOwner.GetResourceById(LinkedNeed.Need.ResourceNeeded.Id).OnResourceChanged -= RefreshGauge;
            }

            LinkedNeed = newNeed;
            linkedDisplayer?.ChangeNeed(LinkedNeed);
            genericTooltipDisplayer?.SetTooltipClient(LinkedNeed, true);
            linkedBubbleDisplayer?.ChangeNeed(LinkedNeed);

            if(LinkedNeed != null)
            {
                LinkedNeed.OnNeedUpdated += RefreshAll;
                // The effect caches are recomputed only for displays that exist. Without a trait
                // group display, the AddTrait caches keep their earlier values.
                if(linkedTraitGroupDisplay != null)
				{
                    ChangeLinkedTraits();
                }
                if(linkedPrestigeDisplay != null)
				{
                    ChangeLinkedProducedResource();
                }
            }
            else
            {
                if (linkedTraitGroupDisplay != null)
                {
                    linkedTraitGroupDisplay.ChangeTrait(null);
                    linkedTraitGroupDisplay.ChangeNeed(null);
                }

                if (linkedPrestigeDisplay != null)
                {
                    linkedPrestigeDisplay.text = "0";
                }
            }

            if (LinkedNeed != null)
            {
                resourceIcon.sprite = resourceIconsDictionary.GetSpriteById(LinkedNeed.Need.ResourceNeeded.Id);

                // Listening to the consumed resource keeps the gauge colour in step with the
                // town's stock.
                TownManager.Instance.ResourcesOwner.GetResourceById(LinkedNeed.Need.ResourceNeeded.Id).OnResourceChanged += RefreshGauge;
            }
        }


        public void Refresh()
        {
            // The locked look is used only when a level label is assigned; otherwise the unlocked
            // branch runs.
            if(locked && levelLabel != null)
            {
                lockedApperance.SetActive(true);
                unlockedApperance.SetActive(false);

                // The required level is shown one-based and padded to two digits. For example,
                // targetLevel 4 shows "05".
                levelLabel.text = Localizer.Format("VillagerPopup_Needs_LevelAbbreviation", (targetLevel + 1).ToString("00"));

                if (linkedTraitGroupDisplay != null)
                {
                    linkedTraitGroupDisplay.Hide();
                }
            }
            else
            {
                RefreshTraitGroupDisplay();
                
                lockedApperance.SetActive(false);
                unlockedApperance.SetActive(true);

                RefreshGauge();

                if (linkedPrestigeDisplay != null)
                {
                    // The satisfied effect's value is used only when the need was satisfied this
                    // month and such an effect exists. Otherwise the unsatisfied effect's value is
                    // used, or "0" when there is none. The "+##" format turns 3 into "+3".
                    if(LinkedNeed.SatisfiedThisMonth && satisfiedChangeResourceNeedEffect != null)
                    {
                        linkedPrestigeDisplay.text = satisfiedChangeResourceNeedEffect.ResourceChangeValue.ToString("+##");
                    }
                    else
                    {
                        linkedPrestigeDisplay.text = unsatisfiedChangeResourceNeedEffect != null ? unsatisfiedChangeResourceNeedEffect.ResourceChangeValue.ToString("+##") : "0";
                    }
                }
            }
        }

        /// <summary>
        /// Sets which level and need index this slot stands for and marks it locked.
        /// ChangeNeedOwner later decides whether it unlocks.
        /// </summary>
        public void SetLockedAt(int level)
		{
            this.targetLevel = level;
            locked = true;
		}

        private void ChangeLinkedProducedResource()
        {
            // A null effects list gives a null cache through the null-conditional operator.
            satisfiedChangeResourceNeedEffect = LinkedNeed.Need.SatisfiedEffects?.FirstOrDefault(x => x is NeedEffect.ChangeResourceNeedEffect) as NeedEffect.ChangeResourceNeedEffect;
            unsatisfiedChangeResourceNeedEffect = LinkedNeed.Need.UnsatisfiedEffects?.FirstOrDefault(x => x is NeedEffect.ChangeResourceNeedEffect) as NeedEffect.ChangeResourceNeedEffect;
        }

        /// <summary>
        /// Uses the first AddTrait effect of each list. The trait is shown only if the citizen's
        /// villager already has it, and satisfied is checked before unsatisfied; otherwise the
        /// group display is cleared.
        /// </summary>
        private void ChangeLinkedTraits()
        {
            if(LinkedNeed != null)
            {
                satisfiedAddTraitNeedEffect = LinkedNeed.Need.SatisfiedEffects.FirstOrDefault(x => x is NeedEffect.AddTraitNeedEffect) as NeedEffect.AddTraitNeedEffect;
                unsatisfiedAddTraitNeedEffect = LinkedNeed.Need.UnsatisfiedEffects.FirstOrDefault(x => x is NeedEffect.AddTraitNeedEffect) as NeedEffect.AddTraitNeedEffect;



                if (satisfiedAddTraitNeedEffect != null && needOwner.LinkedCitizen.Villager.TraitsOwner.Traits.ContainsKey(satisfiedAddTraitNeedEffect.Trait.Id))
                {
                    linkedTraitGroupDisplay.ChangeTrait(needOwner.LinkedCitizen.Villager.TraitsOwner.Traits[satisfiedAddTraitNeedEffect.Trait.Id]);
                    linkedTraitGroupDisplay.ChangeNeed(LinkedNeed);
                }
                else if(unsatisfiedAddTraitNeedEffect != null && needOwner.LinkedCitizen.Villager.TraitsOwner.Traits.ContainsKey(unsatisfiedAddTraitNeedEffect.Trait.Id))
                {
                    linkedTraitGroupDisplay.ChangeTrait(needOwner.LinkedCitizen.Villager.TraitsOwner.Traits[unsatisfiedAddTraitNeedEffect.Trait.Id]);
                    linkedTraitGroupDisplay.ChangeNeed(LinkedNeed);
                }
                else
                {                    
                    linkedTraitGroupDisplay.ChangeTrait(null);
                    linkedTraitGroupDisplay.ChangeNeed(null);
                }
            }
        }

        /// <summary>
        /// Removes both the need's OnNeedUpdated and the resource's OnResourceChanged
        /// subscriptions.
        /// </summary>
        private void OnDestroy()
        {
            if (LinkedNeed != null)
            {
                LinkedNeed.OnNeedUpdated -= RefreshAll;
                // TownManager can already be gone during teardown, and in that case the resource
                // unsubscription is skipped.
                if (TownManager.Instance != null)
                {
                    TownManager.Instance.ResourcesOwner.GetResourceById(LinkedNeed.Need.ResourceNeeded.Id).OnResourceChanged -= RefreshGauge;
                }
            }
        }

        /// <summary>
        /// Runs on each OnNeedUpdated. It recolours the gauge, recomputes the trait caches and
        /// visibility, and rewrites the prestige label. The resource-change caches are left as
        /// ChangeNeed set them.
        /// </summary>
        private void RefreshAll()
        {
            RefreshGauge();

            if(linkedTraitGroupDisplay != null)
			{
                if(LinkedNeed != null)
				{
                    ChangeLinkedTraits();
                }
                RefreshTraitGroupDisplay();
            }

            if (linkedPrestigeDisplay != null)
            {
                if (LinkedNeed != null)
                {
                    if (LinkedNeed.SatisfiedThisMonth && satisfiedChangeResourceNeedEffect != null)
                    {
                        linkedPrestigeDisplay.text = satisfiedChangeResourceNeedEffect.ResourceChangeValue.ToString("+##");
                    }
                    else
                    {
                        linkedPrestigeDisplay.text = unsatisfiedChangeResourceNeedEffect != null ? unsatisfiedChangeResourceNeedEffect.ResourceChangeValue.ToString("+##") : "0";
                    }
                }
                else
                {
                    linkedPrestigeDisplay.text = "0";
                }
            }
        }
        private void RefreshGauge()
        {
            // The gauge is hidden whenever no need is bound.
            remainingTimeGauge.enabled = LinkedNeed != null;

            if (LinkedNeed != null)
            {
                // For example, with a stock of 8 and FinalAmountNeeded of 10, the gauge takes
                // notHaveResourceColor and the unavailable sprite.
                bool haveEnoughtResource = TownManager.Instance.ResourcesOwner.GetResourceById(LinkedNeed.Need.ResourceNeeded.Id).CurrentValue >= LinkedNeed.FinalAmountNeeded;
                remainingTimeGauge.color = haveEnoughtResource ? haveResourceColor : notHaveResourceColor;
                availableImage.sprite = haveEnoughtResource ? availableSprite : unavailableSprite;
            }
        }
        private void RefreshTraitGroupDisplay()
        {
            // The trait group is shown only while a trait is linked to it.
            if (linkedTraitGroupDisplay != null && linkedTraitGroupDisplay.LinkedTrait != null)
            {
                linkedTraitGroupDisplay.Show();
                linkedTraitGroupDisplay.Refresh();
            }
            else if (linkedTraitGroupDisplay != null)
            {
                linkedTraitGroupDisplay.Hide();
            }
        }

        #region Unity's Methods
        private void Start()
        {
            // The locked tooltip uses this component as its client, so its title and description
            // come from the methods below.
            lockedGenericTooltipDisplayer?.SetTooltipClient(this, true);
        }
        #endregion Unity's Methods

        #region Generic Tooltip
        public bool CanDisplayTooltip()
        {
            return true;
        }
        public StringCanDisplayTrait GetDescriptionTooltipText()
        {
            int neededLevel = targetLevel + 1;
            // For example, targetLevel 2 gives a needed level of 3. The category's localization
            // key is built from the enum name.
            return Localizer.Format("VillagerPopup_Needs_LockedDescription", Localizer.Get("VillagerPopup_Needs_Category_" + needCategory.ToString()), neededLevel);
        }

        public string GetTitleTooltipText()
        {
            return Localizer.Get("VillagerPopup_Needs_LockedTitle");
        }
        #endregion Generic Tooltip
    }
}
