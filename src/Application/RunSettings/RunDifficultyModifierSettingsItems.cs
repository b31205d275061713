/*
 * Catalogue of modifier settings. After the base Init, it calls Init on every item so each one
 * builds its per-difficulty lookup.
 */
using Kingdom.Application.Generic.ScriptableData;
using TPLib;
using UnityEngine;

namespace Kingdom.Application.RunSettings
{
    [CreateAssetMenu(fileName = "Run Difficulty Modifier Items 01", menuName = "Kingdom/Application/Run Settings/Run Difficulty Modifier Settings Items", order = 0)]
    public class RunDifficultyModifierSettingsItems : ScriptableObjectsItems<RunDifficultyModifierSettings>
    {
        #region Methods

        public override void Init()
        {
            base.Init();

            // A null or empty catalogue is skipped after the base initialization.
            if (Items == null || Items.Length == 0)
            {
                return;
            }

            for (int i = 0; i < Items.Length; ++i)
            {
                Items[i].Init();
            }
        }

        #endregion
    }
}
