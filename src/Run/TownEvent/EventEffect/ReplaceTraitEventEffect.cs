/*
 * Swaps one trait for another on the villager in the targeted actor slot, relying on
 * ActorTargetEventEffect for that slot. The swap happens only when the villager has the trait to
 * remove and the traits owner allows the new trait in its place. It is tagged with the event trait
 * source when one is configured.
 */
namespace Kingdom.Run.TownEvent.EventEffect
{
    using Kingdom.Application.Generic;
    using Kingdom.Run.Resource;
    using Kingdom.Run.Town;
    using Kingdom.Run.TownEvent;
    using Kingdom.Run.TownEvent.EventEffect;
    using Kingdom.Run.Villager;
    using Kingdom.Run.Villager.Trait;
    using Kingdom.Run.Villager.TraitSource;
    using System;
    using TPLib;
    using TPLib.Localization;
    using TPLib.Log;
    using UnityEngine;
    using UnityEngine.Serialization;

    [System.Serializable]
    public class ReplaceTraitEventEffect : ActorTargetEventEffect
    {
        [SerializeField]
        private Trait traitToRemove;

        [SerializeField]
        private Trait traitToAdd;

        /// <summary>
        /// The removed trait's localized name is the first format argument and the added trait's
        /// name is the second.
        /// </summary>
        public override string DescriptionLoca => Localizer.Format(DescriptionKey, [Localizer.Get(traitToRemove.NameLocaKey), Localizer.Get(traitToAdd.NameLocaKey)]);

        public override bool HasDescription => true;

        public override void Copy(EventEffect effectToCopy)
        {
            // Runs the base copy first so whatever ActorTargetEventEffect copies carries over,
            // then copies both traits.
            base.Copy(effectToCopy);
            var copyInstance = effectToCopy as ReplaceTraitEventEffect;
            this.traitToRemove = copyInstance.traitToRemove;
            this.traitToAdd = copyInstance.traitToAdd;
        }

        public override EventEffect CreateInstance()
        {
            return new ReplaceTraitEventEffect();
        }

        public override void TriggerEffect()
        {
            base.TriggerEffect();

            // TargetSlot is read only after base.TriggerEffect has run; a vacant slot logs an
            // error and stops the effect.
            if (this.TargetSlot.Villager == null)
            {
                TownManager.Instance.EventOwner.LogError($"The ReplaceTraitEventEffect was canceled because the target slot {this.ActorTargetId} is empty. Was the event force triggered?",
                    CLogLevel.Verbose, true, true);
                return;
            }

            if (this.TargetSlot.Villager.TraitsOwner.CanAddTrait(this.traitToAdd, this.traitToRemove) && this.TargetSlot.Villager.TraitsOwner.HasTrait(this.traitToRemove.Id))
            {
                TraitSource traitSource = null;

                // When no event trait source is configured, ReplaceTrait receives a null source.
                if (SettingsLinker.Instance.TraitSourceItems.EventSource != null)
                {
                    traitSource = SettingsLinker.Instance.TraitSourceItems.EventSource.GetTraitSourceInstance();
                }

                this.TargetSlot.Villager.TraitsOwner.ReplaceTrait(this.traitToRemove, this.traitToAdd, true, traitSource);
            }
        }
    }
}
