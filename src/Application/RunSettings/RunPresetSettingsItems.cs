/*
 * Editor-created collection asset of RunPresetSettings; all behaviour comes from
 * ScriptableObjectsItems.
 */
using Kingdom.Application.Generic.ScriptableData;
using UnityEngine;

namespace Kingdom.Application.RunSettings
{
    [CreateAssetMenu(fileName = "Run Preset Items 01", menuName = "Kingdom/Application/Run Settings/Run Preset Settings Items")]
    public class RunPresetSettingsItems : ScriptableObjectsItems<RunPresetSettings>
    {

    }
}
