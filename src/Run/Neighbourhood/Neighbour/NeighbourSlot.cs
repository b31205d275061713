/*
 * An abstract villager slot bound to a Neighbour. ChangeNeighbour moves the slot's OnRecruited and
 * OnResetted subscriptions from the old neighbour to the new one, then copies the neighbour's
 * Villager into the slot. When the bound neighbour is recruited or reset, the slot re-reads its
 * villager and raises its own matching event. Recruit and Reset delegate to the neighbour and do
 * nothing when none is bound. Saving writes only the villager id, and Deserialize here restores
 * nothing.
 */
namespace Kingdom.Run.Neighbourhood.Neighbour
{
    using System;

    [Serializable]
    public abstract class NeighbourSlot : Kingdom.Run.Villager.Slot.VillagerSlot
    {
        /// <summary>
        /// Lets each subclass build a new slot of its own kind around a given neighbour.
        /// </summary>
        public abstract NeighbourSlot CreateInstance(Neighbour neighbour);

        public event System.Action OnNeighbourRecruited = delegate {};
        public event System.Action OnNeighbourResetted = delegate {};

        public NeighbourSlot(Neighbour newNeighbour = null)
        {
            // This calls a virtual method from the constructor, so a subclass override runs before
            // the subclass constructor body does.
            ChangeNeighbour(newNeighbour);
        }

        public Neighbour Neighbour { get; private set; }

        public virtual void ChangeNeighbour(Neighbour newNeighbour)
        {
            // Rebinding the same neighbour does nothing, which also keeps handlers from being
            // added twice.
            if (Neighbour == newNeighbour)
                return;

            if (Neighbour != null)
            {
                Neighbour.OnRecruited -= CheckNeighbourRecruited;
                Neighbour.OnResetted -= CheckNeighbourResetted;
            }

            if (newNeighbour != null)
            {
                newNeighbour.OnRecruited += CheckNeighbourRecruited;
                newNeighbour.OnResetted += CheckNeighbourResetted;
            }

            // Neighbour is assigned first because UpdateVillagerFromNeighbour reads it.
            Neighbour = newNeighbour;
            UpdateVillagerFromNeighbour();
        }

        public override void ChangeVillager(Kingdom.Run.Villager.Villager newVillager)
        {
            // A villager that doesn't match the slot is still stored; this check only logs a
            // warning.
            if (newVillager != null && !CanPopulate(newVillager))
            {
                TPLib.TPSingleton<Kingdom.Run.Neighbourhood.NeighbourhoodManager>.Instance.LogWarning("Neighbour slot has been filled with a villager not matching the slot profile !");
            }
            Villager = newVillager;
            TriggerOnVillagerChanged();
        }

        public override void Init()
        {
        }

        public virtual Kingdom.Run.Villager.Villager Recruit()
        {
            if (Neighbour != null)
                return Neighbour.Recruit();

            return null;
        }

        public virtual void Reset()
        {
            if (Neighbour != null)
                Neighbour.Reset();
        }

        protected void UpdateVillagerFromNeighbour()
        {
            // With no neighbour bound, the slot is emptied.
            if (Neighbour == null)
            {
                ChangeVillager(null);
                return;
            }

            ChangeVillager(Neighbour.Villager);
        }

        /// <summary>
        /// The villager is refreshed before the event fires, so listeners already see the slot's
        /// new villager.
        /// </summary>
        protected virtual void CheckNeighbourRecruited()
        {
            UpdateVillagerFromNeighbour();
            OnNeighbourRecruited?.Invoke();
        }

        protected virtual void CheckNeighbourResetted()
        {
            UpdateVillagerFromNeighbour();
            OnNeighbourResetted?.Invoke();
        }

        protected void OnDestroy()
        {
            if (Neighbour != null)
            {
                Neighbour.OnRecruited -= CheckNeighbourRecruited;
                Neighbour.OnResetted -= CheckNeighbourResetted;
            }
        }

        protected void TriggerOnNeighbourRecruited()
        {
            OnNeighbourRecruited?.Invoke();
        }

        protected void TriggerOnNeighbourResetted()
        {
            OnNeighbourResetted?.Invoke();
        }

        public override void Deserialize(Framework.Save.ISerializedData serializedData)
        {

        }

        /// <summary>
        /// An empty slot writes no id. The id written
        /// comes from the slot's own Villager.
        /// </summary>
        public override Framework.Save.ISerializedData Serialize()
        {
            return new NeighbourSlotSerialized()
            {
                VillagerId = Villager != null ? Villager.Id : null,
            };
        }

        public class NeighbourSlotSerialized : Kingdom.Run.Villager.Slot.VillagerSlot.VillagerSlotSerialized
        {
            public NeighbourSlotSerialized()
            {
            }
        }
    }
}
