/*
 * Breaks up the marriage of the target actor's villager. This class reads the slot straight from
 * the event and does not call base.TriggerEffect, so TargetSlot is not filled here. The affected
 * villager groups are gathered before BreakUp and announced afterwards. An unmarried target is
 * only logged: as plain info when the event was forced, and as an error otherwise.
 */
using System;
using System.Collections.Generic;
using Kingdom.Run.Couple;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.FilterBar.VillagerGroups;
using TPLib;
using TPLib.Localization;
using TPLib.Log;
using UnityEngine;

namespace Kingdom.Run.TownEvent.EventEffect
{
  [Serializable]
  public class BreakUpEventEffect : ActorTargetEventEffect
  {
    public override string DescriptionLoca => this.GetDescriptionLoca();

    public override EventTooltipCategory TooltipCategory => EventTooltipCategory.Couple;

    public override EventEffect CreateInstance() => new BreakUpEventEffect();

    public override void Init()
    {
    }

    public override void TriggerEffect()
    {
      EventSlot eventSlot = this.Event.Slots[this.ActorTargetId];
      if (eventSlot == null || eventSlot.Villager == null)
      {
        TPSingleton<TownManager>.Instance.EventOwner.LogWarning(string.Format("The BreakUpEventEffect was canceled because the target slot {0} is empty. Was the event force triggered?", this.ActorTargetId));
      }
      else if (eventSlot.Villager.Family.MarriedCouple.IsMarried())
      {
        List<Kingdom.Run.Villager.Villager> affectedGroups = null;
        // Gathered from the family before BreakUp changes it; a null or empty list raises no
        // event.
        VillagerGroups.GetAffectedVillagers(ref affectedGroups, eventSlot.Villager.Family);
        eventSlot.Villager.Family.MarriedCouple.BreakUp(MarriedCouple.EBreakUpSource.Event);
        if (affectedGroups == null || affectedGroups.Count <= 0)
          return;
        VillagerGroups.OnFamiliesSituationChanged?.Invoke(affectedGroups);
      }
      else if (this.Event.WasForced)
      {
        TPSingleton<TownManager>.Instance.EventOwner.Log(string.Format("The BreakUpEventEffect was canceled because the target villager {0} is not married. The event was forced", this.ActorTargetId));
      }
      else
      {
        TPSingleton<TownManager>.Instance.EventOwner.LogError(string.Format("The BreakUpEventEffect was canceled because the target villager {0} is not married. The event was NOT forced", this.ActorTargetId));
      }
    }

    /// <summary>
    /// Returns null after a warning when the slot is empty, and null with no log when the villager
    /// is not married. Otherwise the key is formatted with the owner's first name, then the
    /// partner's.
    /// </summary>
    private string GetDescriptionLoca()
    {
      EventSlot eventSlot = this.Event.Slots[this.ActorTargetId];
      if (eventSlot == null || eventSlot.Villager == null)
      {
        TPSingleton<TownManager>.Instance.EventOwner.LogWarning(string.Format("The BreakUpEventEffect was canceled because the target slot {0} is empty. Was the event force triggered?", this.ActorTargetId));
        return null;
      }
      return eventSlot.Villager.Family.MarriedCouple.IsMarried() ? Localizer.Format(this.DescriptionKey, eventSlot.Villager.Family.MarriedCouple.Owner.Identity.FirstName, eventSlot.Villager.Family.MarriedCouple.Partner.Identity.FirstName) : null;
    }
  }
}
