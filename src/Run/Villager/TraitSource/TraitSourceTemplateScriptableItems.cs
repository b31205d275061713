/*
 * Asset collection of trait source assets built on the generic scriptable items list. It also
 * exposes three fixed entries, assigned in the inspector, for class satisfaction, event and need
 * sources, so code can reach them directly.
 */
using Kingdom.Application.Generic.ScriptableData;
using UnityEngine;

namespace Kingdom.Run.Villager.TraitSource
{
    [CreateAssetMenu(fileName = "Trait Source Items 01", menuName = "Kingdom/Trait/New Trait Source Items", order = 0)]
    public class TraitSourceTemplateScriptableItems : ScriptableObjectsItems<TraitSourceTemplateScriptable>
    {
        [SerializeField] TraitSourceTemplateScriptable classSatisfactionSource = default;
        [SerializeField] TraitSourceTemplateScriptable eventSource = default;
        [SerializeField] TraitSourceTemplateScriptable needSource = default;

        public TraitSourceTemplateScriptable ClassSatisfactionSource => classSatisfactionSource;
        public TraitSourceTemplateScriptable EventSource => eventSource;
        public TraitSourceTemplateScriptable NeedSource => needSource;
    }
}
