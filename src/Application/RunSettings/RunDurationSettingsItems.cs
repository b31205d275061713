/*
 * Catalogue asset of duration settings that uses only the base ScriptableObjectsItems behaviour.
 */
using Kingdom.Application.Generic.ScriptableData;
using UnityEngine;

namespace Kingdom.Application.RunSettings
{
    [CreateAssetMenu(fileName = "Run Duration Items 01", menuName = "Kingdom/Application/Run Settings/Run Duration Settings Items", order = 0)]
    public class RunDurationSettingsItems : ScriptableObjectsItems<RunDurationSettings>
    {
    }
}
