using Kingdom.Run.Couple;
using Kingdom.Run.Couple.DatingPopup;
using UnityEngine;

namespace Kingdom.Run.TownEvent.EventPopup
{
	public class EventPopupAffinityDisplay : EventPopupElement
	{
		#region Fields

		[SerializeField] private ActorId partnerActorId = ActorId.ActorB;
		[SerializeField] private CoupleAffinityDisplay affinityGauge;
		[SerializeField] private ActorId ownerActorId;

		#endregion

		#region Methods

		public override void Refresh()
		{
			Villager.Villager actorVillager = ContentLayout.EventContent != null && ContentLayout.EventContent.Event.Slots.ContainsKey(ownerActorId) ? ContentLayout.EventContent.Event.Slots[ownerActorId].Villager : null;
			// The affinity needs both actors. If either slot is absent or empty, the gauge is
			// cleared.
			Villager.Villager partnerVillager = ContentLayout.EventContent != null && ContentLayout.EventContent.Event.Slots.ContainsKey(partnerActorId) ? ContentLayout.EventContent.Event.Slots[partnerActorId].Villager : null;

			if (actorVillager != null && partnerVillager != null)
			{
				//If the actorVillager is married with the partnerVillager we show the affinity of the couple.
				if (actorVillager.Family.MarriedCouple.IsMarried() && actorVillager.Family.MarriedCouple.GetPartner(actorVillager) == partnerVillager)
					affinityGauge.ChangeCouple(actorVillager.Family.MarriedCouple);
				else //Otherwise we virtually create a couple between the two villager to show their potential affinity.
					affinityGauge.ChangeCouple(actorVillager, partnerVillager);
				
				affinityGauge.Refresh();
			}
			else
				affinityGauge.ChangeCouple(null);
		}
		#endregion
	}
}
