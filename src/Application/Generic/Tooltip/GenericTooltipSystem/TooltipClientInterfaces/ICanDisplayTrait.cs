/*
 * Contract for objects that hold an array of trait references, along with a settable flag for
 * whether those traits should be displayed.
 */
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces.Constants;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Trait;
using TPLib;
using TPLib.Log;
using TPLib.UI.Tooltips.TooltipClassInterface;
using UnityEngine;

namespace Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces
{
    public interface ICanDisplayTrait
    {
        public bool ShouldDisplayTrait { get; set; }
        public RefTrait[] Traits { get; set; }
    }
}
