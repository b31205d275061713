/*
 * Links five volume sliders to the SoundManager singleton's master, music, SFX, UI and ambiance
 * volumes. Refresh pulls the manager's values into the sliders, and each handler pushes one
 * slider's value back. Both directions scale by the slider's maxValue only, so a slider running
 * from 0 to 100 maps onto a 0 to 1 volume.
 */
using Kingdom.Application.Generic.Sound;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Application.Option.OptionPopup
{
    public class OptionAudioPanel : MonoBehaviour
    {
        #region Variables
        // Start variables serialized
        [SerializeField] Slider masterSlider = null;
        [SerializeField] Slider musicSlider = null;
        [SerializeField] Slider sfxSlider = null;
        [SerializeField] Slider uiSlider = null;
        [SerializeField] Slider ambianceSlider = null;
        // End variables serialized
        #endregion

        #region Methods
        public void Refresh()
        {
            // Example: MasterVolume 0.8 with maxValue 100 puts the slider at 80. Unity's
            // Slider.value setter raises onValueChanged, so any listener attached to these sliders
            // runs during Refresh.
            masterSlider.value = SoundManager.Instance.MasterVolume * masterSlider.maxValue;
            musicSlider.value = SoundManager.Instance.MusicVolume * musicSlider.maxValue;
            sfxSlider.value = SoundManager.Instance.SFXVolume * sfxSlider.maxValue;
            uiSlider.value = SoundManager.Instance.UIVolume * uiSlider.maxValue;
            ambianceSlider.value = SoundManager.Instance.AmbianceVolume * ambianceSlider.maxValue;
        }
        #endregion

        #region Event methods
        /// <summary>
        /// Inverse of the Refresh scaling: dragging to 50 with maxValue 100 calls
        /// ChangeMasterVolume(0.5).
        /// </summary>
        public void OnMasterVolumeSliderValueChanged(float newValue)
        {
            SoundManager.Instance.ChangeMasterVolume(newValue / masterSlider.maxValue);
        }

        public void OnMusicVolumeSliderValueChanged(float newValue)
        {
            SoundManager.Instance.ChangeMusicVolume(newValue / musicSlider.maxValue);
        }

        public void OnSFXVolumeSliderValueChanged(float newValue)
        {
            SoundManager.Instance.ChangeSFXVolume(newValue / sfxSlider.maxValue);
        }

        public void OnUIVolumeSliderValueChanged(float newValue)
        {
            SoundManager.Instance.ChangeUIVolume(newValue / uiSlider.maxValue);
        }

        public void OnAmbianceVolumeSliderValueChanged(float newValue)
        {
            SoundManager.Instance.ChangeAmbianceVolume(newValue / ambianceSlider.maxValue);
        }
        #endregion
    }
}
