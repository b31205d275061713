/*
 * Tooltip cost text: a colored minus amount followed by an inline TextMeshPro sprite named after
 * the resource id.
 */
using UnityEngine;

namespace Kingdom.Run.Resource.Display
{
    public class ResourceCostTooltipDisplay : ResourceCostDisplay
    {
        #region Cost text
        protected override string ResourceCostString => $"{TextColorString}- {ResourceCost.Amount} <sprite name=\"{ResourceCost.Resource.Id}\">";
        #endregion
    }
}
