// Replacement for the studio's Framework library (Framework.Expression.Parameter): a named value that an expression reads when it is evaluated.
namespace Framework.Expression
{
    public abstract class Parameter
    {
        protected Parameter(string name)
        {
            Name = name;
        }

        /// <summary>The name the formula uses for this value.</summary>
        public string Name { get; }

        public abstract double Value { get; set; }

        public override string ToString() => $"{Name} = {Value}";
    }
}
