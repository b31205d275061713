/*
 * Gives the villager in the target slot an affinity trait tied to a second actor's villager.
 * TriggerEffect first resolves the target slot through the base class, then looks up the affection
 * villager. That villager is cached after the first successful lookup and is shared with the
 * description text. A missing villager is logged to the event owner and stops the effect;
 * otherwise the trait is tagged with the affection villager's id and added only if the target's
 * traits owner accepts it.
 */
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
  [Serializable]
  public class AddAffinityTraitEventEffect : ActorTargetEventEffect
  {
    [SerializeField]
    private AffinityTrait traitToAdd;
    [SerializeField]
    private ActorId affectionTargetId;
    /// <summary>
    /// Cache filled by AffectionTargetVillager; once set, it is returned without reading the slots
    /// again.
    /// </summary>
    private Kingdom.Run.Villager.Villager affectionTargetVillager;

    public override EventTooltipCategory TooltipCategory => EventTooltipCategory.Social;

    public override string DescriptionLoca
    {
      get
      {
        // Returns the red missing-villager text with the actor id when the affection slot or its
        // villager is absent.
        if (this.AffectionTargetVillager == null)
          return string.Format(Constants.MissingVillager, this.affectionTargetId);
        // Uses the trait's first AffinityBonusTraitEffect; its bonus is a fraction shown as a
        // signed percent, so 0.25 gives "+ 25" and -0.1 gives "- 10".
        AffinityBonusTraitEffect affinityBonusTraitEffect = Array.Find<Kingdom.Run.Villager.Trait.TraitEffect.TraitEffect>(this.traitToAdd.RefTraitEffects, effect => effect is AffinityBonusTraitEffect) as AffinityBonusTraitEffect;
        return Localizer.Format(this.DescriptionKey, string.Format("{0} {1}", affinityBonusTraitEffect.AffectionBonus >= 0.0 ? "+" : "-", Mathf.RoundToInt(Mathf.Abs(affinityBonusTraitEffect.AffectionBonus) * 100f)), this.affectionTargetVillager.Identity.FullName);
      }
    }

    private Kingdom.Run.Villager.Villager AffectionTargetVillager
    {
      get
      {
        if (this.affectionTargetVillager != null)
          return this.affectionTargetVillager;
        EventSlot eventSlot = this.Event.Slots[this.affectionTargetId];
        if (eventSlot == null)
        {
          TPSingleton<TownManager>.Instance.EventOwner.LogError("The AddAffectionTraitEventEffect was canceled because there is no affectionSlot.");
          return null;
        }
        if (eventSlot.Villager == null)
        {
          TPSingleton<TownManager>.Instance.EventOwner.LogError(string.Format("The AddAffectionTraitEventEffect was canceled because the affectionSlot {0} is empty. Was the event force triggered?", this.affectionTargetId));
          return null;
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

    public override EventEffect CreateInstance() => new AddAffinityTraitEventEffect();

    public override void TriggerEffect()
    {
      base.TriggerEffect();
      if (this.TargetSlot.Villager == null)
      {
        TPSingleton<TownManager>.Instance.EventOwner.LogError(string.Format("The AddAffectionTraitEventEffect was canceled because the target slot {0} is empty. Was the event force triggered?", this.ActorTargetId));
      }
      else
      {
        // When this is null the getter has already logged its own reason, so a second log line is
        // added here.
        if (this.AffectionTargetVillager == null)
        {
          TPSingleton<TownManager>.Instance.EventOwner.LogError(string.Format("The AddAffectionTraitEventEffect was canceled because the affection slot {0} is empty. Was the event force triggered?", this.affectionTargetId));
        }
        else
        {
          // The id is written before CanAddTrait so that both the check and the added trait refer
          // to the affection villager.
          this.traitToAdd.VillagerId = this.affectionTargetVillager.Id;
          if (!this.TargetSlot.Villager.TraitsOwner.CanAddTrait(this.traitToAdd))
            return;
          // Without a configured event trait source, the trait is added with a null source.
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
}
