/*
 * Event raised with the traits that were applied and a paired array of ints.
 */
using System;

namespace Kingdom.Run.Villager.Trait.Display.Interfaces
{
    public interface IApplyTraitDisplay
    {
        event Action<Trait[], int[]> OnTraitsApplied;
    }
}
