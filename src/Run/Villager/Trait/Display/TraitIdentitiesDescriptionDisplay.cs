using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Kingdom.Run.Villager.Trait.Display
{
	/// <summary>
	/// Easy display of trait description for identity traits
	/// </summary>
	public class TraitIdentitiesDescriptionDisplay : MonoBehaviour
	{
		/// <summary>
		/// Reference to Label
		/// </summary>
		[SerializeField]
		private TextMeshProUGUI label;
		
		/// <summary>
		/// Current TraitsOwner of villager?
		/// </summary>
		private TraitsOwner traitsOwner = null;

		/// <summary>
		/// Change the display of the selected TraitsOwner
		/// </summary>
		/// <param name="newTraitsOwner"></param>
		public void ChangeTraitsOwner(TraitsOwner newTraitsOwner)
		{
			// Only stores the owner; the label is not updated until Refresh is called.
			if(traitsOwner == newTraitsOwner) return;

			traitsOwner = newTraitsOwner;
		}
		
		/// <summary>
		/// Refresh display
		/// </summary>
		public void Refresh()
		{
			if (traitsOwner == null) return;

			List<Trait> ids = new List<Trait>();

			// Only Personnality subcategory traits are listed.
			foreach (var trait in traitsOwner.Traits)
			{
				if(trait.Value.GetSubCategory() == Trait.EnumSubCategory.Personnality)
					ids.Add(trait.Value);
			}
			
			var str = string.Empty;
			// Builds the string backwards by prepending. For A, B, C this gives "A, B and C"; a
			// single trait is shown alone and none gives an empty label.
			for (var i = ids.Count - 1; i >= 0; i--)
			{
				var trait = ids[i];
				str = str.Insert(0,TPLib.Localization.Localizer.Get(trait.NameLocaKey));
				if (i != ids.Count - 1 && i != 0)
					str = str.Insert(0, ", ");
				else if (i == ids.Count - 1 && i != 0)
					str = str.Insert(0, " " + TPLib.Localization.Localizer.Get("VillagerPopup_PersonnalityTraits_And") + " ");
			}
			label.text = str;
		}
	}
}
