/*
 * Declares a class with one get-only FullName string property.
 */
namespace Kingdom.Run.Villager.Identity
{
    public class Naming
    {
        public string FullName { get; }
    }
}
