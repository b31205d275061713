/*
 * Base for castle worker slots that take their linked work from an inspector-set field and expose
 * their building as a Castle.
 */
using Kingdom.Run.Building.BuildingProduction;
using System;
using UnityEngine;

namespace Kingdom.Run.Building.Castle
{
    [Serializable]
    public abstract class CastleWorkerSlot : WorkerSlot
    {
        [SerializeField, Tooltip("Which work is linked to this slot?")] private Villager.Work.Work overrideLinkedWork = null;

        public CastleWorkerSlot(Castle newBuilding) : base(newBuilding) { }

        /// <summary>
        /// Null when the building is not a Castle, since the as cast yields null.
        /// </summary>
        public Castle Castle => Building as Castle;

        public override Villager.Work.Work LinkedWork => overrideLinkedWork;

        public override void Copy(Villager.Slot.VillagerSlot refSlot)
        {
            base.Copy(refSlot);

            CastleWorkerSlot otherSlot = refSlot as CastleWorkerSlot;
            overrideLinkedWork = otherSlot.overrideLinkedWork;
        }
    }
}
