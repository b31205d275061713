/*
 * Catalogue asset of difficulty settings that relies entirely on the base ScriptableObjectsItems
 * behaviour, including its Init.
 */
using Kingdom.Application.Generic.ScriptableData;
using TPLib;
using UnityEngine;

namespace Kingdom.Application.RunSettings
{
    [CreateAssetMenu(fileName = "Run Difficulty Settings Items 01", menuName = "Kingdom/Application/Run Settings/Run Difficulty Settings Items", order = 0)]
    public class RunDifficultySettingsItems: ScriptableObjectsItems<RunDifficultySettings>
    {
    }
}
