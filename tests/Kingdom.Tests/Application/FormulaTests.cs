/*
 * Checks how a Formula is copied, initialised and evaluated, and which parameter names the
 * FormulaManager accepts. Formulas are built by writing their serialized fields with World.Set.
 * Each test first adds a FormulaManager holding the known ids it needs.
 */
using System.Collections.Generic;
using Kingdom.Application.Formula;
using Xunit;

namespace Kingdom.Tests.Application
{
    /// <summary>
    /// The game's formulas: parsed by the FormulaManager's parser, their named parameters checked
    /// and filled from the formula's custom values.
    /// </summary>
    public class FormulaTests : WorldTest
    {
        /// <summary>
        /// Writes the formula text and, only when pairs are given, the custom parameter list. With
        /// no pairs, that field keeps whatever a new Formula holds.
        /// </summary>
        static Formula NewFormula(string text, params (string name, float value)[] customParameters)
        {
            Formula formula = new Formula();
            World.Set(formula, "formula", text);
            if (customParameters.Length > 0)
                World.Set(formula, "customParameters", new List<Formula.CustomParameter>(System.Array.ConvertAll(customParameters, p => new Formula.CustomParameter(p.name, p.value))));
            return formula;
        }

        [Fact]
        public void ACopyOfAFormulaWithoutCustomValuesGetsOneZeroValuePerParameter()
        {
            AppWorld.Formulas();
            Formula copy = NewFormula("");
            copy.Copy(NewFormula("A + B * 2"));
            copy.Init();

            // The copy finds A and B in the source text and gives each a value of 0, so A + B * 2
            // evaluates to 0 + 0 * 2 = 0.
            Assert.True(copy.HasCustomParam("A") && copy.HasCustomParam("B"));
            Assert.Equal(0, copy.Expression.Value);

            // Custom values travel with the copy: A = 4 gives 4 * 2 = 8.
            Formula source = NewFormula("A * 2", ("A", 4));
            Formula deep = NewFormula("");
            deep.Copy(source);
            deep.Init();
            Assert.Equal(8, deep.Expression.Value);
        }

        [Theory]
        [InlineData("BaseValue * Modifier", true)]
        [InlineData("BaseValue * Custom", true)]
        [InlineData("BaseValue * basevalue", false)]
        public void OnlyKnownOrCustomParameterNamesAreValid(string text, bool valid)
        {
            // BaseValue and Modifier are the known ids, and Custom is valid only through the
            // custom list. The lowercase basevalue must fail, so names are matched
            // case-sensitively.
            AppWorld.Formulas("BaseValue", "Modifier");
            var custom = new List<Formula.CustomParameter> { new Formula.CustomParameter("Custom", 1) };

            Assert.Equal(valid, FormulaManager.AreParamsValid(FormulaManager.Parser.EvaluateExpression(text), custom));
        }
    }
}
