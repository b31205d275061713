using Sirenix.OdinInspector;
using TMPro;
using TPLib;
using TPLib.Localization;
using TPLib.UI;
using UnityEngine;

namespace Kingdom.Run.Villager.Trait.Display
{
	/// <summary>
	/// Class tooltip for trait 
	/// </summary>
	public class TraitTooltip: TooltipBase
	{
		#region Fields

		/// <summary>
		/// Reference to title Text
		/// </summary>
		[SerializeField]
		private TextMeshProUGUI titleText;

		/// <summary>
		/// Reference to Genetic Game Object
		/// </summary>
		[SerializeField, Required]
		private GameObject geneticGameObject;
		
		/// <summary>
		/// Reference to InheritableFromMentor Game Object
		/// </summary>
		[SerializeField, Required]
		private GameObject inheritableFromMentorGameObject;
		
		/// <summary>
		/// Reference to remaining days text
		/// </summary>
		[SerializeField]
		private TextMeshProUGUI durationText;

		/// <summary>
		/// Reference to effect Texts
		/// </summary>
		[SerializeField]
		private TextMeshProUGUI[] traitEffectTexts;

		/// <summary>
		/// Reference to space GameObject
		/// </summary>
		[SerializeField]
		private GameObject spaceGameObject;

		/// <summary>
		/// Reference to description text
		/// </summary>
		[SerializeField]
		private TextMeshProUGUI descriptionText;
		
		#endregion

		#region Properties

		/// <summary>
		/// Cast of FollowElement as DirectedFollowElement
		/// </summary>
		public DirectedFollowElement DirectedFollowElement => FollowElement as DirectedFollowElement;

		/// <summary>
		/// Accesor to Trait as same as ModifierTooltipClient
		/// </summary>
		public Trait LinkedTrait
		{
			get;
			private set;
		}
		
		#endregion

		#region Methods
		
		/// <summary>
		/// Content setter
		/// </summary>
		/// <param name="newTrait"></param>
		public void SetContent(Trait newTrait)
		{
			// The same check keeps OnRemainingDaysChanged from being subscribed twice.
			if (newTrait == LinkedTrait)
				return;
			
			if (LinkedTrait != null)
				LinkedTrait.OnRemainingDaysChanged -= RefreshTextAndMove;

			if (newTrait != null)
				newTrait.OnRemainingDaysChanged += RefreshTextAndMove;

			LinkedTrait = newTrait;
		}
		
		/// <summary>
		/// Handle Awake
		/// </summary>
		protected override void Awake()
		{
			base.Awake();

			// Re-renders on language change; paired with the unsubscribe in OnDestroy.
			Localizer.onLocalize += RefreshTextAndMove;
		}
		
		/// <summary>
		/// Determine if the tooltip can be displayed
		/// </summary>
		/// <returns></returns>
		protected override bool CanBeDisplayed() => LinkedTrait != null;
		
		/// <summary>
		/// Refreshes Content
		/// </summary>
		protected override void RefreshContent() => RefreshText();

		/// <summary>
		/// Handle destroy
		/// </summary>
		private void OnDestroy()
		{
			Localizer.onLocalize -= RefreshTextAndMove;

			if (LinkedTrait != null)
				LinkedTrait.OnRemainingDaysChanged -= RefreshTextAndMove;
		}

		/// <summary>
		/// Handle text display
		/// </summary>
		private void RefreshText()
		{
			if(LinkedTrait == null) return;
				
			titleText.text = Localizer.Get(LinkedTrait.NameLocaKey);
			
			// The genetic marker is always hidden in this tooltip.
			geneticGameObject?.SetActive(false);
			inheritableFromMentorGameObject?.SetActive(LinkedTrait.IsEducational);

			// The duration line is shown only for timed traits that allow their duration to be
			// displayed.
			durationText?.gameObject.SetActive(!LinkedTrait.Permanent && LinkedTrait.CanDisplayDaysDuration);

			if(!LinkedTrait.Permanent && LinkedTrait.CanDisplayDaysDuration && durationText != null)
				durationText.text = Localizer.Format("Trait_Tooltip_Duration", LinkedTrait.RemainingDays);

			// One text slot per effect. Extra slots are hidden, and effects beyond the slot count
			// are not shown.
			for (int i = 0; i < traitEffectTexts.Length; i++)
			{
				var valid = LinkedTrait.TraitEffects != null && LinkedTrait.TraitEffects.Length > i;
				traitEffectTexts[i].gameObject.SetActive(valid);

				if (valid)
					traitEffectTexts[i].text =	LinkedTrait.TraitEffects[i]
						                            .EffectDescLocalised;
			}
			
			var descriptionStr = Localizer.Get(LinkedTrait.DescriptionLocaKey);
			// The spacer appears only when both effects and a non-empty description exist,
			// separating the two.
			spaceGameObject.SetActive(
				LinkedTrait.TraitEffects != null && LinkedTrait.TraitEffects.Length != 0 && descriptionStr != string.Empty);
			descriptionText.text = descriptionStr;
		}

		/// <summary>
		/// Refresh font & text
		/// </summary>
		private void RefreshTextAndMove()
		{
			// Refreshes only while shown. It assumes FollowElement is a DirectedFollowElement,
			// otherwise the cast yields null and this dereference throws.
			if (Displayed && DirectedFollowElement.CurrentFollowDatas != null)
				Refresh();
		}
		
		#endregion
	}
}
