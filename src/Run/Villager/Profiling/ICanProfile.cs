/*
 * Contract for a profiling criterion that tests whether a villager has a characteristic.
 */
namespace Kingdom.Run.Villager.Profiling
{
    public interface ICanProfile
    {
        public bool HasCharacteristic(Villager villager);
    }
}
