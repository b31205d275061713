/*
 * Adds one serialized trait to the villager in the event's target actor slot. TriggerEffect
 * resolves the slot through the base class first; an empty slot is logged as an error and nothing
 * is added. The description names the trait by its localized name.
 */
using System;
using Kingdom.Application.Generic;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Trait;
using Kingdom.Run.Villager.TraitSource;
using TPLib;
using TPLib.Localization;
using TPLib.Log;
using UnityEngine;

namespace Kingdom.Run.TownEvent.EventEffect
{
  [Serializable]
  public class AddTraitEventEffect : ActorTargetEventEffect
  {
    [SerializeField]
    private Trait traitToAdd;

    public override string DescriptionLoca
    {
      get => Localizer.Format(this.DescriptionKey, Localizer.Get(this.traitToAdd.NameLocaKey));
    }

    public override void Copy(EventEffect effectToCopy)
    {
      base.Copy(effectToCopy);
      AddTraitEventEffect addTraitEventEffect = effectToCopy as AddTraitEventEffect;
      this.traitToAdd = addTraitEventEffect.traitToAdd;
    }

    public override EventEffect CreateInstance() => new AddTraitEventEffect();

    public override void TriggerEffect()
    {
      base.TriggerEffect();
      if (this.TargetSlot.Villager == null)
      {
        TPSingleton<TownManager>.Instance.EventOwner.LogError(string.Format("The AddTraitEventEffect was canceled because the target slot {0} is empty. Was the event force triggered?", this.ActorTargetId));
      }
      else
      {
        // A trait the villager cannot take is skipped silently, with no log.
        if (!this.TargetSlot.Villager.TraitsOwner.CanAddTrait(this.traitToAdd))
          return;
        // A fresh event trait source instance is taken on each trigger when one is configured;
        // otherwise null is passed.
        TraitSource traitSource = null;
        if (TPSingleton<SettingsLinker>.Instance.TraitSourceItems.EventSource != null)
          traitSource = TPSingleton<SettingsLinker>.Instance.TraitSourceItems.EventSource.GetTraitSourceInstance();
        this.TargetSlot.Villager.TraitsOwner.AddTraits(new Trait[1]
        {
          this.traitToAdd
        }, false, false, false, true, traitSource);
      }
    }
  }
}
