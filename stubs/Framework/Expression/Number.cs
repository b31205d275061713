// Replacement for the studio's Framework library (Framework.Expression.Number): a parameter holding a number, 0 until the game sets it.
namespace Framework.Expression
{
    public class Number : Parameter
    {
        public Number(string name, double value = 0)
            : base(name)
        {
            Value = value;
        }

        public override double Value { get; set; }
    }
}
