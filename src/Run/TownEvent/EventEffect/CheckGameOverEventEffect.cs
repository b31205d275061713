/*
 * Event effect with no settings and no visible description: when triggered, it asks the villager
 * owner to run its game-over check. Copy and Init are empty because there is nothing to carry over
 * or prepare.
 */
using System;
using Kingdom.Run.Town;

namespace Kingdom.Run.TownEvent.EventEffect
{
	public class CheckGameOverEventEffect : Kingdom.Run.TownEvent.EventEffect.EventEffect
	{
		public override string DescriptionLoca => String.Empty;

		public override Kingdom.Run.TownEvent.EventEffect.EventEffect CreateInstance() =>
			new CheckGameOverEventEffect();

		public override bool HasDescription => false;
		public override void Init() { }
		public override void Copy(Kingdom.Run.TownEvent.EventEffect.EventEffect effectToCopy) { }

		public override void TriggerEffect()
		{
			TownManager.Instance.VillagerOwner.CheckGameOverCondition();
		}
	}
}
