/*
 * Plays sounds for the building popup. Opening plays the emitter mapped to the shown building's Id
 * when one exists, or else the generic open emitter. Switching buildings plays the switch emitter.
 */
using FMODUnity;
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Sound;
using Kingdom.Run.Building.BuildingPopup;
using UnityEngine;

namespace Kingdom.Run.Building.Sound
{
    [RequireComponent(typeof(BuildingPopup.BuildingPopup))]
    public class BuildingPopupSFXPlayer : PopupDisplaySFXPlayer
    {
        [SerializeField]
        BuildingOpenEmitters buildingOpenEmittersScriptable = default;
        [SerializeField]
        StudioEventEmitter switchBuildingEmitter = default;
        BuildingPopup.BuildingPopup BuildingPopup => LinkedPopup as BuildingPopup.BuildingPopup;

        protected override void TriggerOpenSFX()
        {
            // A building-specific emitter replaces the default one, and the early return keeps the
            // two from both playing.
            if (BuildingPopup.LinkedBuilding != null)
            {
                if (buildingOpenEmittersScriptable?.Emitters != null && buildingOpenEmittersScriptable.Emitters.ContainsKey(BuildingPopup.LinkedBuilding.Id))
                {
                    SoundManager.Instance.UISFXPlayer.PlayUISFX(buildingOpenEmittersScriptable.Emitters[BuildingPopup.LinkedBuilding.Id]);
                    return;
                }
            }

            if (OpenEmitter != null)
                SoundManager.Instance.UISFXPlayer.PlayUISFX(OpenEmitter);
        }

        /// <summary>
        /// Stays silent when no switch emitter is assigned.
        /// </summary>
        void TriggerSwitchSFX()
        {
            if (switchBuildingEmitter != null)
                SoundManager.Instance.UISFXPlayer.PlayUISFX(switchBuildingEmitter);
        }

        protected override void Start()
        {
            base.Start();

            BuildingPopup.OnBuildingSwitched += TriggerSwitchSFX;
        }
    }
}
