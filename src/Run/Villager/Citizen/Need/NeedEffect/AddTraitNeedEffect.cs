/*
 * Need effect that gives the owning villager one configured trait when triggered. It describes
 * itself by inserting the trait's localised name into the key built from its Id.
 */
using System;
using Kingdom.Application.Generic;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Trait;
using TPLib;
using TPLib.Log;
using UnityEngine;
using TPLib.Localization;
using Kingdom.Run.Villager.Citizen.Need;

namespace Kingdom.Run.Villager.Citizen.Need.NeedEffect {
    [Serializable]
    public class AddTraitNeedEffect : NeedEffect {

        [SerializeField] private Trait.Trait trait;

        public override string EffectDescLocalised => Localizer.Format(EffectDescLocaKey, new string[]{ Localizer.Get(trait.NameLocaKey)});

        public Trait.Trait Trait => trait;

        //IMPLEMENTATION
        public override string Id { get { return Constants.Id; } }

        public override void TriggerEffect(Villager owner) {
            TraitSource.TraitSource traitSource = null;
            // The trait source stays null unless the settings' EventSource entry is non-null; in
            // that case a fresh instance from NeedSource is passed.
            if (TPSingleton<SettingsLinker>.Instance.TraitSourceItems.EventSource != null) {
                traitSource = TPSingleton<SettingsLinker>.Instance.TraitSourceItems.NeedSource.GetTraitSourceInstance();
            }
            owner.TraitsOwner.AddTraits(new []{trait}, false, false, false, true, traitSource);
        }

    }

    // CODE GENERATION

    public class Constants {
        /// <summary>
        /// With this Id the description key becomes "NeedEffect_Description_AddTrait".
        /// </summary>
        public const string Id = "AddTrait";
    }
}
