/*
 * Runs a serialized couple event on the married couple of the target actor's villager.
 * TriggerEffect resolves the slot through the base class. It logs an error, without running the
 * couple event, when the slot is empty or the villager has no family or is not married. The
 * description wraps the couple event's own effects text.
 */
using System;
using Kingdom.Application.Localisation;
using Kingdom.Application.Localisation.TextFormatting;
using Kingdom.Run.Couple.CoupleEvent;
using Kingdom.Run.Town;
using TPLib;
using TPLib.Localization;
using TPLib.Log;
using UnityEngine;

namespace Kingdom.Run.TownEvent.EventEffect
{
  [Serializable]
  public class AffectCoupleEventEffect : ActorTargetEventEffect
  {
    [SerializeReference]
    [SerializeField]
    private CoupleEvent coupleEvent;

    public override string DescriptionLoca
    {
      get
      {
        Kingdom.Run.Villager.Villager villagerFromActorId = this.Event.GetVillagerFromActorId(this.ActorTargetId);
        if (villagerFromActorId != null && villagerFromActorId.Family.MarriedCouple.IsMarried())
        {
          // Picks the other spouse: if the villager is the couple's Partner the Owner is used,
          // otherwise the Partner.
          Kingdom.Run.Villager.Villager partner = villagerFromActorId.Id == villagerFromActorId.Family.MarriedCouple.Partner.Id ? villagerFromActorId.Family.MarriedCouple.Owner : villagerFromActorId.Family.MarriedCouple.Partner;
          string format = Localizer.Format(this.DescriptionKey, this.coupleEvent.EffectsDescriptionLoca);
          // The localized text goes through the text formatter with the villager as the first
          // actor and the partner as the second.
          return TPSingleton<TextFormattingManager>.Instance.Format(format, villagerFromActorId, partner);
        }
        // Without a married target villager, the text is returned with no actor formatting.
        return Localizer.Format(this.DescriptionKey, this.coupleEvent.EffectsDescriptionLoca);
      }
    }

    /// <summary>
    /// Set once per instance and always Couple.
    /// </summary>
    public override EventTooltipCategory TooltipCategory { get; } = EventTooltipCategory.Couple;

    public override void Copy(EventEffect effectToCopy)
    {
      base.Copy(effectToCopy);
      AffectCoupleEventEffect coupleEventEffect = effectToCopy as AffectCoupleEventEffect;
      this.coupleEvent = coupleEventEffect.coupleEvent;
    }

    public override EventEffect CreateInstance() => new AffectCoupleEventEffect();

    public override void TriggerEffect()
    {
      base.TriggerEffect();
      if (this.TargetSlot.Villager == null)
      {
        TPSingleton<TownManager>.Instance.EventOwner.LogError(string.Format("The AffectCoupleEventEffect was canceled because the target slot {0} is empty. Was the event force triggered?", this.ActorTargetId));
      }
      else
      {
        if (this.TargetSlot.Villager.Family != null && this.TargetSlot.Villager.Family.MarriedCouple.IsMarried())
        {
          this.coupleEvent.TriggerEvent(this.TargetSlot.Villager.Family.MarriedCouple);
        }
        else
        {
          TPSingleton<TownManager>.Instance.EventOwner.LogError(string.Format("The AffectCoupleEventEffect was canceled because the villager in the target slot {0} is not married. Was the event force triggered?", this.ActorTargetId));
        }
      }
    }
  }
}
