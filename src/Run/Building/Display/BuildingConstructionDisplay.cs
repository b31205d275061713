/*
 * One entry in a buildings timeline. It shows a building's icon and localized name, what the
 * building produces, and a notification sprite that reflects whether the building is built,
 * payable or locked. ChangeBuilding links the entry to a building and subscribes Refresh to each
 * of that building's cost resources, so the payable state is redrawn when those amounts change.
 * Refresh and GetWord dereference LinkedBuilding and buildingsTimeline without checks, so they
 * expect ChangeBuilding to have run first. ChangeLinkedBuilding is the toggle callback that opens
 * the construction popup on this entry's building. The entry is also a single-word tooltip client
 * that explains why the building can or cannot be built.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;

using TPLib;
using TPLib.Localization;
using TPLib.Localization.Fonts;

using TMPro;
using DG.Tweening;
using Kingdom.Run.Building.Construction.ConstructionPopup;
using Kingdom.Run.Service;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Run.Town;
using Kingdom.Application.Generic;
using TPLib.UI.Tooltips;

namespace Kingdom.Run.Building.Display
{
	public class BuildingConstructionDisplay : MonoBehaviour, ITooltipSingleWordClient
	{
		/// <summary>
		/// Localization keys for the tooltip word that GetWord returns.
		/// </summary>
		public static class Constants
		{
			public const string NonBuildable = "BuildingsTimeline_NonBuildable";
			public const string Buildable = "BuildingsTimeline_Buildable";
			public const string NeedBuilding = "BuildingsTimeline_NeedBuilding";
		}
		
		
		//fields reference
		[SerializeField] private TextMeshProUGUI nameLabel;
		[SerializeField] private Image buildingIcon;
		
		[Header("Dictionaries"), Space(8)] 
		
		[SerializeField] private DataSpriteDictionary buildingIconDictionary;

		[Header("Sprites"), Space(8)] 
		
		[SerializeField] private Image notifIcon;
		
		[SerializeField] private Sprite positiveNotifSprite;
		[SerializeField] private Sprite negativeNotifSprite;
		
		[Header("Production"), Space(8)]

		[SerializeField] private DataSpriteDictionary prodSprites;
        [SerializeField] private TPGenericTooltipDisplayer tooltipDisplayerNotificationDot;

		[FormerlySerializedAs("oneResourceProdDisplay")]
		[SerializeField] private BuildingProducibleThingDisplay oneThingProdDisplay;
		[FormerlySerializedAs("twoResourcesProdDisplay")]
		[SerializeField] private BuildingProducibleThingDisplay[] twoThingsProdDisplay;


		/// <summary>
		/// When set, Refresh syncs the toggle with whichever building the construction popup is
		/// showing.
		/// </summary>
		[SerializeField] private bool canBeSelected;
		
		[SerializeField] private Toggle toggle;

		[SerializeField] private LocalizedFont localizedFont;


		/// <summary>
		/// The entry compares LinkedBuilding's index in this timeline's Buildings list with
		/// CurrentBuildingLevel to decide whether its building is the next one to build.
		/// </summary>
		private BuildingsTimeline buildingsTimeline;
		
		
		private RectTransform rectTransform;
		/// <summary>
		/// Scale pulse played when the entry is selected; built once in Start and replayed with
		/// Restart.
		/// </summary>
		private Sequence selectSequence;
		

		public Building LinkedBuilding { get; private set; }

		public event System.Action OnRefreshTooltip = () => { };


		/// <summary>
		/// Fetched on first access and cached, so it works even before Start.
		/// </summary>
		public RectTransform RectTransform { get { return rectTransform ?? (rectTransform = GetComponent<RectTransform>()); } }

		public Toggle Toggle { get { return toggle; } }


		void Start()
		{
			Localizer.onLocalize += RefreshText;
            
            tooltipDisplayerNotificationDot.SetTooltipClient(this, true);
			
			selectSequence = DOTween.Sequence();
			// Without auto-kill off, the sequence would be destroyed after it first completed and
			// Restart could not replay it.
			selectSequence.SetAutoKill(false);
			selectSequence.Pause();
			// Scales to 104% over 0.25 seconds with an OutBack overshoot; nothing in the sequence
			// scales back down.
			selectSequence.Append(RectTransform.DOScale(Vector3.one * 1.04f, 0.25f).SetEase(Ease.OutBack));
		}

		void OnDestroy()
		{
			Localizer.onLocalize -= RefreshText;

			// Removes the handlers ChangeBuilding added to the cost resources, but only while the
			// TownManager still exists at teardown.
			if (LinkedBuilding != null && TownManager.Exist())
			{
				for (var i = 0; i < LinkedBuilding.ResourceCosts.Costs.Length; i++)
				{
					TownManager.Instance.ResourcesOwner.GetResourceById(LinkedBuilding.ResourceCosts.Costs[i].Resource.Id).OnResourceChanged -= Refresh;
				}
			}
		}


		public void ChangeBuilding(Building newBuilding, BuildingsTimeline newBuildingsTimeline)
		{
			// Relinking the same instance is skipped; otherwise the old building's handlers are
			// removed before new ones are added, so each cost resource keeps one Refresh handler
			// per entry.
			if (LinkedBuilding == newBuilding)
				return;

			if (LinkedBuilding != null)
			{
				for (var i = 0; i < LinkedBuilding.ResourceCosts.Costs.Length; i++)
				{
					TownManager.Instance.ResourcesOwner.GetResourceById(LinkedBuilding.ResourceCosts.Costs[i].Resource.Id).OnResourceChanged -= Refresh;
				}
			}
			
			// The stored building is the BuildingOwner's instance looked up by id, not the
			// argument itself; the null check below covers a lookup that returns nothing.
			LinkedBuilding = TownManager.Instance.BuildingOwner.GetBuildingById(newBuilding.Id);
			
			buildingsTimeline = newBuildingsTimeline;

			if (LinkedBuilding != null)
			{
				for (var i = 0; i < LinkedBuilding.ResourceCosts.Costs.Length; i++)
				{
					TownManager.Instance.ResourcesOwner.GetResourceById(LinkedBuilding.ResourceCosts.Costs[i].Resource.Id).OnResourceChanged += Refresh;
				}
			}
		}

		public void ChangeLinkedBuilding(bool isOn)
		{
			// Ignores toggle-off events and gives up if no timeline is linked, if the building is
			// not at the current level, or if the popup already shows this building.
			if (!isOn)
				return;
			
			if (buildingsTimeline == null)
				return;
			
			if (buildingsTimeline.Buildings.IndexOf(LinkedBuilding) != buildingsTimeline.CurrentBuildingLevel)
				return;
			
			if (UILinker.Instance.ConstructionPopup.LinkedBuilding == LinkedBuilding)
				return;

			// The null-conditional covers a toggle event that arrives before Start has built the
			// sequence.
			selectSequence?.Restart();
			
			UILinker.Instance.ConstructionPopup.ChangeBuilding(LinkedBuilding);
			UILinker.Instance.ConstructionPopup.RefreshBuildingInfo();
		}
		
		public void Highlight()
		{
		}
			

		public void Refresh()
		{
			buildingIcon.sprite = buildingIconDictionary.GetSpriteById(LinkedBuilding.Id);

			// Collects everything the building produces from its production effects: the
			// resources, the services it modifies, and the traits it adds.
			ConstructionResourcesProductionDisplay.BuildingProducibleThings buildingProducibleThings = new ConstructionResourcesProductionDisplay.BuildingProducibleThings();

			if (LinkedBuilding.BuildingEffects.ProductionsEffects != null)
			{
				BuildingProduction.BuildingProductionEffects prodEffect = LinkedBuilding.BuildingEffects.ProductionsEffects;
				if (prodEffect.ResourceProduction != null && prodEffect.ResourceProduction.ProduceEffect != null)
				{
					BuildingProduction.ProduceResourceWithStatBonusEffect resourceProdEffect = LinkedBuilding.BuildingEffects.ProductionsEffects.ResourceProduction.ProduceEffect;
					for (int i = 0; i < resourceProdEffect.ResourcesProduce.Length; i++)
					{
						buildingProducibleThings.Resources.Add(resourceProdEffect.ResourcesProduce[i].BaseResource.Resource);
					}
				}

				if (prodEffect.ServiceModification != null && prodEffect.ServiceModification.ServiceEffect != null)
				{
					foreach (Service.Service serv in prodEffect.ServiceModification.ServiceEffect.GetTargetedServices())
					{
						buildingProducibleThings.Services.Add(serv);
					}
				}

				if (prodEffect.TraitAddition != null && prodEffect.TraitAddition.TraitEffect != null)
				{
					BuildingProduction.AddTraitWithStatBonusEffect traitProdEffect = prodEffect.TraitAddition.TraitEffect;
					for (int i = 0; i < traitProdEffect.Traits.Length; i++)
					{
						buildingProducibleThings.Traits.Add(traitProdEffect.Traits[i].Trait);
					}
				}

				// GetIds(true, true, true) counts all three kinds together. A count of exactly 1
				// uses the single slot and hides the pair's parent. A count of exactly 2 uses the
				// pair. Any other count, such as 0 or 3, hides both.
				if (buildingProducibleThings.GetIds(true, true, true).Length == 1)
				{
					twoThingsProdDisplay[0].transform.parent.gameObject.SetActive(false);
					oneThingProdDisplay.gameObject.SetActive(true);

					// Checked in the order resources, traits, then services; only the first
					// non-empty kind fills the single slot.
					if (buildingProducibleThings.Resources.Count > 0)
					{
						oneThingProdDisplay.ToggleSingleWordTooltipDisplay(true);
						oneThingProdDisplay.ToggleTraitTooltipDisplay(false);

						oneThingProdDisplay.SetSingleWordLocaKey(buildingProducibleThings.Resources[0].NameLocaKey);
						oneThingProdDisplay.SetId(buildingProducibleThings.Resources[0].Id);
					}
					else if (buildingProducibleThings.Traits.Count > 0)
					{
						oneThingProdDisplay.ToggleSingleWordTooltipDisplay(false);
						oneThingProdDisplay.ToggleTraitTooltipDisplay(true);

						oneThingProdDisplay.SetTrait(buildingProducibleThings.Traits[0]);
						oneThingProdDisplay.SetId(buildingProducibleThings.Traits[0].Id);
					}
					else if (buildingProducibleThings.Services.Count > 0)
					{
						oneThingProdDisplay.ToggleSingleWordTooltipDisplay(true);
						oneThingProdDisplay.ToggleTraitTooltipDisplay(false);
						
						oneThingProdDisplay.SetSingleWordLocaKey(buildingProducibleThings.Services[0].NameLocaKey);
						oneThingProdDisplay.SetId(buildingProducibleThings.Services[0].Id);
					}

					oneThingProdDisplay.Refresh();
				}
				else if(buildingProducibleThings.GetIds(true, true, true).Length == 2)
				{
					oneThingProdDisplay.gameObject.SetActive(false);
					twoThingsProdDisplay[0].transform.parent.gameObject.SetActive(true);

					// j is the next free slot and is shared by the resource, service and trait
					// loops. For example, one resource and one trait fill slots 0 and 1 in that
					// order.
					int j = 0;
					if (buildingProducibleThings.Resources.Count > 0)
					{
						
						for (int i = 0; i < buildingProducibleThings.Resources.Count; i++)
						{
							// Stops filling resources once every slot of the pair is used.
							if (j >= twoThingsProdDisplay.Length)
								break;

							if (twoThingsProdDisplay[j].gameObject.activeSelf == false)
								twoThingsProdDisplay[j].gameObject.SetActive(true);

							twoThingsProdDisplay[j].ToggleSingleWordTooltipDisplay(true);
							twoThingsProdDisplay[j].ToggleTraitTooltipDisplay(false);

							twoThingsProdDisplay[j].SetSingleWordLocaKey(buildingProducibleThings.Resources[i].NameLocaKey);
							twoThingsProdDisplay[j].SetId(buildingProducibleThings.Resources[i].Id);

							twoThingsProdDisplay[j].Refresh();

							j++;
						}

					}

					if (buildingProducibleThings.Services.Count > 0)
					{
						//Can only be "all services"
						if (buildingProducibleThings.Services.Count == 4)
						{
							// The one string serves as both localization key and id for the
							// combined entry.
							string tmpAllServiceId = "AllServices";

							twoThingsProdDisplay[j].ToggleSingleWordTooltipDisplay(true);
							twoThingsProdDisplay[j].ToggleTraitTooltipDisplay(false);

							twoThingsProdDisplay[j].SetSingleWordLocaKey(tmpAllServiceId);
							twoThingsProdDisplay[j].SetId(tmpAllServiceId);

							twoThingsProdDisplay[j].Refresh();

							j++;
						}
						else
						{
							for (int i = 0; i < buildingProducibleThings.Services.Count; i++)
							{
								if (twoThingsProdDisplay[j].gameObject.activeSelf == false)
									twoThingsProdDisplay[j].gameObject.SetActive(true);
								
								twoThingsProdDisplay[j].ToggleSingleWordTooltipDisplay(true);
								twoThingsProdDisplay[j].ToggleTraitTooltipDisplay(false);

								twoThingsProdDisplay[j].SetSingleWordLocaKey(buildingProducibleThings.Services[i].NameLocaKey);
								twoThingsProdDisplay[j].SetId(buildingProducibleThings.Services[i].Id);

								twoThingsProdDisplay[j].Refresh();

								j++;
							}
						}
					}

					if (buildingProducibleThings.Traits.Count > 0)
					{
						for (int i = 0; i < buildingProducibleThings.Traits.Count; i++)
						{
							if (twoThingsProdDisplay[j].gameObject.activeSelf == false)
								twoThingsProdDisplay[j].gameObject.SetActive(true);

							twoThingsProdDisplay[j].ToggleSingleWordTooltipDisplay(false);
							twoThingsProdDisplay[j].ToggleTraitTooltipDisplay(true);

							twoThingsProdDisplay[j].SetTrait(buildingProducibleThings.Traits[i]);
							twoThingsProdDisplay[j].SetId(buildingProducibleThings.Traits[i].Id);

							twoThingsProdDisplay[j].Refresh();

							j++;
						}
					}
				}
				else
				{
					twoThingsProdDisplay[0].transform.parent.gameObject.SetActive(false);
					oneThingProdDisplay.gameObject.SetActive(false);
				}
			}
			else
			{
				twoThingsProdDisplay[0].transform.parent.gameObject.SetActive(false);
				oneThingProdDisplay.gameObject.SetActive(false);
			}

			// A built building always gets the positive sprite. The building at the current level
			// gets the positive sprite if payable and the negative one otherwise. Any other
			// building, such as a later level, gets the negative sprite.
			if (LinkedBuilding.IsBuilt)
			{
				notifIcon.sprite = positiveNotifSprite;
			}
			else if (buildingsTimeline.Buildings.IndexOf(LinkedBuilding) == buildingsTimeline.CurrentBuildingLevel)
			{
				notifIcon.sprite = LinkedBuilding.IsPayable() ? positiveNotifSprite : negativeNotifSprite;
			}
			else
			{
				notifIcon.sprite = negativeNotifSprite;
			}

			if (canBeSelected)
			{
				// Matched by id, so the toggle is on whenever the popup shows a building with this
				// entry's id, even if it is a different instance.
				if (UILinker.Instance.ConstructionPopup.LinkedBuilding != null &&
					UILinker.Instance.ConstructionPopup.LinkedBuilding.Id == LinkedBuilding.Id)
				{
					toggle.isOn = true;
				}
				else
				{
					toggle.isOn = false;
				}	
			}

			// The name is refreshed last, after the icon, production and notification state.
			RefreshText();
		}


		/// <summary>
		/// Registers this entry's localized font as a child of the given parent.
		/// </summary>
		public void TransmitSimpleFontLocalizedParent(SimpleFontLocalizedParent simpleFontLocalizedParent)
		{
			simpleFontLocalizedParent.AddChild(localizedFont);
		}

		void RefreshText()
		{
			// Localizer.onLocalize is subscribed in Start, so this can run before any building is
			// linked.
			if (LinkedBuilding != null)
			{
				nameLabel.text = Localizer.Get(LinkedBuilding.NameLocaKey);
			}
		}

		/// <summary>
		/// Only unbuilt buildings show a tooltip, which matches GetWord returning an empty string
		/// once a building is built.
		/// </summary>
		public bool CanDisplayTooltip()
		{
			return LinkedBuilding.IsBuilt == false;
		}

		public string GetWord()
		{
			if (!(LinkedBuilding).IsBuilt)
			{
				// For the building at the current level, the word says whether it can be paid for
				// now.
				if (buildingsTimeline.Buildings.IndexOf(LinkedBuilding) ==
				    buildingsTimeline.CurrentBuildingLevel)
				{
					if (!(LinkedBuilding).IsPayable())
					{
						return Localizer.Get(Constants.NonBuildable);
					}


					return Localizer.Get(Constants.Buildable);
				}

				// Any other unbuilt building names the one just before it in the timeline as the
				// requirement. For example, an entry at index 3 names Buildings[2].
				return Localizer.Format(Constants.NeedBuilding,
					Localizer.Get(buildingsTimeline.Buildings[buildingsTimeline.Buildings.IndexOf(LinkedBuilding) - 1]
						.NameLocaKey));
			}

			return string.Empty;
		}
	}
}
