/*
 * Contract for journal entries that can list the villagers they involve.
 */
using Kingdom.Run.Villager;

namespace Kingdom.Run.Town.TownJournal
{
    public interface IJournalEntryWithVillager
    {
        Run.Villager.Villager[] GetVillagers();
    }
}
