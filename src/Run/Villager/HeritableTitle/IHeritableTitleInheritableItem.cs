/*
 * Item tied to a heritable title. It answers whether an heir may inherit it, with a separate check
 * for the empty case.
 */
namespace Kingdom.Run.Villager.HeritableTitle
{
    public interface IHeritableTitleInheritableItem
    {
        HeritableTitle LinkedHeritableTitle { get; }

        bool IsInheritable(Villager heir);
        bool IsInheritableIfEmpty(Villager heir);
    }
}
