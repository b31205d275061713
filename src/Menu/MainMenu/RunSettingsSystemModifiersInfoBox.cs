/*
 * Shows one modifiers description: a localized title and value boxes, each with an optional
 * subtitle and a modifier text. ChangeEntryData stores the description and its active formulas,
 * then rebuilds. The layout depends on the number of subtitle keys, the number of active formulas
 * and whether the description has min and max values. The info panel only passes lists with at
 * least one formula, and every layout reads the first one.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using TPLib;
using TPLib.Localization;
using TPLib.Localization.Fonts;
using Kingdom.Application.RunSettings;
using Kingdom.Application.Localisation;

namespace Kingdom.Menu.MainMenu
{
    public class RunSettingsSystemModifiersInfoBox : DynamicLocalizedMonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI titleText;
        [SerializeField] private RunSettingsSystemModifiersInfoValueBox[] modifiersValueBoxes;
        [SerializeField] private LocalizedFont[] localizedFonts;

        /// <summary>
        /// Null until the first ChangeEntryData; Refresh and RefreshText do nothing while it is
        /// null.
        /// </summary>
        private RunDifficultyModifiersTextDescription currentModifiersTextData;
        private List<RunDifficultyModifierFormula> currentActiveModifiersFormulas;



        public void ChangeEntryData(RunDifficultyModifiersTextDescription modifiersTextData, List<RunDifficultyModifierFormula> activeModifiersFormulas)
        {
            currentModifiersTextData = modifiersTextData;
            currentActiveModifiersFormulas = activeModifiersFormulas;

            Refresh();
        }
        public void Hide()
        {
            gameObject.SetActive(false);
        }
        public void Show()
        {
            gameObject.SetActive(true);
        }
        /// <summary>
        /// Hands this box's LocalizedFont entries to the parent; a null or empty array adds
        /// nothing.
        /// </summary>
        public void TransmitSimpleFontLocalizedParent(SimpleFontLocalizedParent simpleFontLocalizedParent)
        {
            if (localizedFonts != null && localizedFonts.Length > 0)
            {
                for (int i = 0; i < localizedFonts.Length; i++)
                {
                    simpleFontLocalizedParent.AddChild(localizedFonts[i]);
                }
            }
        }

        protected void Refresh()
        {
            if (currentModifiersTextData == null)
            {
                return;
            }

            // Any subtitle key selects the subtitle layouts; without one, every formula after the
            // first is ignored.
            if (currentModifiersTextData.SubtitlesTextKey.Length > 0)
            {
                SetValueWithSubtitlesStructure();
            }
            else
            {
                SetValueWithoutSubtitleStructure();
            }

            RefreshText();
        }
        protected override void RefreshText()
        {
            if (currentModifiersTextData == null)
            {
                return;
            }

            titleText.text = Localizer.Get(currentModifiersTextData.TitleTextKey);
        }

        private void SetSingleValueStructure(string subtitleTextKey, string modifierText)
        {
            // Box 0 gets the text and every other box is hidden, so no values from an earlier
            // layout stay visible.
            for (int i = 0; i < modifiersValueBoxes.Length; i++)
            {
                if (i == 0)
                {
                    modifiersValueBoxes[i].Show();
                    modifiersValueBoxes[i].ChangeTexts(subtitleTextKey, modifierText);
                }
                else
                {
                    modifiersValueBoxes[i].Hide();
                }
            }
        }
        private void SetValueWithSubtitlesStructure()
        {
            // With one subtitle key only the first formula is shown under that key, however many
            // formulas are active.
            if (currentModifiersTextData.SubtitlesTextKey.Length == 1)
            {
                RunDifficultyModifierFormula currentFormula = currentActiveModifiersFormulas[0];
                SetSingleValueStructure(currentModifiersTextData.SubtitlesTextKey[0], currentFormula.ModifierText);
            }
            else
            {
                // Several keys but one formula: with min and max values the subtitle is left
                // empty, otherwise the first key labels the value.
                if (currentActiveModifiersFormulas.Count == 1)
                {
                    RunDifficultyModifierFormula currentFormula = currentActiveModifiersFormulas[0];
                    SetSingleValueStructure(currentModifiersTextData.HasMixMaxValues ? string.Empty : currentModifiersTextData.SubtitlesTextKey[0], currentFormula.ModifierText);
                }
                else
                {
                    int boxNb = 2;
                    // For min and max with exactly two keys, box 0 shows the first formula and box
                    // 1 the last. Example: 4 formulas give keys[0] with formula 0 and keys[1] with
                    // formula 3.
                    if (currentModifiersTextData.HasMixMaxValues && currentModifiersTextData.SubtitlesTextKey.Length == boxNb)
                    {
                        for (int i = 0; i < modifiersValueBoxes.Length; i++)
                        {
                            if (i < boxNb)
                            {
                                modifiersValueBoxes[i].Show();
                                modifiersValueBoxes[i].ChangeTexts(currentModifiersTextData.SubtitlesTextKey[i], i == 0 ? currentActiveModifiersFormulas[0].ModifierText : currentActiveModifiersFormulas[currentActiveModifiersFormulas.Count - 1].ModifierText);
                            }
                            else
                            {
                                modifiersValueBoxes[i].Hide();
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < modifiersValueBoxes.Length; i++)
                        {
                            // Otherwise one box per formula, in order. Formulas past the subtitle
                            // keys get an empty subtitle. Example: 3 keys, 4 formulas and 5 boxes
                            // show 4 boxes, the fourth with no subtitle, and hide the fifth.
                            if (i < currentActiveModifiersFormulas.Count)
                            {
                                modifiersValueBoxes[i].Show();
                                modifiersValueBoxes[i].ChangeTexts(i < currentModifiersTextData.SubtitlesTextKey.Length ? currentModifiersTextData.SubtitlesTextKey[i] : string.Empty, currentActiveModifiersFormulas[i].ModifierText);
                            }
                            else
                            {
                                modifiersValueBoxes[i].Hide();
                            }
                        }
                    }
                }
            }
        }
        private void SetValueWithoutSubtitleStructure()
        {
            // Only the first formula is shown; the empty key makes the value box hide its
            // subtitle.
            RunDifficultyModifierFormula currentFormula = currentActiveModifiersFormulas[0];
            SetSingleValueStructure(string.Empty, currentFormula.ModifierText);
        }
    }
}
