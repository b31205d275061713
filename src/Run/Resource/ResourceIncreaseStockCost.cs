/*
 * Prices a consumption cost from a formula fed with a resource's base and current max stock. Init
 * must run first: it binds the resource, initialises the serialized formula and seeds both
 * parameter keys. After that, each read of Amount recomputes the price through GetPriceValue,
 * applies the difficulty modifier when one is set, and floors the result.
 */
using Kingdom.Application.Formula;
using System.Collections.Generic;
using UnityEngine;

namespace Kingdom.Run.Resource
{
    [System.Serializable]
    public class ResourceIncreaseStockCost : ResourceCost
    {
        [SerializeField] Formula priceFormula;

        public override bool IsConsumption => true;

        Resource resourceToModify;
        /// <summary>
        /// Reused parameter map whose two keys are rewritten on every price computation rather than
        /// rebuilt.
        /// </summary>
        Dictionary<string, float> dicoFormulaParameters = new Dictionary<string, float>();

        public ResourceIncreaseStockCost(Resource resource, int cost, bool canBeDiscounted) : base(resource, cost, canBeDiscounted)
        {
        }

        public override int Amount => GetPriceValue();
        public override bool AmountVisible => false;

        public int GetPriceValue()
        {
            dicoFormulaParameters["MaxStockBase"] = resourceToModify.StartMaxStock;
            dicoFormulaParameters["CurrentMaxStock"] = resourceToModify.CurrentMaxStock;
            FormulaManager.FindGeneralData(priceFormula.Expression, dicoFormulaParameters);
            float value = (float)priceFormula.Expression.Value;
            if (DifficultyModifier != null)
            {
                value = DifficultyModifier.GetModifiedValue(value, GetDifficultyModifierFormula());
            }
            // Floors rather than rounds: 12.9 gives 12, and -0.5 gives -1.
            return Mathf.FloorToInt(value);
        }

        public void Init(Resource resource)
        {
            resourceToModify = resource;
            
            priceFormula.Init();

            string[] tempKeys = new string[]
            {
                "MaxStockBase",
                "CurrentMaxStock"
            };

            dicoFormulaParameters ??= new Dictionary<string, float>();
            for (int i = 0; i < tempKeys.Length; i++)
            {
                dicoFormulaParameters[tempKeys[i]] = 0;
            }
        }
    }
}
