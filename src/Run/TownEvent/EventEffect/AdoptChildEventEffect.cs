/*
 * Moves the child actor's villager into the parent actor's family as a new child. TriggerEffect
 * checks both slots, the free child slots of the parent's home, and that the child is not already
 * in that family, and it logs and stops on any failure. The villager groups affected by the old
 * family, the new family and the child are gathered before the move. They are then announced once
 * through OnFamiliesSituationChanged.
 */
using System;
using System.Collections.Generic;
using Kingdom.Run.Family;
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
  public class AdoptChildEventEffect : EventEffect
  {
    [SerializeField]
    private ActorId parentActorId;
    [SerializeField]
    private ActorId childActorId;

    public override string DescriptionLoca
    {
      get
      {
        // Reads both slots directly, with no empty-slot checks, and shows the child's last name
        // followed by the parent's full name.
        return Localizer.Format(this.DescriptionKey, this.Event.Slots[this.childActorId].Villager.Identity.LastName, this.Event.Slots[this.parentActorId].Villager.Identity.FullName);
      }
    }

    public override EventEffect CreateInstance() => new AdoptChildEventEffect();

    public override void Copy(EventEffect effectToCopy)
    {
      AdoptChildEventEffect adoptChildEventEffect = effectToCopy as AdoptChildEventEffect;
      this.parentActorId = adoptChildEventEffect.parentActorId;
      this.childActorId = adoptChildEventEffect.childActorId;
    }

    public override void Init()
    {
    }

    public override void TriggerEffect()
    {
      if (this.Event.Slots[this.parentActorId]?.Villager == null || this.Event.Slots[this.childActorId]?.Villager == null)
      {
        TPSingleton<TownManager>.Instance.EventOwner.LogError("The AdoptChildEventEffect was canceled because a slot holds no villager.");
        return;
      }
      Kingdom.Run.Villager.Villager parent = this.Event.Slots[this.parentActorId].Villager;
      Kingdom.Run.Villager.Villager child = this.Event.Slots[this.childActorId].Villager;
      House.ILiveable liveable = parent.Family.Liveable;
      // A family with no liveable home skips the capacity check; a family with a home needs at
      // least one empty child slot.
      if (liveable != null && liveable.GetEmptyChildSlotCount() < 1)
      {
        TPSingleton<TownManager>.Instance.EventOwner.LogError("The AdoptChildEventEffect was canceled because there's no free child slot in the house.");
      }
      else
      {
        if (child.Family != null)
        {
          if (parent.Family == child.Family)
          {
            TPSingleton<TownManager>.Instance.EventOwner.LogError("The AdoptChildEventEffect was canceled because the child is already in the house.");
            return;
          }
          // If the child is listed as a parent in its current family, it is removed from that role
          // before it joins the new family.
          if (child.Family.Parents.Contains(child))
            child.Family.RemoveParent(child);
        }
        // The list starts null and is filled by reference; if it is still null or empty
        // afterwards, no event is raised.
        List<Kingdom.Run.Villager.Villager> affectedGroups = null;
        VillagerGroups.GetAffectedVillagers(ref affectedGroups, child.Family, (Kingdom.Run.Family.Family) null);
        VillagerGroups.GetAffectedVillagers(ref affectedGroups, parent.Family, (Kingdom.Run.Family.Family) null);
        VillagerGroups.GetAffectedVillagers(ref affectedGroups, child);
        parent.Family.AddNewChildren(new Kingdom.Run.Villager.Villager[] { child });
        if (affectedGroups == null || affectedGroups.Count <= 0)
          return;
        VillagerGroups.OnFamiliesSituationChanged?.Invoke(affectedGroups);
      }
    }

    /// <summary>
    /// True when either actor id is None.
    /// </summary>
    private bool ShowActorIdError() => this.parentActorId == ActorId.None || this.childActorId == ActorId.None;
  }
}
