/*
 * Villager holder that also carries a heritable title, which SetHeritableTitle replaces.
 */
namespace Kingdom.Run.Villager.HeritableTitle
{
    public interface ICanInheritHeritableTitle : ICanHoldVillager
    {
        HeritableTitle LinkedHeritableTitle { get; }

        void SetHeritableTitle(HeritableTitle newTitle);
    }
}
