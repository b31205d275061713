/*
 * Abstract base for production effect data. Value is fixed at construction, while range, base
 * value, skill and the tooltip line interpreter are optional settable extras that keep their
 * defaults until assigned.
 */
using Kingdom.Run.Building.BuildingPopup.Tooltip;
using Kingdom.Run.Stat;
using UnityEngine;

namespace Kingdom.Run.Building.BuildingProduction.EffectData
{
    public abstract class ProductionEffectData
    {
        public float Value { get; }
        public Vector2 Range { get; set; }
        public int BaseValue { get; set; }
        public Stat.Stat Skill { get; set; }
        public TooltipComputationLinesInterpreter TooltipComputationLinesInterpreter { get; set; }

        public ProductionEffectData(float newValue)
        {
            Value = newValue;
        }
    }
}
