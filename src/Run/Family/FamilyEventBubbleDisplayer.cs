/*
 * Shows speech bubbles for one tracked villager: a baby-expected bubble from its traits and a
 * just-married bubble from its family's couple. ChangeVillager moves the trait subscription to the
 * new villager, then ChangeFamily moves the couple and family-changed subscriptions. Because
 * ChangeFamily is itself an OnThisFamilyChanged handler, it re-targets whenever that family
 * changes. OnDestroy drops whatever is still subscribed.
 */
using Kingdom.Application.Generic.Feedback;
using Kingdom.Application.Generic.Pool;
using Kingdom.Application.Localisation;
using Kingdom.Application.Localisation.TextFormatting;
using TPLib;
using TPLib.Localization;

namespace Kingdom.Run.Family
{
	public class FamilyEventBubbleDisplayer : GenericBubbleDisplayer
	{
		public Family Family { get; private set; } = null;

		public Villager.Villager Villager { get; private set; } = null;

		public void ChangeVillager(Villager.Villager newVillager)
		{
			if (newVillager == Villager)
			{
				return;
			}

			if (Villager != null)
			{
				Villager.TraitsOwner.OnBabyExpected -= ShowBabyExpectedBubble;
			}

			if (newVillager != null)
			{
				newVillager.TraitsOwner.OnBabyExpected += ShowBabyExpectedBubble;
			}

			Villager = newVillager;

			ChangeFamily();
		}
		private void ChangeFamily()
		{
			if (Family != null)
			{
				Family.MarriedCouple.OnMaritalSituationChanged -= ShowMarriageBubble;
				Family.OnThisFamilyChanged -= ChangeFamily;
			}
			// ChangeFamily unsubscribes from the previous family before subscribing to the current
			// one, so a handler is never attached twice.
			if (Villager?.Family != null)
			{
				Villager.Family.MarriedCouple.OnMaritalSituationChanged += ShowMarriageBubble;
				Villager.Family.OnThisFamilyChanged += ChangeFamily;
			}
			Family = Villager?.Family;
		}
		private void OnDestroy()
		{
			if (Villager != null)
			{
				Villager.TraitsOwner.OnBabyExpected -= ShowBabyExpectedBubble;
			}
			if (Family != null)
			{
				Family.MarriedCouple.OnMaritalSituationChanged -= ShowMarriageBubble;
				Family.OnThisFamilyChanged -= ChangeFamily;
			}
		}

		private void ShowMarriageBubble()
		{
			if (Villager?.Family == null)
				return;

			// Shown only when the couple is married and this villager is one of its two members,
			// not a child.
			if (Villager.Family.MarriedCouple.IsMarried() &&
				(Villager.Family.MarriedCouple.IsOwner(Villager) || Villager.Family.MarriedCouple.IsPartner(Villager)))
			{
				var marriedCoupleText = TextFormattingManager.Instance.Format(Localizer.Get("Family_Bubble_JustMarried"), Villager.Family.MarriedCouple.Owner, Villager.Family.MarriedCouple.Partner);
				// Follow data is passed only when OverrideFollowDatas is set, otherwise null.
				TPSingleton<PoolLinker>.Instance.GenericBubblePool.ShowBubble(marriedCoupleText, OverrideFollowDatas ? FollowDatas : null);
			}
		}
		private void ShowBabyExpectedBubble()
		{
			TPSingleton<PoolLinker>.Instance.GenericBubblePool.ShowBubble(Localizer.Get("Family_Bubble_BabyExpected"), OverrideFollowDatas ? FollowDatas : null);
		}
	}
}
