using Kingdom.Run.Couple;
using Kingdom.Run.Couple.Affection;
using TPLib;
using TPLib.Localization;
using UnityEngine;

namespace Kingdom.Run.TownEvent.EventPopup
{
	public class EventPopupAffectionGauge : EventPopupElement
	{
		[SerializeField] private AffectionDisplay affectionGauge;
		[SerializeField] private ActorId ownerActorId;

		#region Methods
		public override void Refresh()
		{
			// Missing content, an actor id absent from the event, or an empty slot all lead to the
			// gauge being cleared.
			Villager.Villager actorVillager = ContentLayout.EventContent != null && ContentLayout.EventContent.Event.Slots.ContainsKey(ownerActorId) ? ContentLayout.EventContent.Event.Slots[ownerActorId].Villager : null;

			if (actorVillager != null)
			{
				//Couple reference is used to get couple left affection and couple max affection.
				if (actorVillager.Family.MarriedCouple.IsMarried())
				{
					//We need to set the affectionGauge Couple to the actorVillager couple in case of the event is called outside dating
					affectionGauge.ChangeCouple(actorVillager.Family.MarriedCouple);
				}
				else
				{
					// In a couple while dating with the actorVillager?
					affectionGauge.ChangeCouple(DatingSpace.Instance?.PotentialCouple != null && DatingSpace.Instance.PotentialCouple.IsInCouple(actorVillager) ? DatingSpace.Instance.PotentialCouple : null);
				}

				affectionGauge.Refresh();
			}
			else
				affectionGauge.ChangeCouple(null);
		}

		#endregion
	}
}
