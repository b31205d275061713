/*
 * Need effect that takes one configured trait off the owning villager when triggered. It describes
 * itself with the trait's localised name.
 */
using System;
using Kingdom.Application.Generic;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Trait;
using TPLib;
using TPLib.Log;
using TPLib.Localization;
using UnityEngine;
using Kingdom.Run.Villager.Citizen.Need;

namespace Kingdom.Run.Villager.Citizen.Need.NeedEffect {

    [Serializable]
    public class RemoveTraitNeedEffect : NeedEffect {

        [SerializeField] private Trait.Trait trait;

        public override string EffectDescLocalised => Localizer.Format(EffectDescLocaKey, new[]{ Localizer.Get(trait.NameLocaKey)});
        public override string Id { get { return Constants.Id; } }

        public override void TriggerEffect(Villager owner) {
            // Nothing happens when the villager lacks the trait, so RemoveTrait is called only for
            // a trait the villager holds.
            if (owner.TraitsOwner.HasTrait(trait.Id)) {
                TraitSource.TraitSource traitSource = null;
                // A NeedSource instance is attached only when the EventSource entry is non-null;
                // otherwise the source is null.
                if (TPSingleton<SettingsLinker>.Instance.TraitSourceItems.EventSource != null) {
                    traitSource = TPSingleton<SettingsLinker>.Instance.TraitSourceItems.NeedSource.GetTraitSourceInstance();
                }
                owner.TraitsOwner.RemoveTrait(trait.Id, true, traitSource);
            }
        }

        // CODE GENERATION

        public class Constants {
            /// <summary>
            /// With this Id the description key becomes "NeedEffect_Description_RemoveTrait".
            /// </summary>
            public const string Id = "RemoveTrait";
        }
    }
}
