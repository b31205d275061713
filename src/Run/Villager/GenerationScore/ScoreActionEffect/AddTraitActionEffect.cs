/*
 * Gives the villager one trait picked at random among the listed traits its trait owner currently
 * accepts; nothing happens if the list is empty or none is accepted.
 */
namespace Kingdom.Run.Villager.GenerationScore.ScoreActionEffect
{
	using System.Collections.Generic;
	using TraitSource;
	using UnityEngine;

	public class AddTraitActionEffect : GenerationScoreActionEffect
	{
		[SerializeField]
		private Trait.Trait[] refAvailableTraits = new Trait.Trait[0];

		protected override void TriggerEffect(Villager targetedVillager)
		{
			List<Trait.Trait> availableTraits = new List<Trait.Trait>();

			if (refAvailableTraits.Length == 0)
			{
				return;
			}
			
			for (int i = 0; i < refAvailableTraits.Length; i++)
			{
				if (targetedVillager.TraitsOwner.CanAddTrait(refAvailableTraits[i]))
				{
					availableTraits.Add(refAvailableTraits[i]);
				}
			}

			if (availableTraits.Count > 0)
			{
				Trait.Trait trait = availableTraits.RandomElement();

				if (trait != null)
				{
					// The trait is wrapped in a one-element array for AddTraits, and the four
					// flags are passed as they are.
					targetedVillager.TraitsOwner.AddTraits(new Trait.Trait[] {trait}, false, false ,false ,true);
				}
			}
		}
	}
}
