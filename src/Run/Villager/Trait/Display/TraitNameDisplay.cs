using Kingdom.Run.Timing;
using Kingdom.Run.Town;
using Sirenix.OdinInspector;
using TMPro;
using TPLib;
using TPLib.Localization;
using UnityEngine;

namespace Kingdom.Run.Villager.Trait.Display
{
	/// <summary>
	/// Handle the trait display of a name
	/// </summary>
	public class TraitNameDisplay: TraitDisplay
	{
		#region Nested types

		/// <summary>
		/// Contains constants of that special display
		/// </summary>
		public static class Constants
		{
			/// <summary>
			/// Placeholder shown instead of the localized name while a trait is not visible.
			/// </summary>
			public const string LockedNameString = "???";
		}
        
		#endregion
		#region Fields and Properties
        
		/// <summary>
		/// Reference to trait's name text
		/// </summary>
		[SerializeField]
		private TextMeshProUGUI traitName;

		/// <summary>
		/// Determines if we must hide if trait is locked or not
		/// </summary>
		[SerializeField]
		private bool hideIfTraitLocked;

		#endregion

		#region Methods
		
		/// <summary>
		/// Refresh trait name display
		/// </summary>
		public override void Refresh()
		{
			if(LinkedTrait == null) return;

			if (traitName != null)
			{
				// A hidden trait is shown as the placeholder unless hideIfTraitLocked is set, in
				// which case the text is disabled.
				var enabled = LinkedTrait.Visible || !hideIfTraitLocked;
				traitName.enabled = enabled;
				if (enabled)
					traitName.text = LinkedTrait.Visible ? Localizer.Get(LinkedTrait.NameLocaKey) : Constants.LockedNameString;
			}
		}

		/// <summary>
		/// Handle destroy
		/// </summary>
		protected override void OnDestroy()
		{
			base.OnDestroy();
			
			if(TPSingleton<TownManager>.Exist())
				TPSingleton<TownManager>.Instance.DatingOwner.OnShowDebugChanged -= Refresh;
			
			// Must match the Awake subscription so language changes stop calling into a destroyed
			// component.
			Localizer.onLocalize -= Refresh;
		}

		/// <summary>
		/// Handle awake
		/// </summary>
		private void Awake()
		{
			// Subscribed in Awake so a language change re-localizes the name even before Start.
			Localizer.onLocalize += Refresh;
		}
		
		/// <summary>
		/// Handle start
		/// </summary>
		private void Start()
		{
			// Re-renders when the debug display toggles.
			TPSingleton<TownManager>.Instance.DatingOwner.OnShowDebugChanged += Refresh;
		}
		
		#endregion
	}
}
