/*
 * Holds a serialized formula string and a list of named float values, and binds them together at
 * runtime. Init parses the string through FormulaManager.Parser, records the names of the custom
 * values, and writes each value into the matching parameter of the parsed Expression. Copy takes
 * another instance's string and values or, when that instance has none, builds a zero-valued entry
 * for each parameter the parser finds. Lookups by name use a key list that only Init builds, so
 * Init must run before HasCustomParam or GetCustomParamValue can find anything.
 */
using System.Collections.Generic;
using System.Linq;
using Framework.Expression;
using TPLib;
using UnityEngine;

namespace Kingdom.Application.Formula
{
    [System.Serializable]
    public class Formula
    {
        [SerializeField, Space]
        private List<CustomParameter> customParameters;

        [SerializeField]
        private string formula = string.Empty;

        public Expression Expression { get; private set; }

        public string FormulaString => formula;

        /// <summary>
        /// Copies the formula text, then either deep-copies the source's name/value pairs or seeds
        /// zero-valued pairs from the parsed expression. The key list is not rebuilt here, so Init
        /// has to run again before the copied values can be found by name.
        /// </summary>
        public void Copy(Formula formulaToCopy)
        {
            formula = formulaToCopy.formula;

            if (formulaToCopy.customParameters != null && formulaToCopy.customParameters.Count > 0)
            {
                customParameters = new List<CustomParameter>();

                for (int i = 0; i < formulaToCopy.customParameters.Count; i++)
                {
                    customParameters.Add(new CustomParameter(formulaToCopy.customParameters[i].Name, formulaToCopy.customParameters[i].Value));
                }
            }
            else
            {
                // Create parameters.
                Expression = FormulaManager.Parser.EvaluateExpression(formula);

                // For example, parsing "a*b" yields parameters a and b, which become two entries
                // each valued 0. If the expression has no parameters, the existing list is left as
                // it is.
                if (Expression.Parameters != null && Expression.Parameters.Count > 0)
                {
                    customParameters = new List<CustomParameter>();

                    foreach (KeyValuePair<string, Parameter> param in Expression.Parameters)
                    {
                        customParameters.Add(new CustomParameter(param.Key, 0));
                    }                    
                }
            }
        }

        [System.Serializable]
        public struct CustomParameter
        {
            [SerializeField]
            private string name;

            [SerializeField]
            private float value;

            public CustomParameter(string name, float value)
            {
                this.name = name;
                this.value = value;
            }

            public string Name { get => name; set => name = value; }
            public float Value { get => value; set => this.value = value; }
        }

        /// <summary>
        /// Returns 0 with a warning when there is no list or no matching name. With duplicate
        /// names, Find returns the first entry's value.
        /// </summary>
        public float GetCustomParamValue(string paramName)
        {
            if (customParameters == null)
            {
                FormulaManager.Instance.LogWarning($"Can not find a custom parameter {paramName} because the formula does not have any parameters (Formula = {formula}).");
                return 0;
            }

            if (HasCustomParam(paramName))
            {
                return customParameters.Find(param => param.Name == paramName).Value;
                
            }
            else
            {
                FormulaManager.Instance.LogWarning($"Can not find a custom parameter {paramName} in the formula (Formula = {formula}).");
                return 0;
            }
        }
        /// <summary>
        /// Names copied from customParameters by Init; stays null until Init runs with at least one
        /// custom value.
        /// </summary>
        private List<string> customParamKeys;
        public bool HasCustomParam(string parameterName)
        {
            if (customParamKeys == null || customParamKeys.Count == 0)
            {
                return false;
            }
            
            return customParamKeys.Contains(parameterName);
        }

        public void Init()
        {
            Expression = FormulaManager.Parser.EvaluateExpression(formula);
            
            // With no custom values the expression is still parsed, but customParamKeys is not
            // rebuilt.
            if (customParameters == null || customParameters.Count == 0)
            {
                return;
            }
            
            // Only expression parameters whose names appear in this list get overwritten; the
            // others keep what the parser gave them.
            customParamKeys = customParameters.Select(customParam => customParam.Name).ToList();
            // Each matched parameter is cast to Number, so a matched name must resolve to a Number
            // or the cast throws. With custom a = 2 and formula "a*b", a becomes 2 and b is left
            // unchanged.
            foreach (string param in Expression.Parameters.Keys.Where(param => customParamKeys.Contains(param)))
            {
                ((Number)Expression.Parameters[param]).Value = GetCustomParamValue(param);
            }
        }

        /// <summary>
        /// Unrounded value of an expression whose parameters the caller has already filled.
        /// </summary>
        public float GetResult(Expression expression) => expression.Value;
    }
}
