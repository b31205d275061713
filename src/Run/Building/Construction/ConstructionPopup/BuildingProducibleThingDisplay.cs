/*
 * Shows one producible item's icon in the construction popup and feeds the two tooltip displayers
 * attached to it. The owner first sets the state with SetId, SetTrait and SetSingleWordLocaKey,
 * then calls Refresh; the setters themselves do not update the icon. In Start the object registers
 * itself as the tooltip client of both displayers, and from then on they pull text through the
 * getters. The title, description and effects text come from the stored trait, and the single word
 * is a localized key.
 */
using System;
using Framework;
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem;
using GenericTooltipSystem = Kingdom.Application.Generic.Tooltip.GenericTooltipSystem;
using TooltipClassInterface = TPLib.UI.Tooltips.TooltipClassInterface;
using Kingdom.Run.Villager.Trait;
using TPLib;
using TPLib.Localization;
using TPLib.UI.Tooltips;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Kingdom.Run.Building.Construction.ConstructionPopup
{
    public class BuildingProducibleThingDisplay : MonoBehaviour, TooltipClassInterface.ITooltipTitleClient,
        GenericTooltipSystem.TooltipClientInterfaces.ITooltipDescriptionClient,
        GenericTooltipSystem.TooltipClientInterfaces.ITooltipEffectsClient,
        GenericTooltipSystem.TooltipClientInterfaces.ITooltipSingleWordClient
    {
        /// <summary>
        /// Starts with an empty handler, so it can be invoked with no subscribers without a null
        /// check.
        /// </summary>
        public event Action OnRefreshTooltip = () => { };
        [FormerlySerializedAs("resourceDisplays")] [SerializeField] private Image thingsDisplay;
        [SerializeField] private DataSpriteDictionary iconsDictionary;
        [FormerlySerializedAs("singleWorldDisplayer")] [SerializeField] private TPGenericTooltipDisplayer singleWordDisplayer;
        [SerializeField] private TPGenericTooltipDisplayer traitDisplayer;

        private Trait trait;
        private string id;

        public void ToggleSingleWordTooltipDisplay(bool state)
        {
            // Only shows or hides the displayer object; the client registered in Start stays in
            // place.
            singleWordDisplayer.gameObject.SetActive(state);
        }
        
        public void ToggleTraitTooltipDisplay(bool state)
        {
            traitDisplayer.gameObject.SetActive(state);
        }
        public void Refresh()
        {
            // Leaves the current sprite as it is until an id has been set.
            if (id != null)
            {
                thingsDisplay.sprite = iconsDictionary.GetSpriteById(id);
            }
        }
        
        /// <summary>
        /// Starts empty and is passed to Localizer.Get when GetWord runs, so the key needs to be
        /// set before the tooltip shows.
        /// </summary>
        string singleWordLocaKey = String.Empty;
        public void SetSingleWordLocaKey(string newSingleWordLocaKey)
        {
            singleWordLocaKey = newSingleWordLocaKey;
        }

        public void SetTrait(Trait newTrait)
        {
            trait = newTrait;
        }

        public void SetId(string newId)
        {
            id = newId;
        }
        
        void Start()
        {
            // The null-conditional calls skip a displayer that is not assigned, so this works with
            // only one of the two tooltips set up.
            singleWordDisplayer?.SetTooltipClient(this);
            traitDisplayer?.SetTooltipClient(this);
        }

        public bool CanDisplayTooltip()
        {
            // Tooltips are never blocked here; whether they appear depends on the two Toggle
            // methods.
            return true;
        }

        public string GetWord()
        {
            // Returns an empty string when no single-word displayer is assigned, whatever key is
            // stored.
            return singleWordDisplayer != null ? Localizer.Get(singleWordLocaKey) : string.Empty;
        }

        public GenericTooltipSystem.TooltipClientInterfaces.EffectsTooltipData[] GetEffectsTooltipTexts()
        {
            // Returns null when no trait has been set, and the same holds for the description and
            // title getters below.
            return trait?.GetEffectsTooltipTexts();
        }

        public GenericTooltipSystem.TooltipClientInterfaces.StringCanDisplayTrait GetDescriptionTooltipText()
        {
            return trait?.GetDescriptionTooltipText();
        }

        public string GetTitleTooltipText()
        {
            return trait?.GetTitleTooltipText();
        }
    }
}
