/*
 * Drives one social-relation action button in the villager popup and supplies its tooltip. The
 * button's interactivity and price colour follow the action data's CanTriggerAction and CanPay.
 * They are recomputed when the main villager's paying resource changes or when a relation of that
 * villager is created or removed. Tooltip content is rebuilt on request from the popup's current
 * villager and the villager in the relations page slot. It differs by TooltipType and by whether
 * the two already share a relation, and matrimony adds the break-up traits from the couple history
 * settings.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Framework;
using Framework.UI;
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Tooltip;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions;
using Kingdom.Run.Misc;
using Kingdom.Run.Resource;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Profiling;
using Kingdom.Run.Villager.Trait;
using Kingdom.Run.Villager.VillagerPopup;
using Sirenix.OdinInspector;
using TPLib;
using TPLib.Localization;
using TPLib.UI;
using TPLib.UI.Tooltips;
using TPLib.UI.Tooltips.TooltipClassInterface;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using GenericTooltipSystem = Kingdom.Application.Generic.Tooltip.GenericTooltipSystem;
using Button = UnityEngine.UI.Button;
using Slider = UnityEngine.UI.Slider;

namespace Kingdom.Run.Villager.SocialRelation.Display
{
	public class RelationActionDisplay : MonoBehaviour,ITooltipTitleClient,GenericTooltipSystem.TooltipClientInterfaces.ITooltipDescriptionClient,GenericTooltipSystem.TooltipClientInterfaces.ITooltipEmphasisClient,GenericTooltipSystem.TooltipClientInterfaces.ITooltipEffectsClient,GenericTooltipSystem.TooltipClientInterfaces.ITooltipTraitsClient
	{
		/// <summary>
		/// Holds the main and second villager and answers the can-pay and can-trigger checks; this
		/// component forwards villager changes to it.
		/// </summary>
		[SerializeField] private RelationActionData relationActionData;
		[SerializeField]private TextMeshProUGUI actionNameLabel;
		[SerializeField]private TextMeshProUGUI priceLabel;
		[SerializeField]private BetterButton button;
		[SerializeField]private DataColor cantPayColor;
		[SerializeField]private DataColor canPayColor;
		[SerializeField]private TPGenericTooltipDisplayer tooltipDisplayer;
		[SerializeField]private TooltipType tooltipType;

		/// <summary>
		/// These three are filled by RetrieveData each time the tooltip is built; they are not kept
		/// in sync with the popup.
		/// </summary>
		private VillagerPopupPageRelations villagerPopupPageRelations;
		private Kingdom.Run.Villager.Villager villager1;
		private Kingdom.Run.Villager.Villager villager2;

		public void ChangeMainVillager(Kingdom.Run.Villager.Villager villager)
		{
			// Listeners leave the previous main villager while relationActionData still refers to
			// it. They are attached to the new villager only when it is non-null.
			if (relationActionData.HasMainVillager)
			{
				TownManager.Instance.ResourcesOwner.GetResourceById(relationActionData.RefResource.Id).OnValueChanged -= RefreshOnResourceCostChanged;
				relationActionData.MainVillager.SocialRelations.OnNewRelationCreated -= RefreshRelationChanged;
				relationActionData.MainVillager.SocialRelations.OnRelationRemoved -= RefreshRelationChanged;
			}

			relationActionData.ChangeMainVillager(villager);
			
			if(villager!=null)
			{
				TownManager.Instance.ResourcesOwner.GetResourceById(relationActionData.RefResource.Id).OnValueChanged += RefreshOnResourceCostChanged;
				relationActionData.MainVillager.SocialRelations.OnNewRelationCreated += RefreshRelationChanged;
				relationActionData.MainVillager.SocialRelations.OnRelationRemoved += RefreshRelationChanged;
			}
		}

		public void Init()
		{
			actionNameLabel.text = Localizer.Get(relationActionData.LocalizationKey);
			priceLabel.text = relationActionData.CostText;
			
			// Labels are set once from the action data, and the button routes clicks through
			// TriggerAction.
			button.onClick.AddListener(TriggerAction);
		}

		public void Refresh()
		{
			// Button state and price colour are recomputed together, then the tooltip is asked to
			// refresh.
			button.Interactable = relationActionData.CanTriggerAction();
			priceLabel.color= relationActionData.CanPay()?canPayColor._Color:cantPayColor._Color;
			OnRefreshTooltip?.Invoke();
		}

		public void ChangeSecondVillager(Kingdom.Run.Villager.Villager villager)
		{
			relationActionData.ChangeSecondVillager(villager);
		}

		private void RefreshOnResourceCostChanged(int newValue)
		{
			button.Interactable = relationActionData.CanTriggerAction();
			priceLabel.color= relationActionData.CanPay()?canPayColor._Color:cantPayColor._Color;
			OnRefreshTooltip?.Invoke();
		}

		private void RefreshRelationChanged(Kingdom.Run.Villager.Villager relationVillager)
		{
			// A relation change for another villager only refreshes the tooltip. The button and
			// price update only when the change concerns the current second villager.
			if(relationActionData.SecondVillager==relationVillager)
			{
				button.Interactable = relationActionData.CanTriggerAction();
				priceLabel.color= relationActionData.CanPay()?canPayColor._Color:cantPayColor._Color;
			}			
			OnRefreshTooltip?.Invoke();
		}

		private void TriggerAction()
		{
			// The condition is checked again at click time, because resources or relations may
			// have changed since the last refresh.
			if (relationActionData.CanTriggerAction())
			{
				relationActionData.TriggerAction();
			}
		}

		private void Start()
		{
			// Registers this component as the client that supplies the title, description,
			// emphasis, effects and traits.
			tooltipDisplayer.SetTooltipClient(this, true);
		}

		public bool CanDisplayTooltip()
		{
			return true;
		}

		public string GetTitleTooltipText()
		{
			return Localizer.Get( relationActionData.TitleLocalizationKey);
		}

		public GenericTooltipSystem.TooltipClientInterfaces.StringCanDisplayTrait GetDescriptionTooltipText()
		{
			return Localizer.Get(relationActionData.DescriptionLocalizationKey);
		}

		public string GetEmphasisTooltipText()
		{
			// Only break-up actions have emphasis, and only while the two villagers have no
			// relation; every other case returns null.
			RetrieveData();
			
			if (tooltipType == TooltipType.BreakUp && villager2 != null)
			{
				bool hasRelationshipAlready = villager1.SocialRelations.GetRelationWith(villager2)!=null;
				return !hasRelationshipAlready ?Localizer.Get(relationActionData.EmphaseLocalizationKey):null;
			}

			return null;
		}

		public GenericTooltipSystem.TooltipClientInterfaces.ScaledSprite GetEmphasisTooltipIcon()
		{
			return null;
		}

		public GenericTooltipSystem.TooltipClientInterfaces.EffectsTooltipData[] GetEffectsTooltipTexts()
		{
			List<GenericTooltipSystem.TooltipClientInterfaces.EffectsTooltipData> tooltipTexts = new List<GenericTooltipSystem.TooltipClientInterfaces.EffectsTooltipData>();
			RetrieveData();
			
			// If no villager is in the relation slot, there is no effects section.
			if (villager2 == null)
			{
				return null;
			}
			
			bool hasRelationshipAlready = villager1.SocialRelations.GetRelationWith(villager2)!=null;

			// Without a relation, a break-up shows nothing and other actions show one line from
			// the first effect key. The relation lookup here is null, so the trait entry is null
			// and ShouldDisplayTrait is false.
			if (!hasRelationshipAlready)
			{ 
				if (tooltipType != TooltipType.BreakUp)
				{
					GenericTooltipSystem.TooltipClientInterfaces.EffectsTooltipData d=new GenericTooltipSystem.TooltipClientInterfaces.EffectsTooltipData(
						(Localizer.Get(relationActionData.EffectLocalizationKey[0])))
					{
						Traits = new GenericTooltipSystem.TooltipClientInterfaces.RefTrait[]
						{
							villager1.SocialRelations.GetRelationWith(villager2)?.GetCurrentTrait().ToRefTrait(Direction.RIGHT)
						},
						ShouldDisplayTrait = (villager1.SocialRelations.GetRelationWith(villager2)?.GetCurrentTrait())!=null
					};
					tooltipTexts.Add(d);
				}
				else
				{
					return null;
				}
			}
			else
			{
				Kingdom.Run.Villager.Trait.Trait finalTrait = villager1.SocialRelations.GetRelationWith(villager2).GetCurrentTrait();
				
				// Matrimony lists every break-up trait by name in one comma-separated string, but
				// only the first two get icons, placed right then left. With traits A, B and C,
				// the text reads "A, B, C" and the icons are A and B. With only one trait, the
				// second icon entry stays null.
				if (villager1.SocialRelations.GetRelationWith(villager2).Category==SocialRelationOwner.EnumCategory.Matrimony)
				{
					StringBuilder traitsString=new StringBuilder();
					GenericTooltipSystem.TooltipClientInterfaces.RefTrait[] data=new GenericTooltipSystem.TooltipClientInterfaces.RefTrait[2];
					for (int i = 0; i < TownManager.Instance.DatingOwner.CoupleHistorySettings.TraitsToGiveNormalBreakUp.Length; i++)
					{
						Kingdom.Run.Villager.Trait.Trait trait = TownManager.Instance.DatingOwner.CoupleHistorySettings.TraitsToGiveNormalBreakUp[i];
						if (i > 0)
						{
							traitsString.Append(",").AppendSpace();
						}
					
						traitsString.AppendLocalised(trait.NameLocaKey);

						if (i <= 1)
						{
							GenericTooltipSystem.TooltipClientInterfaces.RefTrait refTrait = new GenericTooltipSystem.TooltipClientInterfaces.RefTrait()
							{
								Alignment = 0,
								Direction = i%2==0?Direction.RIGHT:Direction.LEFT,
								Trait = trait,
							};
							data[i] = refTrait;
						}
					};
					
					// The first line names both villagers and the trait their relation currently
					// carries.
					GenericTooltipSystem.TooltipClientInterfaces.EffectsTooltipData ecstasy = new GenericTooltipSystem.TooltipClientInterfaces.EffectsTooltipData(Localizer.Format(relationActionData.EffectLocalizationKey[0],
						villager1.Identity.FullName,villager2.Identity.FullName,
						Localizer.Get(finalTrait.NameLocaKey)))
					{
						Traits = new GenericTooltipSystem.TooltipClientInterfaces.RefTrait[1]
						{
							new GenericTooltipSystem.TooltipClientInterfaces.RefTrait()
							{
								Alignment = 1,
								Direction = Direction.RIGHT,
								Trait = finalTrait
							}
						},
						ShouldDisplayTrait = (finalTrait!=null)
					};
					tooltipTexts.Add(ecstasy);
					
					GenericTooltipSystem.TooltipClientInterfaces.EffectsTooltipData traitsEffect = new GenericTooltipSystem.TooltipClientInterfaces.EffectsTooltipData(Localizer.Format(relationActionData.EffectLocalizationKey[1],traitsString))
					{
						Traits = data, 
						ShouldDisplayTrait = !string.IsNullOrEmpty(traitsString.ToString())
					};
					tooltipTexts.Add(traitsEffect);

					// A third effect key, when present, adds a line naming the second villager.
					if (relationActionData.EffectLocalizationKey.Length > 2)
					{
						GenericTooltipSystem.TooltipClientInterfaces.EffectsTooltipData additionalTraitEffect = new GenericTooltipSystem.TooltipClientInterfaces.EffectsTooltipData(Localizer.Format
							(relationActionData.EffectLocalizationKey[2],villager2.Identity.FullName));
						tooltipTexts.Add(additionalTraitEffect);
					}
				}
				else
				{
					// Other relation categories show only the first line, with the current
					// relation trait.
					GenericTooltipSystem.TooltipClientInterfaces.EffectsTooltipData ecstasy = new GenericTooltipSystem.TooltipClientInterfaces.EffectsTooltipData(Localizer.Format(relationActionData.EffectLocalizationKey[0],
						villager1.Identity.FullName,villager2.Identity.FullName,
						Localizer.Get(finalTrait.NameLocaKey)))
					{
						Traits = new GenericTooltipSystem.TooltipClientInterfaces.RefTrait[1]
						{
							new GenericTooltipSystem.TooltipClientInterfaces.RefTrait()
							{
								Alignment = 1,
								Direction = Direction.RIGHT,
								Trait = finalTrait
							}
						},
						ShouldDisplayTrait = (finalTrait!=null)
					};
					tooltipTexts.Add(ecstasy);
					
				}
			}


			return tooltipTexts.ToArray();
		}

		public Kingdom.Run.Villager.Trait.Trait[] GetTraitsForTooltip()
		{
			// Uses the villagers cached by the last RetrieveData call, and returns traits only for
			// a break-up between two related villagers.
			if (tooltipType != TooltipType.BreakUp || villager2 == null)
			{
				return null;
			}
			
			List<Kingdom.Run.Villager.Trait.Trait> finalTraits = new List<Kingdom.Run.Villager.Trait.Trait>();
			bool hasRelationshipAlready = villager1.SocialRelations.GetRelationWith(villager2)!=null;

			if (hasRelationshipAlready)
			{
				// The list starts with the relation's current trait, and a matrimony adds at most
				// the first two break-up traits. Three configured traits therefore give [current,
				// first, second].
				finalTraits.Add( villager1.SocialRelations.GetRelationWith(villager2).GetCurrentTrait());

				if (villager1.SocialRelations.GetRelationWith(villager2).Category==SocialRelationOwner.EnumCategory.Matrimony)
				{
					for (int i = 0; i < TownManager.Instance.DatingOwner.CoupleHistorySettings
						     .TraitsToGiveNormalBreakUp.Length; i++)
					{
						if(i>1)
						{
							break;
						}
						finalTraits.Add((TownManager.Instance.DatingOwner.CoupleHistorySettings.TraitsToGiveNormalBreakUp[i]));
					}
				}
			}
			else
			{
				return null;
			}
			return finalTraits.ToArray();
		}

		private void RetrieveData()
		{
			// The relations page is expected at index 1 of the popup pages. villager1 is the
			// popup's villager and villager2 is the one placed in the relation slot.
			villagerPopupPageRelations = UILinker.Instance.VillagerPopup.Pages[1] as VillagerPopupPageRelations;
			villager1 = UILinker.Instance.VillagerPopup.Villager;
			villager2 = villagerPopupPageRelations.RelationSlot.Villager;
		}

		public event Action OnRefreshTooltip = delegate { };
	}
}
