/*
 * Portrait panel showing a villager and that villager's relation to the villager open in the
 * popup. It tints the portrait and shows an icon chosen by relation category. It also feeds a
 * tooltip with the relation trait, its effects, the pair's affinity and the level. Changing the
 * portrait villager looks the relation up in the popup villager's list. ChangeRelation keeps a
 * single subscription to the owning villager's OnRelationsChanged, so the panel drops a relation
 * that disappears and refreshes otherwise. Each tooltip getter first calls RetrieveData, which
 * reloads both villagers and the trait.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Run.Villager.Affinity;
using Kingdom.Run.Villager.Identity.Portrait;
using Kingdom.Run.Villager.Slot;
using Kingdom.Run.Villager.Trait;
using Sirenix.Utilities;
using TPLib;
using TPLib.Localization;
using TPLib.UI.Tooltips;
using TPLib.UI.Tooltips.TooltipClassInterface;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.Villager.SocialRelation
{
    public class VillagerSocialRelationPortrait : VillagerPortraitPanel, ITooltipTitleClient, ITooltipClient, ITooltipDescriptionClient, ITooltipEffectsClient, ITooltipComputationClient, ITooltipValueClient
    {
        #region Fields

        /// <summary>
        /// The sprite and color dictionaries are both looked up by the relation category's name.
        /// </summary>
        [SerializeField] private Image relationCategoryImage;
        [SerializeField] private TPLib.DataSpriteDictionary spriteDictionary;
        [SerializeField] private GameObject relationCategoryImageBox;

        [SerializeField] private Image coloredPortraitImage;
        [SerializeField] private TPLib.DataColorDictionary colorDictionary;

        [SerializeField] private TPGenericTooltipDisplayer tooltipDisplayer;

        /// <summary>
        /// villager1 is the popup villager and villager2 the portrait villager. trait is looked up
        /// in villager1's traits.
        /// </summary>
        private Relation relation;
        private Kingdom.Run.Villager.Trait.Trait trait;
        private Villager villager1;
        private Villager villager2;

        #endregion

        #region Events

        public event Action<Villager> OnVillagerChanged = (Villager a) => { };
        public event Action OnRefreshTooltip = () => { };

        #endregion

        public override void ChangeVillager(Villager newVillager)
        {
            base.ChangeVillager(newVillager);

            RefreshOnVillagerChanged(newVillager);
        }
        /// <summary>
        /// Unsubscribes from the old relation's owner before replacing it, so the panel listens to
        /// at most one villager. The tooltip refreshes even when the new relation is null.
        /// </summary>
        public void ChangeRelation(Relation newRelation)
        {
            if (relation != null)
            {
                relation.GetVillager().SocialRelations.OnRelationsChanged -= RefreshAfterRelationCheck;
            }

            relation = newRelation;
            if (newRelation != null)
            {
                newRelation.GetVillager().SocialRelations.OnRelationsChanged += RefreshAfterRelationCheck;
            }

            OnRefreshTooltip.Invoke();
        }
        public override void Refresh()
        {
            base.Refresh();

            // Stays empty when there is no relation, and that empty string is then the key for
            // both dictionary lookups.
            string relationCategoryString = string.Empty;

            if (relation != null)
            {
                relationCategoryString = relation.Category.ToString();
            }

            if (relationCategoryImage != null)
            {
                if (spriteDictionary != null)
                {
                    relationCategoryImage.sprite = spriteDictionary.GetSpriteById(relationCategoryString);

                    // The box is hidden when no sprite exists for the key, and shown again once
                    // one does.
                    if (relationCategoryImage.sprite == null && relationCategoryImageBox != null)
                    {
                        relationCategoryImageBox.gameObject.SetActive(false);
                    }
                    else if(relationCategoryImageBox != null && !relationCategoryImageBox.gameObject.activeSelf)
                    {
                        relationCategoryImageBox.gameObject.SetActive(true);
                    }
                }
                else if (relationCategoryImageBox != null && relationCategoryImageBox.gameObject.activeSelf)
                {
                    relationCategoryImageBox.gameObject.SetActive(false);
                }
            }

            if (coloredPortraitImage != null)
            {
                if (colorDictionary != null)
                {
                    var newColor = colorDictionary.GetColorById(relationCategoryString);
                    // The colour is applied only when the dictionary returns a value; otherwise
                    // the previous tint stays. The image is activated whenever a dictionary is
                    // assigned.
                    if (newColor != null)
                    {
                        coloredPortraitImage.color = newColor.Value;
                    }

                    if (!coloredPortraitImage.gameObject.activeSelf)
                    {
                        coloredPortraitImage.gameObject.SetActive(true);
                    }
                }
                else if (coloredPortraitImage.gameObject.activeSelf)
                {
                    coloredPortraitImage.gameObject.SetActive(false);
                }
            }

            OnRefreshTooltip.Invoke();
        }

        #region Monobehaviour

        protected override void Awake()
        {
            base.Awake();
            // Registers this panel as its displayer's tooltip client, so tooltipDisplayer must be
            // assigned.
            tooltipDisplayer.SetTooltipClient(this);
        }

        #endregion


        #region Private

        /// <summary>
        /// Clears the relation when either villager is missing, or when the owner no longer has any
        /// relation with the other villager. It checks only that some relation exists, not that it
        /// is the same object.
        /// </summary>
        private void CheckRelationChanged()
        {
            if (relation != null)
            {
                Villager villager = relation.GetVillager();
                Villager otherVillager = relation.GetOtherVillager();

                if (villager != null && otherVillager != null)
                {
                    // relation doesn't exist anymore
                    if (relation.GetVillager().SocialRelations.GetRelationWith(otherVillager) == null)
                    {
                        ChangeRelation(null);
                    }
                }
                else
                {
                    ChangeRelation(null);
                }
            }
        }

        /// <summary>
        /// Refresh is skipped when the check has just cleared the relation.
        /// </summary>
        private void RefreshAfterRelationCheck()
        {
            CheckRelationChanged();
            if (relation != null)
            {
                Refresh();
            }
        }

        /// <summary>
        /// The relation is always taken from the popup villager's list, so the panel shows the
        /// popup villager's side.
        /// </summary>
        private void RefreshOnVillagerChanged(Villager villager)
        {
            if (villager != null && TPSingleton<UILinker>.Instance.VillagerPopup.Villager.SocialRelations.HasARelationWith(villager))
            {
                ChangeRelation(TPSingleton<UILinker>.Instance.VillagerPopup.Villager.SocialRelations.GetRelationWith(villager));
            }
            else
            {
                ChangeRelation(null);
            }

            Refresh();


            OnVillagerChanged?.Invoke(villager);
        }

        #endregion



        #region ITooltipClient
        /// <summary>
        /// Reloads the data on each call, so the answer follows the current popup and portrait
        /// villagers.
        /// </summary>
        public bool CanDisplayTooltip()
        {
            RetrieveData();
            return relation != null && villager1 != null && villager2 != null;
        }

        public string GetTitleTooltipText()
        {
            RetrieveData();

            if (!CanDisplayTooltip())
            {
                return null;
            }

            return Localizer.Get(trait.NameLocaKey);
        }
        public StringCanDisplayTrait GetDescriptionTooltipText()
        {
            RetrieveData();

            if (!CanDisplayTooltip())
            {
                return null;
            }

            // The key is built from the category name, for example
            // "SocialRelation_Type_Matrimony", and inserted into the type template.
            return Localizer.Format("Trait_Tooltip_RelationTraitType", Localizer.Get("SocialRelation_Type_" + ""+relation.Category.ToString()));
        }
        public EffectsTooltipData[] GetEffectsTooltipTexts()
        {
            List<EffectsTooltipData> effects = new List<EffectsTooltipData>();

            RetrieveData();

            if (!CanDisplayTooltip())
            {
                return null;
            }

            if (villager2 == null)
            {
                return null;
            }
            // Returns null rather than an empty array when the trait has no effects; otherwise one
            // entry per effect.
            if (trait.TraitEffects == null || trait.TraitEffects.Length == 0)
            {
                return null;
            }

            for (int i = 0; i < trait.TraitEffects.Length; i++)
            {
                effects.Add(new EffectsTooltipData(trait.TraitEffects[i].FullEffectDescLocalised));
            }

            return effects.ToArray();
        }
        public ImportanceString[] GetComputationDetailsTooltipTexts()
        {
            RetrieveData();

            if (!CanDisplayTooltip())
            {
                return null;
            }

            // An affinity of 0.5 or more picks the positive wording. Example: 0.62 is shown as a
            // percentage with positive wording, while 0.4 gets the negative one.
            float affinityOfCouple = CoupleAffinityCalculation.GetAffinity(villager1, villager2, false);

            StringBuilder affinityLocalisation = new StringBuilder();
            affinityLocalisation.Append(Localizer.Format("Trait_Tooltip_RelationAffinity", Framework.Extensions.ShowAsPercentage(affinityOfCouple), affinityOfCouple >= 0.5f ? Localizer.Get("Trait_Tooltip_RelationAffinityPositives") : Localizer.Get("Trait_Tooltip_RelationAffinityNegatives")));
            return new ImportanceString[] { affinityLocalisation.ToImportanceString(0) };
        }
        public string GetTotalValueTooltipText()
        {
            RetrieveData();

            if (!CanDisplayTooltip())
            {
                return null;
            }

            // Shows the level against the category's maximum, for example level 2 out of 3.
            return Localizer.Format("Trait_Tooltip_RelationLevel", relation.Level, SocialRelationOwner.Instance.GetMaxLevelForCategory(relation.Category));
        }

        /// <summary>
        /// The trait is reloaded only when a relation and a popup villager exist; otherwise it
        /// keeps its previous value.
        /// </summary>
        private void RetrieveData()
        {
            villager1 = TPSingleton<UILinker>.Instance.VillagerPopup.Villager;
            villager2 = PortraitVillager;
            if (relation != null && villager1 != null)
            {
                trait = villager1.TraitsOwner.GetTrait(relation.TraitId);
            }
        }
        #endregion
    }
}
