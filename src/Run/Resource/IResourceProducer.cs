/*
 * Contract for a producer with a unique id that turns a base value into its production.
 */
namespace Kingdom.Run.Resource
{
    public interface IResourceProducer
    {
        UniqueIdentifier UniqueId
        {
            get;
            set;
        }
        int GetResourceProduction(int baseVal);
    }
}
