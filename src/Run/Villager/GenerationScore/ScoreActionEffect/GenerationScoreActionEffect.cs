/*
 * Base for effects fired by a score result action. Callers use TryTriggeringEffect, which rolls
 * the configured chance and only then runs the subclass's TriggerEffect on the villager, so
 * subclasses supply just the effect itself.
 */
namespace Kingdom.Run.Villager.GenerationScore.ScoreActionEffect
{
	using System;
	using Framework;
	using UnityEngine;
	using Random = UnityEngine.Random;

	public abstract class GenerationScoreActionEffect
	{
		//  ███████╗██╗███████╗██╗     ██████╗ ███████╗
		//  ██╔════╝██║██╔════╝██║     ██╔══██╗██╔════╝
		//  █████╗  ██║█████╗  ██║     ██║  ██║███████╗
		//  ██╔══██╗██║██╔══╝  ██║     ██║  ██║╚════██║
		//  ██║  ██║██║███████╗███████╗██████╔╝███████║
		//  ╚═╝  ╚═╝╚═╝╚══════╝╚══════╝╚═════╝ ╚══════╝

		#region SERIALIZED

		[SerializeField]
		private float triggerEffectChances = 1;

		#endregion


		//  ███╗   ███╗███████╗████████╗██╗  ██╗ ██████╗ ██████╗ ███████╗
		//  ████╗ ████║██╔════╝╚══██╔══╝██║  ██║██╔═══██╗██╔══██╗██╔════╝
		//  ██╔████╔██║█████╗     ██║   ███████║██║   ██║██║  ██║███████╗
		//  ██║╚██╔╝██║██╔══╝     ██║   ██╔══██║██║   ██║██║  ██║╚════██║
		//  ██║ ╚═╝ ██║███████╗   ██║   ██║  ██║╚██████╔╝██████╔╝███████║
		//  ╚═╝     ╚═╝╚══════╝   ╚═╝   ╚═╝  ╚═╝ ╚═════╝ ╚═════╝ ╚══════╝

		#region METHODS

		protected abstract void TriggerEffect(Villager targetedVillager);

		public void TryTriggeringEffect(Villager targetedVillager)
		{
			// Each call rolls anew, so the same effect applied twice may fire once, twice or not
			// at all.
			if (CanTriggerEffect())
			{
				TriggerEffect(targetedVillager);
			}
		}
		
		#region STATIC
		#endregion

		#region CLASS & STRUCT
		#endregion

		#region INHERITED

		#endregion

		#region ABSTRACT
		#endregion

		#region VIRTUAL
		#endregion

		#region EVENTS
		#endregion

		#region COROUTINES
		#endregion

		#region ENUMERATORS
		#endregion

		#endregion

		//  ██████╗ ██████╗  ██████╗ ██████╗ ███████╗██████╗ ████████╗██╗███████╗███████╗
		//  ██╔══██╗██╔══██╗██╔═══██╗██╔══██╗██╔════╝██╔══██╗╚══██╔══╝██║██╔════╝██╔════╝
		//  ██████╔╝██████╔╝██║   ██║██████╔╝█████╗  ██████╔╝   ██║   ██║█████╗  ███████╗
		//  ██╔═══╝ ██╔══██╗██║   ██║██╔═══╝ ██╔══╝  ██╔══██╗   ██║   ██║██╔══╝  ╚════██║
		//  ██║     ██║  ██║╚██████╔╝██║     ███████╗██║  ██║   ██║   ██║███████╗███████║
		//  ╚═╝     ╚═╝  ╚═╝ ╚═════╝ ╚═╝     ╚══════╝╚═╝  ╚═╝   ╚═╝   ╚═╝╚══════╝╚══════╝

		#region PROPERTIES
		#endregion

		protected bool CanTriggerEffect()
		{
			// Random.Range with floats includes both ends, so 1 (the default) or more always
			// fires, 0.25 fires about a quarter of the time, a negative value never fires, and 0
			// fires only on an exact 0 roll.
			return Random.Range(0f, 1f) <= triggerEffectChances;
		}
	}
}
