/*
 * Contract for a slot that holds one villager: check it with CanPopulate, replace it with
 * ChangeVillager, and observe the change through OnVillagerChanged.
 */
using System;

namespace Kingdom.Run.Villager
{
    public interface ICanHoldVillager
    {
        event Action<Villager> OnVillagerChanged;

        Villager Villager { get; }
        bool CanPopulate(Villager villager);
        void ChangeVillager(Villager newVillager);
    }
}
