/*
 * Turns a topic's base weight and its number of matched conditions into an integer weight through
 * a configurable formula. Init must run first: it initializes the formula and sets the
 * TopicBaseWeight and TopicMatchedCondNb parameters to zero. Each GetWeight call overwrites both
 * parameters, evaluates the expression through FormulaManager and floors the result.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Kingdom.Run.Villager.Topic
{
    [System.Serializable]
    public class TopicWeightSettings
    {
        [SerializeField] private float baseWeight = default;
        [SerializeField] private Application.Formula.Formula weightFormula = default;
        private Dictionary<string, float> dicoFormulaParameters = new Dictionary<string, float>();

        public virtual void Init()
        {
            weightFormula.Init();

            string[] allExpressionVariables = new string[] {
                "TopicBaseWeight",
                "TopicMatchedCondNb"
            };

            // Recreated if null, and existing keys are reset to zero instead of being added again,
            // so Init can safely be repeated.
            if (dicoFormulaParameters == null)
            {
                dicoFormulaParameters = new Dictionary<string, float>();
            }

            for (int i = 0; i < allExpressionVariables.Length; i++)
            {
                if (dicoFormulaParameters.ContainsKey(allExpressionVariables[i]) == false)
                {
                    dicoFormulaParameters.Add(allExpressionVariables[i], 0.0f);
                }
                else
                {
                    dicoFormulaParameters[allExpressionVariables[i]] = 0.0f;
                }
            }
        }

        public int GetWeight(int topicMatchedConditionsNb)
        {
            dicoFormulaParameters["TopicBaseWeight"] = baseWeight;
            dicoFormulaParameters["TopicMatchedCondNb"] = topicMatchedConditionsNb;

            Application.Formula.FormulaManager.FindGeneralData(weightFormula.Expression, dicoFormulaParameters);

            // Floors the result, so 7.9 gives 7 and -0.5 gives -1.
            return Mathf.FloorToInt((float)weightFormula.Expression.Value);
        }
		
		/// <summary>
		/// Same as the overload above, but uses the given base weight for this evaluation only; the
		/// baseWeight field is left unchanged.
		/// </summary>
		public int GetWeight(int topicMatchedConditionsNb, int newBaseWeight)
        {
            dicoFormulaParameters["TopicBaseWeight"] = newBaseWeight;
            dicoFormulaParameters["TopicMatchedCondNb"] = topicMatchedConditionsNb;				

            Application.Formula.FormulaManager.FindGeneralData(weightFormula.Expression, dicoFormulaParameters);

            return Mathf.FloorToInt((float)weightFormula.Expression.Value);
        }
    }
}
