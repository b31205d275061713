/*
 * Lists one info box for each modifiers text description of the current system that has active
 * formulas at the current difficulty. When there are none, it shows a placeholder instead.
 * SetSystemDifficulty rebuilds only when the system or the difficulty changed. A rebuild grows the
 * pool of boxes from a prefab as needed, scrolls to the top, then hides every box and fills only
 * those with formulas. Boxes are never destroyed. LinkedMainMenuSettingsPopup must be set before
 * Init, and before any rebuild that adds boxes.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
using Kingdom.Application.RunSettings;

namespace Kingdom.Menu.MainMenu
{
    public class RunSettingsSystemInfoPanel : SerializedMonoBehaviour
    {
        public RunSystemSettings CurrentSystem { get; protected set; }
        public RunDifficultySettings CurrentSystemDifficulty { get; protected set; }
        public bool HasDisplayedInfo { get { return false; } }
        public MainMenuRunSettingsPopup LinkedMainMenuSettingsPopup { get; set; }

        [SerializeField] private RectTransform modifiersEntriesParent;
        [SerializeField] private RectTransform noActiveModifiersInfoBox;
        [SerializeField] private RunSettingsSystemModifiersInfoBox modifiersInfoBoxPrefab;
        /// <summary>
        /// Boxes already in the scene can be listed here in the inspector; boxes created later are
        /// appended to the same list.
        /// </summary>
        [SerializeField] private List<RunSettingsSystemModifiersInfoBox> currentModifiersInfoBoxes = new();

        private List<RunDifficultyModifiersTextDescription> activeModifiersTextDescriptions = new();



        /// <summary>
        /// Registers the fonts of the boxes already in the pool; boxes created later are registered
        /// as they are instantiated.
        /// </summary>
        public void Init()
        {
            if (currentModifiersInfoBoxes != null && currentModifiersInfoBoxes.Count > 0)
            {
                for (int i = 0; i < currentModifiersInfoBoxes.Count; i++)
                {
                    currentModifiersInfoBoxes[i].TransmitSimpleFontLocalizedParent(LinkedMainMenuSettingsPopup.FontLocalizedParent);
                }
            }
        }
        public void SetSystemDifficulty(RunSystemSettings newSystem, RunDifficultySettings newDifficulty)
        {
            // Compared by reference, so passing the same pair again does not rebuild.
            if (CurrentSystem != newSystem || CurrentSystemDifficulty != newDifficulty)
            {
                CurrentSystem = newSystem;
                CurrentSystemDifficulty = newDifficulty;

                Refresh();
            }
        }

        public void Refresh()
        {
            // Entries must exist before RefreshAllEntries, which only walks the boxes in the pool.
            CheckEnoughEntries();
            RepositionScrollBarTop();
            RefreshAllEntries();
        }
        private void CheckEnoughEntries()
        {
            // The pool never shrinks. Example: with 2 boxes and 5 descriptions, boxes are added at
            // indices 2, 3 and 4.
            if (CurrentSystem == null || currentModifiersInfoBoxes.Count >= CurrentSystem.ModifiersTextDescriptionNb)
            {
                return;
            }

            // Add missing entries
            for (int i = currentModifiersInfoBoxes.Count; i < CurrentSystem.ModifiersTextDescriptionNb; i++)
            {
                currentModifiersInfoBoxes.Add(Instantiate(modifiersInfoBoxPrefab, modifiersEntriesParent));
                currentModifiersInfoBoxes[currentModifiersInfoBoxes.Count - 1].TransmitSimpleFontLocalizedParent(LinkedMainMenuSettingsPopup.FontLocalizedParent);
            }

            // Called once, after all new boxes have added their fonts to the parent, rather than
            // once per box.
            LinkedMainMenuSettingsPopup.FontLocalizedParent.TurnObjectsToILocalizedFont();
        }
        private void RefreshAllEntries()
        {
            if (activeModifiersTextDescriptions == null)
            {
                activeModifiersTextDescriptions = new List<RunDifficultyModifiersTextDescription>();
            }
            else
            {
                activeModifiersTextDescriptions.Clear();
            }

            List<RunDifficultyModifierFormula> currentModifiersFormulas = null;
            int activeModifiersTextDescriptionsNb = 0;

            if ((CurrentSystem != null) && (CurrentSystem.ModifiersTextDescriptionNb > 0))
            {
                // Each box index maps to the description at the same index; boxes past the
                // description count stay hidden.
                for (int j = 0; j < currentModifiersInfoBoxes.Count; j++)
                {
                    currentModifiersInfoBoxes[j].Hide();

                    if (j < CurrentSystem.ModifiersTextDescriptionNb)
                    {
                        currentModifiersFormulas = CurrentSystem.ModifiersTextDescription[j].GetDifficultyModifiersFormulas(CurrentSystemDifficulty);
                        // A description with no formulas for this difficulty stays hidden and is
                        // not counted.
                        if (currentModifiersFormulas.Count > 0)
                        {
                            activeModifiersTextDescriptionsNb++;

                            currentModifiersInfoBoxes[j].Show();
                            currentModifiersInfoBoxes[j].ChangeEntryData(CurrentSystem.ModifiersTextDescription[j], currentModifiersFormulas);
                        }
                    }
                }
            }
            else
            {
                for (int j = 0; j < currentModifiersInfoBoxes.Count; j++)
                {
                    currentModifiersInfoBoxes[j].Hide();
                }
            }

            // The placeholder shows only when no box was filled, including when there is no
            // system.
            noActiveModifiersInfoBox.gameObject.SetActive(activeModifiersTextDescriptionsNb == 0);
        }
        private void RepositionScrollBarTop()
        {
            // Only y is reset and x is kept, so the list starts at the top.
            modifiersEntriesParent.anchoredPosition = new Vector2(modifiersEntriesParent.anchoredPosition.x, 0f);
        }
        // -------------------------------
    }
}
