/*
 * Adds a journal entry when two villagers marry. The template listens to
 * MarriedCouple.OnVillagersMarried. Each event creates a dated copy holding both spouses in the
 * order the event supplies them, and that copy is added to the town journal. The text places both
 * ids into TextKey and passes both villagers to the text formatting step.
 */
namespace Kingdom.Run.Town.TownJournal.Villager
{
    using TPLib.Localization;

    using UnityEngine;
    
    using MarriedCouple = Run.Couple.MarriedCouple;
    using Villager = Run.Villager.Villager;
    using Application.Localisation;

    [CreateAssetMenuAttribute(fileName = "Villager Wedding Entry", menuName = "Kingdom/Town Journal/Villager/Wedding", order = 0)]
    public class TownJournalVillagerWedding : TownJournalEntry, IJournalEntryWithVillager
    {
        /// <summary>
        /// Order follows the event's arguments and carries through to the text placeholders and to
        /// GetVillagers.
        /// </summary>
        Villager firstVillager;
        Villager secondVillager;

        public override void AddListener()
        {
            MarriedCouple.OnVillagersMarried += CreateJournalEntry;
        }

        public override void RemoveListener()
        {
            MarriedCouple.OnVillagersMarried -= CreateJournalEntry;
        }

        public override TownJournalEntry CreateInstance()
        {
            return CreateInstance<TownJournalVillagerWedding>();
        }

        public void CreateJournalEntry(Villager firstVillager, Villager secondVillager)
        {
            var townJournalVillagerWedding = CreateInstance() as TownJournalVillagerWedding;
            townJournalVillagerWedding.Copy(this);
            townJournalVillagerWedding.SetDateTime(TPLib.TPSingleton<Kingdom.Run.Timing.TimeManager>.Instance.CurrentDate);
            townJournalVillagerWedding.firstVillager = firstVillager;
            townJournalVillagerWedding.secondVillager = secondVillager;

            TPLib.TPSingleton<TownManager>.Instance.TownJournalOwner.AddEntry(townJournalVillagerWedding);
        }

        protected override string GetLocalizedTextContent()
        {
            // Placeholders: colour, first villager id, second villager id.
            string text = Localizer.Format(TextKey, ImportanceColorHex, firstVillager.Id, secondVillager.Id);
            // Both villagers are passed so that each id in the text can be formatted.
            return TPLib.TPSingleton<TextFormattingManager>.Instance.Format(text, firstVillager, secondVillager);
        }

        public Villager[] GetVillagers()
        {
            return new Villager[] { firstVillager, secondVillager };
        }
    }
}
