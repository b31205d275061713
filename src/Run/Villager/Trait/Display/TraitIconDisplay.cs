using Sirenix.OdinInspector;
using TPLib;
using Kingdom.Run.Town;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.Villager.Trait.Display
{
	/// <summary>
	/// Handle Trait Icon Display
	/// </summary>
	public class TraitIconDisplay: TraitDisplay
	{
		#region Fields and Properties

		/// <summary>
		/// Reference to Trait GameObject 's spriteRenderer
		/// </summary>
		[SerializeField, Required]
		private Image traitIcon;
		
		/// <summary>
		/// Reference to the DataSpriteDictionary with all trait's icons
		/// </summary>
		[SerializeField, Required]
		private DataSpriteDictionary traitAvailableIcons;

		/// <summary>
		/// The sprite used for DebugTraits - Failsafe when there is no sprites assigned to the trait 
		/// </summary>
		[SerializeField, Required]
		private Sprite traitIconFallback;

		#endregion
		#region Methods
		
		/// <summary>
		/// Handle trait's icon display
		/// </summary>
		public override void Refresh()
		{
			// A null trait hides the icon, but this path assumes traitIcon is assigned.
			if(LinkedTrait == null)
			{
				traitIcon.enabled = false;
				return;
			}

			if (traitIcon != null)
			{
				// Looks the icon up by trait Id and falls back to the debug sprite when none is
				// registered.
				traitIcon.sprite = traitAvailableIcons.GetSpriteById(LinkedTrait.Id);
				if (traitIcon.sprite == null)
				{
					traitIcon.sprite = traitIconFallback;
				}

				// The image stays hidden if even the fallback sprite is missing.
				traitIcon.enabled = traitIcon.sprite != null;
			}
		}
		
		/// <summary>
		/// Handle destroy
		/// </summary>
		protected override void OnDestroy()
		{
			base.OnDestroy();
		
			// The manager may already be torn down during scene unload, so existence is checked
			// before unsubscribing.
			if(TPSingleton<TownManager>.Exist())
				TPSingleton<TownManager>.Instance.DatingOwner.OnShowDebugChanged -= Refresh;
		}

		void Start()
		{
			// Subscribed in Start rather than Awake, which needs TownManager to exist by then.
			TPSingleton<TownManager>.Instance.DatingOwner.OnShowDebugChanged += Refresh;
		}

		#endregion
	}

}
