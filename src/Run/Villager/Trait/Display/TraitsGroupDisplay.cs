using System;
using System.Collections.Generic;
using System.Linq;
using Kingdom.Application.Generic;
using Sirenix.OdinInspector;
using TPLib;
using Kingdom.Run.Timing;
using Kingdom.Run.Villager.Citizen.Need;
using UnityEngine;

namespace Kingdom.Run.Villager.Trait.Display
{
	/// <summary>
	/// Handles the display of a group of TraitGroupDisplay
	/// </summary>
	public class TraitsGroupDisplay : MonoBehaviour
	{
		#region Fields
		
		/// <summary>
		/// Handles all display and their priority in that display
		/// </summary>
		[SerializeField, Required, Tooltip("Traits will be displayed following this order !")]
		private Trait.EnumSubCategory[] subCategories;
		
		/// <summary>
		/// List of all pooled Traits
		/// </summary>
		[SerializeField, Required]
		private List<TraitGroupDisplay> pooledTraits;

		
		/// <summary>
		/// Reference to trait prefab
		/// </summary>
		[SerializeField, Required]
		private TraitGroupDisplay prefab;
		
		/// <summary>
		/// Parent Transform
		/// </summary>
		[SerializeField, Required]
		private Transform traitsParent;

		/// <summary>
		/// Villager
		/// </summary>
		private Villager villager;
		
		/// <summary>
		/// List of all Traits, ordered following the display organization.
		/// </summary>
		private List<Trait> traits;

		#endregion
		#region Methods

		/// <summary>
		/// Changes villager
		/// </summary>
		/// <param name="newVillager"></param>
		public void ChangeVillager(Villager newVillager)
		{
			if(villager == newVillager) return;
			
			// Unsubscribe from the old villager so its trait changes stop rebuilding this list.
			if (villager != null)
				villager.TraitsOwner.OnTraitsChanged -= RefreshAllocatedTraitsToDisplay;
			
			villager = newVillager;

			if (villager != null)
			{
				// Only allocates here; the display is updated when Refresh is called.
				AllocateTraitsToDisplay();
				villager.TraitsOwner.OnTraitsChanged += RefreshAllocatedTraitsToDisplay;
			}
		}

		/// <summary>
		/// Refresh all infos about traits, then refresh the display
		/// </summary>
		private void RefreshAllocatedTraitsToDisplay()
		{
			AllocateTraitsToDisplay();
			Refresh();
		}

		/// <summary>
		/// Allocates correct trait to the display setup
		/// </summary>
		private void AllocateTraitsToDisplay()
		{
			// The list is reused between calls to avoid allocations.
			traits ??= new List<Trait>();
			traits.Clear();
			
			// The outer loop runs over subCategories, so the inspector order sets the display
			// order. Hidden traits are skipped. A subcategory listed twice adds its traits twice.
			foreach (var subCategory in subCategories)
			{
				foreach(var pair in villager.TraitsOwner.Traits)
					if(pair.Value.GetSubCategory() == subCategory && pair.Value.Visible)
						traits.Add(pair.Value);
			}
		}
		
		/// <summary>
		/// Handle Refresh
		/// </summary>
		public void Refresh()
		{
			// Binds each pooled display to the trait at the same index; the helper sizes the pool
			// to traits.Count.
			Action<int, TraitGroupDisplay> OnAction = delegate (int index, TraitGroupDisplay display)
			{
				display.ChangeTrait(traits[index]);
				display.Refresh();
			};

			// Requires AllocateTraitsToDisplay to have run first, or traits is null.
			Kingdom.Application.Generic.Helpers.RefreshPooledInstantiation<TraitGroupDisplay>(
				prefab, traitsParent, traits.Count, ref pooledTraits, OnAction);
		}
		
		#endregion
	}

}
