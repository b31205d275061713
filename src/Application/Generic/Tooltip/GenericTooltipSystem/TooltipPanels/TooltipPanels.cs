/*
 * Defines tooltip parts, each of which refreshes only when the current client implements its
 * interface and hides itself when the client has nothing to show. List-like parts build their rows
 * through PooledLineInstantiation, which reuses instances kept in a serialized list per part. The
 * effects part and the trait part cooperate. While refreshing, the effects part finds the trait
 * part by id and calls TransmitTraitBoxTarget, storing a target, direction and alignment per trait
 * id. The trait part's Refresh then reads that data to position its boxes, so a box only gets a
 * target if the entry exists when the trait part refreshes. TooltipPartsContainer hides its own
 * object whenever none of its parts are active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Run.Villager.Slot;
using Kingdom.Run.Villager.Trait;
using Kingdom.Run.Villager.Trait.TraitEffect;
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using TMPro;
using TPLib;
using TPLib.Localization;
using TPLib.UI;
using TPLib.UI.Tooltips;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipPanels
{
	public class EffectsGenericTooltipPart : TPGenericTooltipPart
	{
		[SerializeField] private EffectsGenericTooltipLine effectsLabelPrefab;
		[SerializeField] private Transform effectLinesBox;

		[SerializeField]
		private List<EffectsGenericTooltipLine> currentExistingLines = new List<EffectsGenericTooltipLine>();

		/// <summary>
		/// Hides on null or empty data; otherwise it fills one pooled line per entry. A line hands
		/// its transform to the trait part only if it asks for traits, the client also supplies
		/// traits, and the trait part id is among the current tooltip types.
		/// </summary>
		protected override void Refresh()
		{
			if (currentClient is ITooltipEffectsClient effectsClient)
			{
				EffectsTooltipData[] lines = effectsClient.GetEffectsTooltipTexts();

				if (lines == null || lines.Length == 0)
				{
					Hide();
					return;
				}

				PooledLineInstantiation(effectsLabelPrefab, effectLinesBox, lines.Length, (index, effectsGenericTooltipLine) =>
				{
					effectsGenericTooltipLine.SetText(lines[index].Text);
					if (lines[index].ShouldDisplayTrait)
					{
						// Searching in parents the generic tooltip.
						if (currentClient is ITooltipTraitsClient && currentTooltipTypes.Contains(TraitGenericTooltipPart.Constants.TraitPartId))
						{
							// Bind the effects line component to the existing trait box.
							TPGenericTooltipPart traitGenericTooltipPart =
								currentGenericTooltip.GetTooltipPart(TraitGenericTooltipPart.Constants.TraitPartId);
							// The second check uses Unity's object truthiness, so a destroyed part
							// is skipped.
							if (traitGenericTooltipPart is TraitGenericTooltipPart traitPart && traitPart)
							{
								// Giving the existing trait box to the part linker to know where to link the different boxes. 
								traitPart.TransmitTraitBoxTarget(lines[index].Traits, effectsGenericTooltipLine.transform);
							}
						}
					}
				}, null, ref currentExistingLines);
			}
		}
	}

	public class EmphasisGenericTooltipPart : TPGenericTooltipPart
	{
		[SerializeField] private TextMeshProUGUI label;
		[SerializeField] private Image bannerImage;
		[SerializeField] private Sprite warningBanner;
		[SerializeField] private Sprite emptyBanner;
		[SerializeField] private Image image;

		/// <summary>
		/// The text is assigned before the emptiness check, so a hidden part keeps the empty text.
		/// With an icon, the empty banner is used and the icon is shown; without one, the warning
		/// banner is used and the icon is disabled.
		/// </summary>
		protected override void Refresh()
		{
			if (currentClient is ITooltipEmphasisClient emphasisClient)
			{
				label.text = emphasisClient.GetEmphasisTooltipText();

				if (string.IsNullOrEmpty(label.text))
				{
					Hide();
					return;
				}

				var emphasisIcon = emphasisClient.GetEmphasisTooltipIcon();
				if (emphasisIcon != null && emphasisIcon.Sprite != null)
				{
					bannerImage.sprite = emptyBanner;

					image.sprite = emphasisIcon.Sprite;
					image.enabled = true;
					image.SetNativeSize();
					// Scaling after SetNativeSize resets the size first, so ratios don't compound
					// across refreshes; for example, a 40x40 native size with ratio 1.5 gives
					// 60x60.
					image.rectTransform.sizeDelta *= emphasisIcon.Ratio;
				}
				else
				{
					bannerImage.sprite = warningBanner;
					
					image.sprite = null;
					image.enabled = false;
				}
			}
		}
	}

	public class InputShortcutGenericTooltipPart : TPGenericTooltipPart
	{
		[SerializeField] private TextMeshProUGUI label;

		/// <summary>
		/// There is no hide path, so an empty name still leaves the part visible.
		/// </summary>
		protected override void Refresh()
		{
			if (currentClient is ITooltipInputShortcutClient shortcutClient)
			{
				label.text = shortcutClient.GetShortCutInputName();
			}
		}
	}

	public class LanguageLabelGenericTooltipPart : TPGenericTooltipPart
	{
		[SerializeField] private LocalisationSettings localisationSettings;
		[SerializeField] private LanguageLabel languageLabel;
		
		/// <summary>
		/// Hides when the client reports no language code. Otherwise it shows the settings' display
		/// name for that code and points the label at it.
		/// </summary>
		protected override void Refresh()
		{
			if(currentClient is ITooltipLanguageLabelTextClient iTooltipLanguageLabelTextClient)
			{

				string language = iTooltipLanguageLabelTextClient.GetLanguageName();
				
				if(string.IsNullOrEmpty(language))
				{
					Hide();
					return;
				}
				languageLabel.Text.text = localisationSettings.GetLanguageName(language);
				languageLabel.SetTargettedLanguage(language);
			}
		}
	}
	
	public class MinimalisticGenericTooltipPart : TPGenericTooltipPart
	{
		[SerializeField] private MinimalisticLineBox effectsLabelPrefab;
		[SerializeField] private MinimalisticLineBox effectsLabelOneLinePrefab;
		[SerializeField] private RectTransform separatorPrefab;
		[SerializeField] private Transform effectLinesBox;

		[SerializeField]
		private List<MinimalisticLineBox> currentExistingLines = new List<MinimalisticLineBox>();
		
		[SerializeField]
		private List<RectTransform> currentExistingSeparators = new List<RectTransform>();

		protected override void Refresh()
		{
			if (currentClient is ITooltipMinimalisticClient minimalisticClient)
			{
				IconString[] lines = minimalisticClient.GetTooltipLines();

				if (lines == null || lines.Length == 0)
				{
					Hide();
					return;
				}
				
				// A single line uses the dedicated one-line box, and requesting zero pooled lines
				// and separators clears any left over from a previous multi-line refresh.
				if (lines.Length == 1)
				{
					effectsLabelOneLinePrefab.gameObject.SetActive(true);
					
					effectsLabelOneLinePrefab.SetIcon(lines[0].Icon);
					effectsLabelOneLinePrefab.SetLabel(lines[0].Text);
					PooledLineInstantiation(effectsLabelPrefab, effectLinesBox, 0, null, null, ref currentExistingLines);
					PooledLineInstantiation(separatorPrefab, effectLinesBox, 0, null, null, ref currentExistingSeparators);
					return;
				}
				
				// For two or more lines the one-line box is turned off, so only the pooled lines
				// show.
				effectsLabelOneLinePrefab.gameObject.SetActive(false);
				
				PooledLineInstantiation(effectsLabelPrefab, effectLinesBox, lines.Length, (index, box) =>
				{
					// Get line index for organization between separator and MinimalisticLineBox.
					box.transform.SetSiblingIndex(index);
					box.SetIcon(lines[index].Icon);
					box.SetLabel(lines[index].Text);
				}, null, ref currentExistingLines);
				// One fewer separator than lines is placed at sibling index 2i+1, interleaving
				// them with the lines. With three lines at 0, 1 and 2, separator 0 goes to 1
				// (L0,S0,L1,L2), then separator 1 goes to 3 (L0,S0,L1,S1,L2).
				PooledLineInstantiation(separatorPrefab, effectLinesBox, lines.Length - 1, (i, separator) =>
				{
					// Equal number of total MinimalisticLines and i.
					separator.SetSiblingIndex(i + 1 + (i + 1 - 1));
				}, null, ref currentExistingSeparators);
			}
		}
	}

	public class MinimalisticLineBox : MonoBehaviour
	{
		[SerializeField] private Image icon;
		[SerializeField] private TextMeshProUGUI label;

		public void SetLabel(string content)
		{
			label.text = content;
		}
		
		/// <summary>
		/// A null sprite hides the icon object but leaves the previous sprite assigned.
		/// </summary>
		public void SetIcon(Sprite content)
		{
			icon.gameObject.SetActive(content != null);
			if (content != null)
			{
				icon.sprite = content;
			}
		}
	}

	public class SingleWordGenericTooltipPart : TPGenericTooltipPart
	{
		[SerializeField] private TextMeshProUGUI label;

		/// <summary>
		/// A null or empty word hides the part; otherwise the word is fetched again for the label.
		/// </summary>
		protected override void Refresh()
		{
			if (currentClient is ITooltipSingleWordClient wordClient)
			{
				if (string.IsNullOrEmpty(wordClient.GetWord()))
				{
					Hide();
					return;
				}
				
				label.text = wordClient.GetWord();
			}
		}
	}

	public class SlotsRecapTooltipPart : TPGenericTooltipPart
	{
		[SerializeField] private TextMeshProUGUI slotsRecapTitle;
		[SerializeField] private Image[] slotImages;
		[SerializeField] private Sprite slotFullSprite;
		[SerializeField] private Sprite slotEmptySprite;
		[SerializeField] private Sprite slotLockedSprite;

		/// <summary>
		/// Returns without hiding when the client has no slots interface, and hides when the slot
		/// list is null or empty. Each image is enabled only if its index has a slot, so slots
		/// beyond the image count are not shown.
		/// </summary>
		protected override void Refresh()
		{
			if (!(currentClient is ITooltipSlotsRecapClient recapClient))
			{
				return;
			}
			
			var slots = recapClient.GetRecapSlots();

			if (slots.IsNullOrEmpty())
			{
				Hide();
				return;
			}

			slotsRecapTitle.text = recapClient.GetSlotsRecapTitle();
			
			for (var index = 0; index < slotImages.Length; index++)
			{
				slotImages[index].enabled = index < slots.Length;
				if (index < slots.Length)
				{
					// Only unlockable slots can show as locked; any other slot shows full when it
					// has a villager and empty otherwise.
					if (slots[index] is UnlockableVillagerSlot { IsLocked: true })
					{
						slotImages[index].sprite = slotLockedSprite;
					}
					else
					{
						slotImages[index].sprite = slots[index].Villager != null ? slotFullSprite : slotEmptySprite;
					}
				}
			}
		}
	}

	public class ValueGenericTooltipPart : TPGenericTooltipPart
	{
		[SerializeField] private TextMeshProUGUI totalValueLabel;

		/// <summary>
		/// There is no hide path here; whatever text the client returns, including null, is shown.
		/// </summary>
		protected override void Refresh()
		{
			if (currentClient is ITooltipValueClient valueClient)
			{
				totalValueLabel.text = valueClient.GetTotalValueTooltipText();
			}
		}
	}

	public class TooltipPartsContainer : MonoBehaviour
	{
		[SerializeField] private TPGenericTooltipPart[] children;
		
		private bool childrenState;

		/// <summary>
		/// Subscribes to every part's display change and starts active only if at least one part is
		/// active itself.
		/// </summary>
		private void Start()
		{
			foreach (var child in children)
			{
				child.OnDisplayChanged += RefreshOnTooltipPartDisplay;
				childrenState |= child.gameObject.activeSelf;
			}
			gameObject.SetActive(childrenState);
		}

		/// <summary>
		/// Recomputes from each part's activeSelf rather than activeInHierarchy, so the container
		/// being inactive doesn't make its parts count as hidden.
		/// </summary>
		private void RefreshOnTooltipPartDisplay()
		{
			var anyChildState = false;
			
			foreach (var child in children)
			{
				anyChildState |= child.gameObject.activeSelf;
			}
			
			gameObject.SetActive(anyChildState);
		}
	}
	
	/// <summary>
	/// Traits box are the boxes at the existing left for traits display. Traits boxes.
	/// </summary>
	public class TooltipTraitBox : MonoBehaviour
	{
		[SerializeField]
		private List<TooltipTraitEffectBox> currentExistingLines = new List<TooltipTraitEffectBox>();
		
		[SerializeField]
		private Trait targetTrait;
		
		[SerializeField] private Direction direction = Direction.Left;
		
		[SerializeField] private float alignment = 1f;

		[SerializeField] private TextMeshProUGUI titleLabel;
		[SerializeField] private TextMeshProUGUI descriptionLabel;
		[SerializeField] private DataSpriteDictionary iconsDictionary;
		[SerializeField] private Image iconImage;
		[SerializeField] private TooltipTraitEffectBox effectsPrefab;
		[SerializeField] private RectTransform prefabParents;
		[SerializeField] private DirectedFollowElement directedFollowElement;

		#region Getters and Setters
		
		public TextMeshProUGUI DescriptionLabel => descriptionLabel;
		public TextMeshProUGUI TitleLabel => titleLabel;
		
		public DataSpriteDictionary IconsDictionary => iconsDictionary;
		
		public void ChangeIcon(string computationLineId)
		{
			var spr = iconsDictionary.GetSpriteById(computationLineId);
			iconImage.sprite = spr;
		}

		#endregion
		/// <summary>
		/// Uses the given trait when it is a live object, and falls back to targetTrait otherwise.
		/// It sets the title from the localization key, the icon by trait id, and one effect box
		/// per RefTraitEffects entry with its localized description and stylized value.
		/// </summary>
		public void TryApplyTrait(Trait trait = null)
		{
			TitleLabel.text = Localizer.Get((trait ? trait : targetTrait).NameLocaKey);
			ChangeIcon((trait ? trait : targetTrait).Id);
			
			TPGenericTooltipPart.PooledLineInstantiation(effectsPrefab, prefabParents, (trait ?? targetTrait).RefTraitEffects.Length, (i, o) =>
			{
				TraitEffect traitEffect = (trait ? trait : targetTrait).RefTraitEffects[i];
				o.SetLabel(traitEffect.EffectDescLocalised);
				o.SetValue(traitEffect.StylizedValue);
			}, null, ref currentExistingLines);
		}

		#region DirectedFollow Update

		/// <summary>
		/// Repositions right away so the offset is recomputed from the new target's width.
		/// </summary>
		public void ChangeTarget(Transform newTarget)
		{
			directedFollowElement.ChangeTarget(newTarget);
			AutoMove();
		}

		/// <summary>
		/// The direction is stored because AutoMove reads it to pick the offset side.
		/// </summary>
		public void ChangeDirection(Direction newDirection)
		{
			direction = newDirection;
			directedFollowElement.ChangeDirection(direction);
		}

		public void ChangeAlignment(float newAlignment)
		{
			alignment = newAlignment;
			directedFollowElement.ChangeTooltipAlignment(alignment);
		}

		/// <summary>
		/// Offsets by half the target's width toward the direction; for example, a 300-wide target
		/// with Left gives x = -150. Other directions get no offset. It then moves the box and
		/// raises the position-changed event.
		/// </summary>
		public void AutoMove()
		{
			Vector3 finalOffset = new Vector3(0, 0, 0);
			switch (direction)
			{
				case Direction.Right:
					finalOffset.x += (directedFollowElement.CurrentFollowDatas.FollowTarget as RectTransform).sizeDelta.x / 2;
					break;
				case Direction.Left:
					finalOffset.x += -(directedFollowElement.CurrentFollowDatas.FollowTarget as RectTransform).sizeDelta.x / 2;
					break;
			}
			directedFollowElement.CurrentFollowDatas.Offset = finalOffset;
			directedFollowElement.AutoMove();
			directedFollowElement.TriggerOnPositionChanged();
		}
		
		#endregion
	}

	public class TooltipTraitEffectBox : MonoBehaviour
	{
		[SerializeField] private TextMeshProUGUI label;
		[SerializeField] private TextMeshProUGUI value;

		private RectTransform labelRectTransform;
		private RectTransform valueRectTransform;
		
		/// <summary>
		/// Looks up the component on first use and caches it for later calls.
		/// </summary>
		private RectTransform LabelRectTransform =>
			labelRectTransform ?? (labelRectTransform = label.GetComponent<RectTransform>());
		
		private RectTransform ValueRectTransform =>
			valueRectTransform ?? (valueRectTransform = value.GetComponent<RectTransform>());

		public void SetLabel(string text)
		{
			label.text = text;
		}
		
		/// <summary>
		/// An empty value hides the value text and widens the label to 326; otherwise the label
		/// narrows to 200, leaving room for the value beside it.
		/// </summary>
		public void SetValue(string text)
		{
			value.text = text;
			value.gameObject.SetActive(!string.IsNullOrEmpty(text));

			if (string.IsNullOrEmpty(text))
			{
				LabelRectTransform.sizeDelta = new Vector2(326f, LabelRectTransform.sizeDelta.y);
			}
			else
			{
				LabelRectTransform.sizeDelta = new Vector2(200f, LabelRectTransform.sizeDelta.y);
			}
		}
	}
	
	/// <summary>
	/// Traits box are the boxes at the existing left for traits display. Traits part.
	/// </summary>
	public class TraitGenericTooltipPart : TPGenericTooltipPart
	{
		/// <summary>
		/// This id is what the effects part uses to check the current tooltip types and find this
		/// part.
		/// </summary>
		public static class Constants
		{
			public const string TraitPartId = "Traits";
		}
		
		[SerializeField] private TooltipTraitBox tooltipTraitBoxPrefab;
		[SerializeField] private Transform container;
		
		[SerializeField]
		private List<TooltipTraitBox> currentExistingBoxes = new List<TooltipTraitBox>();

		/// <summary>
		/// Keyed by trait id; a later transmit for the same id overwrites the entry, and nothing
		/// here removes entries.
		/// </summary>
		private Dictionary<string, DisplayTraitData> TraitDisplayData = new Dictionary<string, DisplayTraitData>();

		public struct DisplayTraitData
		{
			public Transform Target { get; set; }
			public Direction Direction { get; set; }
			public float Alignment { get; set; }
		}
		
		/// <summary>
		/// Hides when there is no tooltip or no trait array; an empty array simply yields zero
		/// boxes. Direction and alignment are applied before the target because ChangeTarget calls
		/// AutoMove, which reads the direction.
		/// </summary>
		protected override void Refresh()
		{
			if (currentClient is ITooltipTraitsClient traitsClient)
			{
				Trait[] traits = traitsClient.GetTraitsForTooltip();

				if (currentGenericTooltip == null || traits == null)
				{
					Hide();
					return;
				}
				
				PooledLineInstantiation(tooltipTraitBoxPrefab, container, traits.Length, (i, box) =>
				{
					box.TryApplyTrait(traits[i]);
					if (TraitDisplayData.TryGetValue(traits[i].Id, out DisplayTraitData displayData))
					{
						box.ChangeDirection(displayData.Direction);
						box.ChangeAlignment(displayData.Alignment);
						box.ChangeTarget(displayData.Target);
					}
				}, null, ref currentExistingBoxes);
			}
		}

		/// <summary>
		/// Null references and references without a trait are skipped. Every remaining trait gets
		/// the same target, and the last call for a given id wins.
		/// </summary>
		public void TransmitTraitBoxTarget(RefTrait[] indexKey, Transform target)
		{
			for (var index = 0; index < indexKey.Length; index++)
			{
				if (!indexKey[index]?.Trait)
				{
					continue;
				}
				TraitDisplayData[indexKey[index].Trait.Id] = new DisplayTraitData() {
					Target = target,
					Direction  = indexKey[index].Direction,
					Alignment  = indexKey[index].Alignment
				};
			}
		}
		
		/// <summary>
		/// Subscribes so that active trait boxes follow the tooltip whenever it moves.
		/// </summary>
		public override void SetGenericTooltip(TPGenericTooltip tooltip)
		{
			base.SetGenericTooltip(tooltip);
			tooltip.OnPositionChanged += RefreshTraitBoxPosition;
		}

		/// <summary>
		/// Moves only boxes active in the hierarchy, so inactive pooled boxes are left alone.
		/// </summary>
		private void RefreshTraitBoxPosition()
		{
			if (!CanRefreshDisplay(currentTooltipTypes))
			{
				return;
			}
			
			foreach (var currentExistingBox in currentExistingBoxes.Where(currentExistingBox =>
				currentExistingBox.gameObject.activeInHierarchy))
			{
				currentExistingBox.AutoMove();
			}
		}
	}
}
