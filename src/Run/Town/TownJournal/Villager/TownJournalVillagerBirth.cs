/*
 * Records each villager birth as a town journal entry. While its listener is attached, the
 * template creates an instance per birth that copies its settings, including the serialized key
 * used for unknown parents, stamps the current date and is added to the town journal. The text
 * uses TextKey when the villager's parents are known and unknownParentsTextKey otherwise.
 */
namespace Kingdom.Run.Town.TownJournal.Villager
{
    using Kingdom.Application.Localisation;
    using Kingdom.Run.Timing;
    using Kingdom.Run.Villager;
    using TPLib;
    using TPLib.Localization;
    using UnityEngine;

    [CreateAssetMenu(fileName = "Villager Birth Entry", menuName = "Kingdom/Town Journal/Villager/Birth", order = 0)]
    public class TownJournalVillagerBirth : TownJournalEntry, IJournalEntryWithVillager
    {
        [SerializeField]
        private string unknownParentsTextKey;

        /// <summary>
        /// Set only on instances created from a birth event.
        /// </summary>
        private Villager villager;

        public override void AddListener()
        {
            VillagersOwner.OnVillagerBirth += CreateJournalEntry;
        }

        /// <summary>
        /// Extends the base copy with unknownParentsTextKey so instances built from the template
        /// carry it.
        /// </summary>
        public override void Copy(TownJournalEntry entry)
        {
            base.Copy(entry);

            // Cast with as: an entry of another type gives null, and reading its key below then
            // throws.
            TownJournalVillagerBirth gmmeEntry = entry as TownJournalVillagerBirth;

            this.unknownParentsTextKey = gmmeEntry.unknownParentsTextKey;
        }

        public override void RemoveListener()
        {
            VillagersOwner.OnVillagerBirth -= CreateJournalEntry;
        }

        public override TownJournalEntry CreateInstance()
        {
            return ScriptableObject.CreateInstance<TownJournalVillagerBirth>();
        }

        protected void CreateJournalEntry(Villager villager)
        {
            TownJournalVillagerBirth newEntry = CreateInstance() as TownJournalVillagerBirth;
            // Copied before the villager is set, so the template's values cannot overwrite it.
            newEntry.Copy(this);
            newEntry.SetDateTime(TPSingleton<TimeManager>.Instance.CurrentDate);
            newEntry.villager = villager;
            TPSingleton<TownManager>.Instance.TownJournalOwner.AddEntry(newEntry);
        }

        protected override string GetLocalizedTextContent()
        {
            string journalText = string.Empty;

            // Parentage is checked when the text is built, not when the entry was created; both
            // keys get the importance color and villager id.
            if (villager.Legacy.Relative.ParentsKnown)
            {
                journalText = Localizer.Format(TextKey, ImportanceColorHex, villager.Id);
            }
            else
            {
                journalText = Localizer.Format(unknownParentsTextKey, ImportanceColorHex, villager.Id);
            }

            return TPSingleton<TextFormattingManager>.Instance.Format(journalText, villager);
        }

        public Villager[] GetVillagers()
        {
            return new Villager[] { villager };
        }
    }
}
