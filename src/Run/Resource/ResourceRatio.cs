/*
 * Serializable record of how one resource takes part in a ratio: its category, a ratio, a
 * base-value formula and whether it can be asked for or given. Every value is set by the
 * constructor or the inspector and exposed read-only.
 */
using Kingdom.Application.Formula;
using System;
using UnityEngine;
using static Kingdom.Run.Resource.ResourceRatio;

namespace Kingdom.Run.Resource
{

    [Serializable]
    public class ResourceRatio
    {
        /// <summary>
        /// Serialized for the inspector only; no accessor exposes it.
        /// </summary>
        [SerializeField] string name;

        [SerializeField] Resource resource;

        [Serializable]
        public enum ResourceCategory
        {
            Base = 1,
            Luxury = 4,
            Convenience = 8,
            Vital = 16,
            Gold = 32
        }

        [SerializeField] ResourceCategory category;

        [SerializeField] bool canBeAsked;
        [SerializeField] bool canBeGiven;

        /// <summary>
        /// Range clamps only in the inspector; the constructor stores whatever int it receives.
        /// </summary>
        [SerializeField, Range(1, 99)] int ratio;
        [SerializeField] Formula formulaBaseValue;

        public ResourceRatio(Resource resource, ResourceCategory category, int ratio, Formula formulaBaseValue,
            bool canBeAsked, bool canBeGiven)
        {
            this.resource = resource;
            this.category = category;
            this.ratio = ratio;
            this.formulaBaseValue = formulaBaseValue;
            this.canBeAsked = canBeAsked;
            this.canBeGiven = canBeGiven;
        }

        public int Ratio => ratio;
        public Formula FormulaBaseValue => formulaBaseValue;
        public ResourceCategory Category => category;
        public Resource Resource => resource;
        public bool CanBeAsked => canBeAsked;
        public bool CanBeGiven => canBeGiven;
    }
}
