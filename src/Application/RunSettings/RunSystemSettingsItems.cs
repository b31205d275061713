/*
 * Editor-created collection asset of RunSystemSettings; all behaviour comes from
 * ScriptableObjectsItems.
 */
using Kingdom.Application.Generic.ScriptableData;
using UnityEngine;

namespace Kingdom.Application.RunSettings
{
    [CreateAssetMenu(fileName = "Run System Items 01", menuName = "Kingdom/Application/Run Settings/Run System Settings Items")]
    public class RunSystemSettingsItems : ScriptableObjectsItems<RunSystemSettings>
    {

    }
}
