using System;
using Kingdom.Application.Generic;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Trait;
using Kingdom.Run.Villager.Trait.TraitEffect;
using Kingdom.Run.Villager.TraitSource;
using TPLib;
using TPLib.Localization;
using TPLib.Log;
using UnityEngine;

namespace Kingdom.Run.TownEvent.EventEffect
{
  /// <summary>
  /// Gives the target villager an affinity trait aimed at the villager in the affection slot.
  /// </summary>
  [Serializable]
  public class AddAffinityTraitEventEffect : ActorTargetEventEffect
  {
    [SerializeField]
    private AffinityTrait traitToAdd;
    [SerializeField]
    private ActorId affectionTargetId;
    private Kingdom.Run.Villager.Villager affectionTargetVillager;

    public override EventTooltipCategory TooltipCategory => EventTooltipCategory.Social;

    public override string DescriptionLoca
    {
      get
      {
        // The affection villager is looked up lazily and cached, so the description shows a red
        // placeholder until that slot holds a villager.
        if ((UnityEngine.Object) this.AffectionTargetVillager == (UnityEngine.Object) null)
          return string.Format("<color=red>Missing {0}</color>", (object) this.affectionTargetId);
        // Assumes the trait has an affinity bonus effect; without one the result is null and the
        // next line throws.
        AffinityBonusTraitEffect affinityBonusTraitEffect = Array.Find<Kingdom.Run.Villager.Trait.TraitEffect.TraitEffect>(this.traitToAdd.RefTraitEffects, (Predicate<Kingdom.Run.Villager.Trait.TraitEffect.TraitEffect>) (effect => effect is AffinityBonusTraitEffect)) as AffinityBonusTraitEffect;
        // The bonus is a fraction shown as a signed percentage: -0.25 becomes "- 25".
        return Localizer.Format(this.DescriptionKey, (object) string.Format("{0} {1}", (double) affinityBonusTraitEffect.AffectionBonus >= 0.0 ? (object) "+" : (object) "-", (object) Mathf.RoundToInt(Mathf.Abs(affinityBonusTraitEffect.AffectionBonus) * 100f)), (object) this.affectionTargetVillager.Identity.FullName);
      }
    }

    private Kingdom.Run.Villager.Villager AffectionTargetVillager
    {
      get
      {
        // Once found, the villager is cached for the life of this effect instance, even if the
        // slot changes later.
        if ((UnityEngine.Object) this.affectionTargetVillager != (UnityEngine.Object) null)
          return this.affectionTargetVillager;
        EventSlot eventSlot = this.Event.Slots[this.affectionTargetId];
        if (eventSlot == null)
        {
          TPSingleton<TownManager>.Instance.EventOwner.LogError((object) "The AddAffectionTraitEventEffect was canceled because there is no affectionSlot.");
          return (Kingdom.Run.Villager.Villager) null;
        }
        if ((UnityEngine.Object) eventSlot.Villager == (UnityEngine.Object) null)
        {
          TPSingleton<TownManager>.Instance.EventOwner.LogError((object) string.Format("The AddAffectionTraitEventEffect was canceled because the affectionSlot {0} is empty. Was the event force triggered?", (object) this.affectionTargetId));
          return (Kingdom.Run.Villager.Villager) null;
        }
        this.affectionTargetVillager = eventSlot.Villager;
        return this.affectionTargetVillager;
      }
    }

    public override void Copy(EventEffect effectToCopy)
    {
      base.Copy(effectToCopy);
      AddAffinityTraitEventEffect affinityTraitEventEffect = effectToCopy as AddAffinityTraitEventEffect;
      this.traitToAdd = affinityTraitEventEffect.traitToAdd;
      this.affectionTargetId = affinityTraitEventEffect.affectionTargetId;
    }

    public override EventEffect CreateInstance() => (EventEffect) new AddAffinityTraitEventEffect();

    public override void TriggerEffect()
    {
      base.TriggerEffect();
      if ((UnityEngine.Object) this.TargetSlot.Villager == (UnityEngine.Object) null)
      {
        TPSingleton<TownManager>.Instance.EventOwner.LogError((object) string.Format("The AddAffectionTraitEventEffect was canceled because the target slot {0} is empty. Was the event force triggered?", (object) this.ActorTargetId));
      }
      else
      {
        if ((UnityEngine.Object) this.AffectionTargetVillager == (UnityEngine.Object) null)
        {
          TPSingleton<TownManager>.Instance.EventOwner.LogError((object) string.Format("The AddAffectionTraitEventEffect was canceled because the affection slot {0} is empty. Was the event force triggered?", (object) this.affectionTargetId));
        }
        else
        {
          // The shared trait asset is pointed at the affection villager before the check, so this
          // happens even when the trait is then refused.
          this.traitToAdd.VillagerId = this.affectionTargetVillager.Id;
          if (!this.TargetSlot.Villager.TraitsOwner.CanAddTrait((Trait) this.traitToAdd))
            return;
          TraitSource traitSource = (TraitSource) null;
          if ((UnityEngine.Object) TPSingleton<SettingsLinker>.Instance.TraitSourceItems.EventSource != (UnityEngine.Object) null)
            traitSource = TPSingleton<SettingsLinker>.Instance.TraitSourceItems.EventSource.GetTraitSourceInstance();
          this.TargetSlot.Villager.TraitsOwner.AddTraits(new Trait[1]
          {
            (Trait) this.traitToAdd
          }, false, false, false, true, traitSource);
        }
      }
    }
  }
}
