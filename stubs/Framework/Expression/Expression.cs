// Replacement for the studio's Framework library (Framework.Expression.Expression): a parsed formula, evaluated with the current values of its named parameters.
using System;
using System.Collections.Generic;

namespace Framework.Expression
{
    /// <summary>
    /// A formula parsed by <see cref="ExpressionParser"/>. Each name it uses is a
    /// <see cref="Number"/> in <see cref="Parameters"/>, 0 at first; <see cref="Value"/> computes
    /// the formula anew with the parameters' current values each time it is read.
    /// </summary>
    public class Expression
    {
        readonly string text;
        readonly Func<double> evaluate;

        internal Expression(string text, Func<double> evaluate, Dictionary<string, Parameter> parameters)
        {
            this.text = text;
            this.evaluate = evaluate;
            Parameters = parameters;
        }

        /// <summary>The formula's named values, by name.</summary>
        public Dictionary<string, Parameter> Parameters { get; }

        /// <summary>The result, computed in double precision and given as a float, as the game uses it.</summary>
        public float Value => (float)evaluate();

        public override string ToString() => text;
    }
}
