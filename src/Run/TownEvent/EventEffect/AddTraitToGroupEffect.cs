/*
 * Adds one trait to every living villager that passes two optional filters, by workplace and by
 * current class. TriggerEffect narrows the town's living villager list step by step, with each
 * filter producing a new list. It then adds the trait to each villager whose traits owner accepts
 * it. The description mirrors the same settings and adds the work and class details only when they
 * apply.
 */
using System;
using System.Collections.Generic;
using Kingdom.Application.Generic;
using Kingdom.Application.Localisation;
using Kingdom.Application.Localisation.TextFormatting;
using Kingdom.Run.Building;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Class;
using Kingdom.Run.Villager.Trait;
using Kingdom.Run.Villager.TraitSource;
using TPLib;
using TPLib.Localization;
using TPLib.Log;
using UnityEngine;

namespace Kingdom.Run.TownEvent.EventEffect
{
  public class AddTraitToGroupEffect : EventEffect
  {
    [SerializeField]
    private Trait traitToAdd;
    [SerializeField]
    private bool isTargetingByWork;
    [Tooltip("If not filled, unemployed villagers will be targeted.")]
    [SerializeField]
    private Kingdom.Run.Building.Building workTarget;
    [Tooltip("If null, it will target villagers with all different classes.")]
    [SerializeField]
    private Class classTarget;

    public override string DescriptionLoca
    {
      get
      {
        // The work detail is only shown when workTarget is set; a null work target (meaning
        // unemployed) adds no work detail.
        return Localizer.Format(this.DescriptionKey, Localizer.Get(this.traitToAdd.NameLocaKey), this.isTargetingByWork && this.workTarget != null ? Localizer.Format("EventEffect_Description_AddTraitToGroupWorkDetail", TPSingleton<TextFormattingManager>.Instance.Format(this.workTarget.BuildingProfile.LinkedWork.GetLocalizedWorkName(), new EmptyTextActor(TextGender.Male))) : string.Empty, this.classTarget != null ? Localizer.Format("EventEffect_Description_AddTraitToGroupClassDetail", Localizer.Get(this.classTarget.NameLocaKey)) : string.Empty);
      }
    }

    /// <summary>
    /// Copies all four serialized settings from an effect of the same type, without calling
    /// base.Copy.
    /// </summary>
    public override void Copy(EventEffect effectToCopy)
    {
      AddTraitToGroupEffect addTraitToGroupEffect = effectToCopy as AddTraitToGroupEffect;
      this.traitToAdd = addTraitToGroupEffect.traitToAdd;
      this.isTargetingByWork = addTraitToGroupEffect.isTargetingByWork;
      this.workTarget = addTraitToGroupEffect.workTarget;
      this.classTarget = addTraitToGroupEffect.classTarget;
    }

    public override EventEffect CreateInstance() => new AddTraitToGroupEffect();

    public override void Init()
    {
    }

    public override void TriggerEffect()
    {
      List<Kingdom.Run.Villager.Villager> livingVillagers = TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers;
      // With a null workTarget only villagers with no building are kept; otherwise only those
      // whose building Id equals workTarget's Id are kept.
      if (this.isTargetingByWork)
        livingVillagers = livingVillagers.FindAll(villager => villager != null && (villager.BuildingSlot?.Building == null && this.workTarget == null || villager.BuildingSlot?.Building != null && this.workTarget != null && villager.BuildingSlot.Building.Id == this.workTarget.Id));
      // This runs after the work filter, so a villager must match both; with neither filter set,
      // every living villager is targeted.
      if (this.classTarget != null)
        livingVillagers = livingVillagers.FindAll(villager => villager != null && villager.ClassesOwner.CurrentClass.Id == this.classTarget.Id);
      if (livingVillagers == null || livingVillagers.Count <= 0)
        return;
      // One trait source instance is created and passed for every villager in this trigger.
      TraitSource traitSource = null;
      if (TPSingleton<SettingsLinker>.Instance.TraitSourceItems.EventSource != null)
        traitSource = TPSingleton<SettingsLinker>.Instance.TraitSourceItems.EventSource.GetTraitSourceInstance();
      for (int index = 0; index < livingVillagers.Count; ++index)
      {
        // Villagers that cannot take the trait are skipped without a log.
        if (livingVillagers[index].TraitsOwner.CanAddTrait(this.traitToAdd))
          livingVillagers[index].TraitsOwner.AddTraits(new Trait[1]
          {
            this.traitToAdd
          }, false, false, false, true, traitSource);
      }
    }
  }
}
