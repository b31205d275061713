// Replacement for the studio's Framework library (Framework.Expression.ExpressionParser): parses a formula into an Expression with named parameters.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Framework.Expression
{
    /// <summary>
    /// Reads formulas such as "BaseResource * (1 + CaracBonus) / Max(1, NbAllWorkers)".
    /// Numbers use a dot for decimals ("0.5", "2e-3"); a name is a letter or "_" followed by
    /// letters, digits or "_" (so "MainWorkersΣCaracBonus" is one name) and becomes a parameter;
    /// a name followed by "(" calls a function (Abs, Ceil, Clamp, Exp, Floor, Log, Log10, Max, Min,
    /// Pow, Round, Sign, Sqrt; any case). Operators, from the loosest to the tightest:
    /// "+ -", "* / %", unary "+ -", then "^" (power, right to left); "-2^2" is -4.
    /// An empty formula is 0. A malformed one throws a FormatException.
    /// </summary>
    public class ExpressionParser
    {
        /// <summary>Parses the formula; every call gives a new Expression with its own parameters.</summary>
        public Expression EvaluateExpression(string expression)
        {
            var parameters = new Dictionary<string, Parameter>();
            string text = expression ?? string.Empty;
            if (text.Trim().Length == 0)
                return new Expression(text, () => 0d, parameters);

            var reader = new Reader(text, parameters);
            Func<double> root = reader.ParseSum();
            reader.SkipSpaces();
            if (!reader.AtEnd)
                throw reader.Error($"unexpected '{reader.Current}'");
            return new Expression(text, root, parameters);
        }

        sealed class Reader
        {
            readonly string text;
            readonly Dictionary<string, Parameter> parameters;
            int position;

            public Reader(string text, Dictionary<string, Parameter> parameters)
            {
                this.text = text;
                this.parameters = parameters;
            }

            public bool AtEnd => position >= text.Length;
            public char Current => text[position];

            public FormatException Error(string what)
                => new FormatException($"Can't parse the formula \"{text}\" at {position}: {what}.");

            public void SkipSpaces()
            {
                while (!AtEnd && char.IsWhiteSpace(Current))
                    position++;
            }

            bool Accept(char c)
            {
                SkipSpaces();
                if (AtEnd || Current != c)
                    return false;
                position++;
                return true;
            }

            void Expect(char c)
            {
                if (!Accept(c))
                    throw Error(AtEnd ? $"'{c}' expected at the end" : $"'{c}' expected instead of '{Current}'");
            }

            // sum := product (("+" | "-") product)*
            public Func<double> ParseSum()
            {
                Func<double> left = ParseProduct();
                while (true)
                {
                    if (Accept('+')) { Func<double> a = left, b = ParseProduct(); left = () => a() + b(); }
                    else if (Accept('-')) { Func<double> a = left, b = ParseProduct(); left = () => a() - b(); }
                    else return left;
                }
            }

            // product := unary (("*" | "/" | "%") unary)*
            Func<double> ParseProduct()
            {
                Func<double> left = ParseUnary();
                while (true)
                {
                    if (Accept('*')) { Func<double> a = left, b = ParseUnary(); left = () => a() * b(); }
                    else if (Accept('/')) { Func<double> a = left, b = ParseUnary(); left = () => a() / b(); }
                    else if (Accept('%')) { Func<double> a = left, b = ParseUnary(); left = () => a() % b(); }
                    else return left;
                }
            }

            // unary := ("+" | "-") unary | power
            Func<double> ParseUnary()
            {
                if (Accept('-')) { Func<double> a = ParseUnary(); return () => -a(); }
                if (Accept('+')) return ParseUnary();
                return ParsePower();
            }

            // power := primary ("^" unary)?   (right to left: 2^3^2 is 2^9)
            Func<double> ParsePower()
            {
                Func<double> left = ParsePrimary();
                if (!Accept('^'))
                    return left;
                Func<double> right = ParseUnary();
                return () => Math.Pow(left(), right());
            }

            // primary := number | name | name "(" arguments ")" | "(" sum ")"
            Func<double> ParsePrimary()
            {
                SkipSpaces();
                if (AtEnd)
                    throw Error("a value is missing at the end");

                if (Accept('('))
                {
                    Func<double> inner = ParseSum();
                    Expect(')');
                    return inner;
                }

                char c = Current;
                if (char.IsDigit(c) || c == '.')
                    return ParseNumber();
                if (char.IsLetter(c) || c == '_')
                {
                    string name = ParseName();
                    if (Accept('('))
                        return ParseFunction(name);
                    if (!parameters.TryGetValue(name, out Parameter parameter))
                        parameters.Add(name, parameter = new Number(name));
                    return () => parameter.Value;
                }
                throw Error($"unexpected '{c}'");
            }

            Func<double> ParseNumber()
            {
                int start = position;
                while (!AtEnd && (char.IsDigit(Current) || Current == '.'))
                    position++;
                if (!AtEnd && (Current == 'e' || Current == 'E'))
                {
                    int exponent = position + 1;
                    if (exponent < text.Length && (text[exponent] == '+' || text[exponent] == '-'))
                        exponent++;
                    if (exponent < text.Length && char.IsDigit(text[exponent]))
                    {
                        position = exponent;
                        while (!AtEnd && char.IsDigit(Current))
                            position++;
                    }
                }
                string literal = text.Substring(start, position - start);
                if (!double.TryParse(literal, NumberStyles.Float, CultureInfo.InvariantCulture, out double value))
                {
                    position = start;
                    throw Error($"'{literal}' is not a number");
                }
                return () => value;
            }

            string ParseName()
            {
                int start = position;
                while (!AtEnd && (char.IsLetterOrDigit(Current) || Current == '_'))
                    position++;
                return text.Substring(start, position - start);
            }

            Func<double> ParseFunction(string name)
            {
                var arguments = new List<Func<double>>();
                if (!Accept(')'))
                {
                    do arguments.Add(ParseSum());
                    while (Accept(','));
                    Expect(')');
                }

                Func<double>[] args = arguments.ToArray();
                switch (name.ToLowerInvariant())
                {
                    case "abs": Count(name, args, 1); return () => Math.Abs(args[0]());
                    case "ceil":
                    case "ceiling": Count(name, args, 1); return () => Math.Ceiling(args[0]());
                    case "floor": Count(name, args, 1); return () => Math.Floor(args[0]());
                    case "round": Count(name, args, 1); return () => Math.Round(args[0](), MidpointRounding.AwayFromZero);
                    case "sign": Count(name, args, 1); return () => Math.Sign(args[0]());
                    case "sqrt": Count(name, args, 1); return () => Math.Sqrt(args[0]());
                    case "exp": Count(name, args, 1); return () => Math.Exp(args[0]());
                    case "log10": Count(name, args, 1); return () => Math.Log10(args[0]());
                    case "log":
                        if (args.Length == 2) return () => Math.Log(args[0](), args[1]());
                        Count(name, args, 1); return () => Math.Log(args[0]());
                    case "pow": Count(name, args, 2); return () => Math.Pow(args[0](), args[1]());
                    case "clamp": Count(name, args, 3); return () => Math.Min(Math.Max(args[0](), args[1]()), args[2]());
                    case "min":
                        if (args.Length == 0) throw Error("Min needs at least one argument");
                        return () => { double result = args[0](); for (int i = 1; i < args.Length; i++) result = Math.Min(result, args[i]()); return result; };
                    case "max":
                        if (args.Length == 0) throw Error("Max needs at least one argument");
                        return () => { double result = args[0](); for (int i = 1; i < args.Length; i++) result = Math.Max(result, args[i]()); return result; };
                    default:
                        throw Error($"unknown function '{name}'");
                }
            }

            void Count(string name, Func<double>[] args, int expected)
            {
                if (args.Length != expected)
                    throw Error($"{name} takes {expected} argument(s), not {args.Length}");
            }
        }
    }
}
