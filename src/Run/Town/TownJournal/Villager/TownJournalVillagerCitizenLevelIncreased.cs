/*
 * Records a journal entry when a villager gains a citizen level, but only for villagers who are in
 * town and initialized. While its listener is attached, the template creates an instance per event
 * that copies its settings, stamps the current date and stores the villager and the level reached,
 * then adds it to the town journal.
 */
namespace Kingdom.Run.Town.TownJournal.Villager
{
    using Kingdom.Application.Localisation;
    using Kingdom.Run.Timing;
    using Kingdom.Run.Villager;
    using Kingdom.Run.Villager.Citizen;
    using TPLib;
    using TPLib.Localization;
    using UnityEngine;

    [CreateAssetMenu(fileName = "Villager Citizen Level Increased", menuName = "Kingdom/Town Journal/Villager/Citizen Level Increased", order = 0)]
    public class TownJournalVillagerCitizenLevelIncreased : TownJournalEntry, IJournalEntryWithVillager
    {
        /// <summary>
        /// Level read at event time, so later level changes do not alter an existing entry.
        /// </summary>
        private int citizenLevel;
        private Villager villager;

        #region Public Methods
        public override void AddListener()
        {
            Citizen.OnCitizenLevelGained += CreateJournalEntry;
        }

        public override void RemoveListener()
        {
            Citizen.OnCitizenLevelGained -= CreateJournalEntry;
        }

        public override TownJournalEntry CreateInstance()
        {
            return ScriptableObject.CreateInstance<TownJournalVillagerCitizenLevelIncreased>();
        }

        public void CreateJournalEntry(Villager villager)
        {
            // Villagers outside town or not yet initialized create no entry.
            if(!villager.IsInTown || !villager.IsInitialized)
            {
                return;
            }

            TownJournalVillagerCitizenLevelIncreased newEntry = CreateInstance() as TownJournalVillagerCitizenLevelIncreased;
            newEntry.Copy(this);
            newEntry.SetDateTime(TPSingleton<TimeManager>.Instance.CurrentDate);
            // Captured now; the text does not re-read the villager's current level.
            newEntry.citizenLevel = villager.Citizen.CurrentLevel;
            newEntry.villager = villager;

            TPSingleton<TownManager>.Instance.TownJournalOwner.AddEntry(newEntry);
        }
        #endregion
        #region Protected Methods
        protected override string GetLocalizedTextContent()
        {
            // The displayed level is one above the stored value: a CurrentLevel of 2 is shown as
            // 3. Arguments are color, villager id and that level.
            string journalText = Localizer.Format(TextKey, ImportanceColorHex, villager.Id, citizenLevel + 1);
            return TPSingleton<TextFormattingManager>.Instance.Format(journalText, villager);
        }

        public Villager[] GetVillagers()
        {
            return new Villager[] { villager };
        }
        #endregion
    }
}
