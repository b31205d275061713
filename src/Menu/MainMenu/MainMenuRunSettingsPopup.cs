/*
 * Run settings popup for the main menu. It links a duration panel, a preset panel, per-system
 * difficulty boxes, a tutorial toggle and an info panel for the selected system. Opening resets
 * every panel to its starting item with preset application and preset customization turned off,
 * then turns them back on. Applying a preset pushes each listed difficulty to the box whose system
 * id matches. Selecting one box deselects the others, deselecting it selects another selectable
 * box, and the info panel follows. The play button raises OnPlayButtonClicked, which the main menu
 * handles.
 */
using System;
using FMODUnity;
using Kingdom.Application.Extension;
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Popup;
using Kingdom.Application.Input;
using Kingdom.Application.RunSettings;
using Sirenix.OdinInspector;
using TPLib;
using TPLib.Localization.Fonts;
using UnityEngine;

namespace Kingdom.Menu.MainMenu
{
    public class MainMenuRunSettingsPopup : Popup
    {
        /// <summary>
        /// Play clicks count only while this popup is open on an active main menu and no load is
        /// running.
        /// </summary>
        public bool CanUsePopup => CurrentOpened && TPSingleton<SceneLoader>.Instance.IsMainMenuActive() && !TPSingleton<SceneLoader>.Instance.IsLoading;

        /// <summary>
        /// The empty default handler lets the event be raised with no subscribers without a null
        /// check.
        /// </summary>
        public event Action OnPlayButtonClicked = () => { };

        public SimpleFontLocalizedParent FontLocalizedParent => fontLocalizedParent;
        public RunSettingsPresetPanel RunPresetPanel => runPresetPanel;

        [SerializeField]
        private RunSettingsDurationPanel runDurationPanel;
        [SerializeField]
        private RunSettingsPresetPanel runPresetPanel;
        [SerializeField]
        private RunSettingsSystemBox[] runSystemBoxes;
        [SerializeField]
        private RunSettingsPlayTutorialToggle playTutorialToggle;
        [SerializeField]
        private RunSettingsSystemInfoPanel selectedSystemInfoPanel;
        [SerializeField]
        private SimpleFontLocalizedParent fontLocalizedParent;

        public void AppplyPresetDifficulties(RunPresetSettings newPreset)
        {
            // A null preset, a preset with no system difficulties, or a customized preset leaves
            // every box unchanged.
            if (newPreset == null || newPreset.SystemsDifficulties.Length == 0 || newPreset.IsCustomized)
            {
                return;
            }

            var systemBoxesNumber = runSystemBoxes.Length;
            for (var sdi = newPreset.SystemsDifficulties.Length - 1; sdi >= 0; sdi--)
            {
                for (var i = 0; i < systemBoxesNumber; i++)
                {
                    if (newPreset.SystemsDifficulties[sdi].System.Id == runSystemBoxes[i].RefSystem.Id)
                    {
                        runSystemBoxes[i].ChangeCanSetPresetCustomized(false);
                        runSystemBoxes[i].ChangeSelectedDifficulty(newPreset.SystemsDifficulties[sdi].Difficulty);
                        break;
                    }
                }
            }

            SetSystemBoxesCanSetCustomizedPreset();
        }

        public void OnPlayButtonClick()
        {
            if (CanUsePopup)
            {
                OnPlayButtonClicked();
            }
        }

        public override void Open()
        {
            base.Open();
            FontLocalizedParent.RefreshChildren();
            // Preset difficulties are not applied while the preset panel resets to its starting
            // item, and they are re-enabled once all boxes have reset.
            runPresetPanel.ChangeCanApplyPresetDifficulties(false);
            runDurationPanel.SelectStartingItem();
            runPresetPanel.SelectStartingItem();
            for (var i = runSystemBoxes.Length - 1; i >= 0; i--)
            {
                runSystemBoxes[i].ChangeCanSetPresetCustomized(false);
                runSystemBoxes[i].SelectStartingItem();
            }
            // The info panel is refreshed only when it has no current system.
            if (selectedSystemInfoPanel.CurrentSystem == null)
            {
                selectedSystemInfoPanel.Refresh();
            }
            runPresetPanel.ChangeCanApplyPresetDifficulties(true);
            SetSystemBoxesCanSetCustomizedPreset();
        }

        public override void Refresh()
        {
            playTutorialToggle.Refresh();
        }

        protected void CheckOnSystemSelectedChanged(RunSettingsSystemBox systemBox, bool isSystemSelected)
        {
            // When the box becomes selected, every other box is deselected and the panel shows
            // that box. When it is deselected, the first other box with CanBeSelected is selected
            // instead. Example: boxes A, B and C, with A deselected, B not selectable and C
            // selectable, select C. If no box qualifies, the panel gets null for both system and
            // difficulty.
            var hasFoundBoxToSelect = !isSystemSelected;
            var selectedBox = isSystemSelected ? systemBox : null;
            for (var i = 0; i < runSystemBoxes.Length; i++)
            {
                // Boxes are matched by system id, so any box sharing the changed box's id is
                // skipped as well.
                if (runSystemBoxes[i].RefSystem.Id == systemBox.RefSystem.Id)
                {
                    continue;
                }
                if (isSystemSelected)
                {
                    runSystemBoxes[i].SetSystemSelected(false, true, false);
                }
                else if (hasFoundBoxToSelect && runSystemBoxes[i].CanBeSelected)
                {
                    runSystemBoxes[i].SetSystemSelected(true, true, false);
                    selectedBox = runSystemBoxes[i];
                    hasFoundBoxToSelect = false;
                }
            }


            selectedSystemInfoPanel.SetSystemDifficulty(selectedBox?.RefSystem, selectedBox?.GetCurrentDifficulty());
        }

        protected override void OnDestroy()
        {
            // Detaches the selection handler that Awake attached to each box.
            RemoveSystemBoxesEvents();
        }

        private void Awake()
        {
            // Awake links every box back to this popup, hands it the shared font parent and
            // listens for its selection changes.
            for (var i = 0; i < runSystemBoxes.Length; i++)
            {
                runSystemBoxes[i].LinkedMainMenuSettingsPopup = this;
                runSystemBoxes[i].TransmitSimpleFontLocalizedParent(FontLocalizedParent);
                runSystemBoxes[i].OnIsSelectedChanged += CheckOnSystemSelectedChanged;
            }

            selectedSystemInfoPanel.LinkedMainMenuSettingsPopup = this;
            selectedSystemInfoPanel.Init();

            // Runs after the boxes have received the font parent.
            FontLocalizedParent.TurnObjectsToILocalizedFont();
        }

        private void RemoveSystemBoxesEvents()
        {
            for (var i = 0; i < runSystemBoxes.Length; i++)
            {
                runSystemBoxes[i].OnIsSelectedChanged -= CheckOnSystemSelectedChanged;
            }
        }

        private void SetSystemBoxesCanSetCustomizedPreset()
        {
            for (var i = 0; i < runSystemBoxes.Length; i++)
            {
                runSystemBoxes[i].ChangeCanSetPresetCustomized(true);
            }
        }
    }
}
