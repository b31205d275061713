/*
 * Shows "?" instead of a villager's stat value while that stat is locked in the villager's dating
 * profile. ChangeLinkedStat tracks the profile and listens for the stat's lock change, and
 * RefreshOnReveal redraws the real value once and then stops listening.
 */
using Kingdom.Run.Couple;
using Kingdom.Run.Villager;

namespace Kingdom.Run.Stat.Display
{
	public class StatValueHiddenDisplay : StatValueDisplay
	{
		private DatingProfile currentDatingProfile;

		public override void ChangeLinkedStat(StatsOwner newStatOwner)
		{
			base.ChangeLinkedStat(newStatOwner);

			DatingProfile newCoupleLinkingTarget = null;

			if(newStatOwner != null)
			{
				// Owners that are not villagers leave the target null, so the value shows
				// normally.
				Kingdom.Run.Villager.Villager villager = newStatOwner.CanDieOwner as Kingdom.Run.Villager.Villager;
				newCoupleLinkingTarget = villager?.DatingProfile;
			}

			if(newCoupleLinkingTarget == currentDatingProfile || LinkedStat == null)
				return;

			// Only a locked stat needs the reveal handler; an unlocked one already shows its
			// value.
			if(newCoupleLinkingTarget != null && newCoupleLinkingTarget.IsLocked(LinkedStat.Id))
			{
				newCoupleLinkingTarget.HiddenStats[LinkedStat.Id].OnLockedChanged += RefreshOnReveal;
			}

			if(currentDatingProfile != null && currentDatingProfile.IsLocked(LinkedStat.Id))
			{
				currentDatingProfile.HiddenStats[LinkedStat.Id].OnLockedChanged -= RefreshOnReveal;
			}

			currentDatingProfile = newCoupleLinkingTarget;
		}

		protected override void RefreshValueText(float newValue)
		{
			if(currentDatingProfile == null || currentDatingProfile.HiddenStats == null || !currentDatingProfile.IsLocked(LinkedStat.Id))
			{
				base.RefreshValueText(newValue);
			}
			else
			{
				ValueText.text = "?";
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			if(currentDatingProfile != null && LinkedStat != null && currentDatingProfile.IsLocked(LinkedStat.Id))
			{
				currentDatingProfile.HiddenStats[LinkedStat.Id].OnLockedChanged -= RefreshOnReveal;
			}
		}

		private void RefreshOnReveal()
		{
			if(LinkedStat == null)
				return;

			RefreshValueText(LinkedStat.GetFinalValue());
			// Removing itself makes the reveal handler fire at most once per subscription.
			currentDatingProfile.HiddenStats[LinkedStat.Id].OnLockedChanged -= RefreshOnReveal;
		}
	}
}
