/*
 * Shows a villager's traits in a fixed set of trait display slots. ChangeTraitsOwner moves the
 * OnTraitsChanged subscription to the new owner, so Refresh reruns whenever that owner's traits
 * change, and OnDestroy removes the last subscription. Refresh drops the traits that current
 * settings hide, then fills the slots in order.
 */
using System;
using System.Collections.Generic;
using Kingdom.Application.Generic;
using Kingdom.Run.Villager.Trait;
using Kingdom.Run.Villager.Trait.Display;
using Kingdom.Run.Town;
using TPLib;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.Villager.VillagerPopup
{
    public class TraitsPanel : MonoBehaviour
    {
        [SerializeField] TraitGroupDisplay[] traitDiplays = default;
        [SerializeField] Scrollbar traitsScrollbar = default;

        public TraitsOwner LinkedTraitsOwner { get; private set; }

        public void ChangeTraitsOwner(TraitsOwner newTraitsOwner)
        {
            // Returning early on the same owner also keeps Refresh from being subscribed twice.
            if (newTraitsOwner == LinkedTraitsOwner) { return; }

            if (LinkedTraitsOwner != null) { LinkedTraitsOwner.OnTraitsChanged -= Refresh; }
            if (newTraitsOwner != null) { newTraitsOwner.OnTraitsChanged += Refresh; }

            LinkedTraitsOwner = newTraitsOwner;
            
            // Resetting the scrollbar value to 0 stops a new owner from inheriting the old scroll
            // position; this method does not refresh the slots itself.
            traitsScrollbar.value = 0f;
        }

        public void Refresh()
        {
            if (LinkedTraitsOwner == null) { return; }

            // The keys are copied into a list so filtering can remove entries without touching the
            // owner's dictionary.
            var traitsToDisplay = new List<string>(LinkedTraitsOwner.Traits.Keys);

            // Walks backwards so RemoveAt does not shift entries that are still to be checked.
            for (int i = traitsToDisplay.Count - 1 ; i >= 0 ; i--)
            {
                // A trait is hidden when it is a relation trait and relation traits are not shown
                // in the character sheet, or when it is dormant and dormant traits are not
                // displayed.
                var isARelationTraitInvisibleInCharacterSheet = TownManager.Instance.SocialRelationOwner.IsARelationTrait(LinkedTraitsOwner.Traits[traitsToDisplay[i]], LinkedTraitsOwner.Villager) && !TownManager.Instance.SocialRelationOwner.DisplayRelationTraitInCharacterSheet;
                var isADormantTraitInvisibleInCharacterSheet = LinkedTraitsOwner.Traits[traitsToDisplay[i]].IsDormant && !SettingsLinker.Instance.TraitsSettings.DisplayDormantTrait;
                if ( isARelationTraitInvisibleInCharacterSheet || isADormantTraitInvisibleInCharacterSheet )
                {
                    traitsToDisplay.RemoveAt(i);
                }
            }

            // Slot i shows the i-th remaining trait, and surplus slots are hidden and cleared.
            // With 5 slots and 3 traits, slots 0 to 2 are shown and slots 3 and 4 get null. Traits
            // beyond the slot count are not shown.
            for (int i = 0; i < traitDiplays.Length ; i++)
            {
                traitDiplays[i].gameObject.SetActive(i < traitsToDisplay.Count);
                
                if (i < traitsToDisplay.Count)
                {
                    traitDiplays[i].ChangeTrait(LinkedTraitsOwner.Traits[traitsToDisplay[i]]);
                    traitDiplays[i].Refresh();
                }
                else
                {
                    traitDiplays[i].ChangeTrait(null);
                }
            }
        }

        private void OnDestroy()
        {
            if (this.LinkedTraitsOwner != null) { LinkedTraitsOwner.OnTraitsChanged -= Refresh; }

        }
    }
}
