/*
 * Measures how the villager in one worker slot gets along with the other villagers of the same
 * building, leaving out student slots. The relations are cached in the building's ambiance store.
 * RefreshAllColleagueRelations subscribes to the villager's relation events and stores or removes
 * the relation with each colleague, and the event handler keeps that store current afterwards. The
 * read methods sum the stored sympathy values toward every colleague, either as a raw total or as
 * an ambiance state. Init must set the slot before any other call.
 */
using System.Linq;
using Kingdom.Run.Building.BuildingProduction;
using Kingdom.Run.Building.Mentoring;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.SocialRelation;
using Kingdom.Run.Villager.Trait;
using TPLib;

namespace Kingdom.Run.Building.Building_Production
{
    public class WorkerSlotAmbiance
    {
        public WorkerSlot WorkerSlot { get; set; }

        /// <summary>
        /// Sums the stored sympathy indices between the slot's villager and each other non-student
        /// colleague. A colleague without a stored relation adds nothing, and an empty slot gives
        /// 0.
        /// </summary>
        public float GetWorkerSympathyIndices()
        {
            if (WorkerSlot.Villager == null)
            {
                return 0;
            }

            float totalSympathyIndice = 0;

            // Check for its colleagues
            foreach (Villager.Villager colleague in WorkerSlot.Building.BuildingSlots.Where(x => !(x is StudentSlot)).Select(x => x.Villager).ToList())
            {
                // Skips empty slots and the villager itself; only relations already stocked in the
                // building's ambiance count.
                if (colleague != null && colleague != WorkerSlot.Villager && WorkerSlot.Building.BuildingAmbiance.TryFindStockedRelation(
                        WorkerSlot.Villager,
                        colleague,
                        out float sympathyIndice))
                {
                    totalSympathyIndice += sympathyIndice;
                }
            }

            return totalSympathyIndice;
        }

        public BuildingAmbiance.AmbianceState GetWorkerWithColleagueAmbiance()
        {
            if (WorkerSlot.Villager == null)
            {
                // Nonexistent if no villager in the worker slot
                return BuildingAmbiance.AmbianceState.Nonexistent;
            }

            float totalSympathyIndice = 0;
            bool isRelationFound = false;
            
            foreach (Villager.Villager colleague in WorkerSlot.Building.BuildingSlots.Where(x => !(x is StudentSlot)).Select(x => x.Villager).ToList())
            {
                if (colleague != null && colleague != WorkerSlot.Villager && WorkerSlot.Building.BuildingAmbiance.TryFindStockedRelation(
                        WorkerSlot.Villager,
                        colleague,
                        out float sympathyIndice))
                {
                    isRelationFound = true;
                    totalSympathyIndice += sympathyIndice;
                }
            }

            // Returns Nonexistent when no colleague has a stored relation, unlike Neutral, which
            // means relations exist but sum to exactly 0.
            if (!isRelationFound)
            {
                return BuildingAmbiance.AmbianceState.Nonexistent;
            }
            
            // A negative total maps to Good and a positive one to Bad. For example, indices of -2
            // and +0.5 sum to -1.5, giving Good. The final Nonexistent branch is reached only by a
            // NaN total.
            return totalSympathyIndice < 0
                ? BuildingAmbiance.AmbianceState.Good
                : totalSympathyIndice > 0
                    ? BuildingAmbiance.AmbianceState.Bad
                    : totalSympathyIndice == 0
                        ? BuildingAmbiance.AmbianceState.Neutral
                        : BuildingAmbiance.AmbianceState.Nonexistent;
        }

        public void Init(WorkerSlot newWorkerSlot)
        {
            WorkerSlot = newWorkerSlot;
        }

        /// <summary>
        /// Without a relation, the stored entry is removed. Otherwise the relation is stored only
        /// while otherVillager still occupies a non-student slot of this building.
        /// </summary>
        private void InitColleagueRelations(Villager.Villager newVillager, Villager.Villager otherVillager)
        {
            Relation newRelation = newVillager.SocialRelations.GetRelationWith(
                otherVillager,
                SocialRelationOwner.EnumCategory.None);

            if (newRelation == null)
            {
                WorkerSlot.Building.BuildingAmbiance.RemoveRelation(newVillager, otherVillager);
                return;
            }

            if (!WorkerSlot.Building.BuildingSlots.Where(x => !(x is StudentSlot)).Select(x => x.Villager).ToList().Contains(otherVillager))
            {
                return;
            }

            WorkerSlot.Building.BuildingAmbiance.StockRelation(newVillager, otherVillager, newRelation);
        }

        public void RefreshAllColleagueRelations(Villager.Villager villager)
        {
            // Does nothing for a null villager or for a building without an ambiance store.
            if (villager == null || WorkerSlot.Building.BuildingAmbiance == null)
            {
                return;
            }

            // Subscribing the handler to relation creation, removal and evolution keeps the stored
            // ambiance in line with later changes to this villager's relations.
            villager.SocialRelations.OnNewRelationCreated += RefreshColleagueRelations;
            villager.SocialRelations.OnRelationRemoved += RefreshColleagueRelations;
            villager.SocialRelations.OnRelationEvolved += RefreshColleagueRelations;

            // Colleagues refresh
            foreach (Villager.Villager colleague in WorkerSlot.Building.BuildingSlots.Where(x => !(x is StudentSlot)).Select(x => x.Villager).ToList())
            {
                if (colleague == null || colleague == villager)
                {
                    continue;
                }
                InitColleagueRelations(villager, colleague);
            }
        }

        /// <summary>
        /// Event handler that looks up the relation between the slot's current villager and
        /// otherVillager. It then removes or stores the cached entry by the same rules as
        /// InitColleagueRelations.
        /// </summary>
        public void RefreshColleagueRelations(Villager.Villager otherVillager)
        {
            Relation newRelation = WorkerSlot.Villager.SocialRelations.GetRelationWith(otherVillager, SocialRelationOwner.EnumCategory.None);

            if (newRelation == null)
            {
                WorkerSlot.Building.BuildingAmbiance.RemoveRelation(WorkerSlot.Villager, otherVillager);
                return;
            }

            if (!WorkerSlot.Building.BuildingSlots.Where(x => !(x is StudentSlot)).Select(x => x.Villager).ToList().Contains(otherVillager))
            {
                return;
            }

            WorkerSlot.Building.BuildingAmbiance.StockRelation(WorkerSlot.Villager, otherVillager, newRelation);
        }
    }
}
