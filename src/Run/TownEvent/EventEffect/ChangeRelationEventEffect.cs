/*
 * Sets a social relation of a chosen category and level between two actor villagers; for matrimony
 * it instead marries them or adjusts their couple affection. TriggerEffect checks each slot in
 * turn and warns and stops at the first empty one. For other categories the relation is looked up
 * from the first villager's side, then written on both sides, with the second call passing true.
 * The description compares the existing relation, if any, with the one this effect sets.
 */
using System;
using Kingdom.Application.Localisation;
using Kingdom.Application.Localisation.TextFormatting;
using Kingdom.Run.Couple;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.SocialRelation;
using TPLib;
using TPLib.Localization;
using TPLib.Log;
using UnityEngine;

namespace Kingdom.Run.TownEvent.EventEffect
{
  [Serializable]
  public class ChangeRelationEventEffect : EventEffect
  {
    [SerializeField]
    private ActorId firstActorId;
    [SerializeField]
    private ActorId secondActorId;
    [SerializeField]
    private SocialRelationOwner.EnumCategory category;
    /// <summary>
    /// Relation level to set; it defaults to 1, and for matrimony it is converted to an affection
    /// value.
    /// </summary>
    [SerializeField]
    private int level = 1;

    public override EventTooltipCategory TooltipCategory { get; } = EventTooltipCategory.Social;

    public override string DescriptionLoca
    {
      get
      {
        Kingdom.Run.Villager.Villager firstVillager = this.Event.GetVillagerFromActorId(this.firstActorId);
        Kingdom.Run.Villager.Villager secondVillager = this.Event.GetVillagerFromActorId(this.secondActorId);
        // Without both villagers, the plain localized key is returned with no arguments.
        if (firstVillager == null || secondVillager == null)
          return Localizer.Get(this.DescriptionKey);
        Relation relationWith = firstVillager.SocialRelations.GetRelationWith(secondVillager);
        string format;
        if (relationWith != null)
          format = Localizer.Format(this.DescriptionKey, Localizer.Get(relationWith.GetVillager().TraitsOwner.GetTrait(relationWith.TraitId).NameLocaKey), relationWith.Level, relationWith.LevelMax, Localizer.Get(string.Format("{0}{1}", "SocialRelation_Type_", relationWith.Category)), Localizer.Get(TPSingleton<TownManager>.Instance.SocialRelationOwner.GetRelationTraitForCategory(this.category, this.level).NameLocaKey), this.level, TPSingleton<TownManager>.Instance.SocialRelationOwner.GetMaxLevelForCategory(this.category), Localizer.Get(string.Format("{0}{1}", "SocialRelation_Type_", this.category)));
        else
          format = Localizer.Format(this.DescriptionKey + Constants.NoPreviousRelationSuffix, Localizer.Get(TPSingleton<TownManager>.Instance.SocialRelationOwner.GetRelationTraitForCategory(this.category, this.level).NameLocaKey), this.level, TPSingleton<TownManager>.Instance.SocialRelationOwner.GetMaxLevelForCategory(this.category), Localizer.Get(string.Format("{0}{1}", "SocialRelation_Type_", this.category)));
        // Both villagers are passed to the text formatter, the first actor before the second.
        return TPSingleton<TextFormattingManager>.Instance.Format(format, firstVillager, secondVillager);
      }
    }

    public override void Copy(EventEffect effectToCopy)
    {
      ChangeRelationEventEffect relationEventEffect = effectToCopy as ChangeRelationEventEffect;
      this.firstActorId = relationEventEffect.firstActorId;
      this.secondActorId = relationEventEffect.secondActorId;
      this.category = relationEventEffect.category;
      this.level = relationEventEffect.level;
    }

    public override EventEffect CreateInstance() => new ChangeRelationEventEffect();

    public override void Init()
    {
    }

    public override void TriggerEffect()
    {
      EventSlot firstSlot = this.Event.Slots[this.firstActorId];
      if (firstSlot == null || firstSlot.Villager == null)
      {
        TPSingleton<TownManager>.Instance.EventOwner.LogWarning(string.Format("The ChangeRelationEventEffect was canceled because the target slot {0} is empty. Was the event force triggered?", this.firstActorId));
      }
      else
      {
        EventSlot secondSlot = this.Event.Slots[this.secondActorId];
        if (secondSlot == null || secondSlot.Villager == null)
        {
          TPSingleton<TownManager>.Instance.EventOwner.LogWarning(string.Format("The ChangeRelationEventEffect was canceled because the target slot {0} is empty. Was the event force triggered?", this.secondActorId));
        }
        else
        {
          if (this.category == SocialRelationOwner.EnumCategory.Matrimony)
          {
            // The level becomes an affection amount, used both for a new marriage and for changing
            // an existing couple's affection.
            float marriageAffinityPer = TPSingleton<TownManager>.Instance.SocialRelationOwner.GetAffectionFromMatrimonyLevel(this.level);
            // TryMarry runs when the first villager is unmarried or is married to someone other
            // than the second; only an existing couple of these two has its affection changed.
            if (!firstSlot.Villager.Family.MarriedCouple.IsMarried() || !firstSlot.Villager.Family.MarriedCouple.IsInCouple(secondSlot.Villager))
              Kingdom.Run.Couple.MarriedCouple.TryMarry(firstSlot.Villager, secondSlot.Villager, marriageAffinityPer, true);
            else
              firstSlot.Villager.Family.MarriedCouple.CoupleAffection.TryChangeAffection(marriageAffinityPer);
          }
          else
          {
            Relation relationWith = firstSlot.Villager.SocialRelations.GetRelationWith(secondSlot.Villager);
            // An existing relation of a different category is not updated; NewRelation is called
            // instead, creating a relation of this effect's category at this.level.
            if (relationWith != null && relationWith.Category == this.category)
            {
              firstSlot.Villager.SocialRelations.SetLevelRelation(secondSlot.Villager, this.level);
              secondSlot.Villager.SocialRelations.SetLevelRelation(firstSlot.Villager, this.level, true);
            }
            else
            {
              firstSlot.Villager.SocialRelations.NewRelation(secondSlot.Villager, this.category, level: this.level);
              secondSlot.Villager.SocialRelations.NewRelation(firstSlot.Villager, this.category, true, this.level);
            }
          }
        }
      }
    }

    /// <summary>
    /// True when either actor id is None.
    /// </summary>
    private bool ShowActorIdError() => this.firstActorId == ActorId.None || this.secondActorId == ActorId.None;

    /// <summary>
    /// Inside this class, Constants resolves to this nested class, not to the namespace-level one.
    /// </summary>
    public static class Constants
    {
      public const string NoPreviousRelationSuffix = "NoPreviousRelation";
    }
  }
}
