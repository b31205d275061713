/*
 * Adds a configured amount of one resource to the town's resources when triggered. The description
 * shows the amount and the resource id.
 */
using Framework;
using Kingdom.Run.Resource;
using Kingdom.Run.Town;
using UnityEngine;
using Kingdom.Application.Localisation;
using Sirenix.OdinInspector;
using TPLib;
using TPLib.Localization;

namespace Kingdom.Run.TownEvent.EventEffect
{
	public class IncreaseResourceEventEffect : Kingdom.Run.TownEvent.EventEffect.EventEffect
	{
		[SerializeField]
		private ResourceAmount resourceAmount;
		
		public override string DescriptionLoca =>
			Localizer.Format(DescriptionKey, resourceAmount.Amount, resourceAmount.Resource.Id);

		public override void Copy(Kingdom.Run.TownEvent.EventEffect.EventEffect effectToCopy)
		{
			IncreaseResourceEventEffect increaseResourceEventEffect = (IncreaseResourceEventEffect) effectToCopy;
			// A single field holds both the resource and its amount, so one assignment copies the
			// whole setting.
			this.resourceAmount = increaseResourceEventEffect.resourceAmount;
		}

		public override Kingdom.Run.TownEvent.EventEffect.EventEffect CreateInstance() =>
			new IncreaseResourceEventEffect();

		public override void Init() { }

		public override void TriggerEffect()
		{
			TownManager.Instance.ResourcesOwner.IncreaseResource(resourceAmount.Resource.Id, resourceAmount.Amount);
		}
	}
}
