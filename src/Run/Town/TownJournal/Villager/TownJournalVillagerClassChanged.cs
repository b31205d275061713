/*
 * Records a journal entry when a villager's class changes, for villagers who are in town and
 * initialized only. While its listener is attached, the template creates an instance per event
 * that copies its settings, stamps the current date and stores the villager with the class current
 * at that moment, then adds it to the town journal.
 */
namespace Kingdom.Run.Town.TownJournal.Villager
{
    using Kingdom.Application.Localisation;
    using Kingdom.Run.Timing;
    using Kingdom.Run.Villager;
    using Kingdom.Run.Villager.Class;
    using TPLib;
    using TPLib.Localization;
    using UnityEngine;

    [CreateAssetMenu(fileName = "Villager Class Changed", menuName = "Kingdom/Town Journal/Villager/Class Changed", order = 0)]
    public class TownJournalVillagerClassChanged : TownJournalEntry, IJournalEntryWithVillager
    {
        /// <summary>
        /// Captured at event time, so later class changes do not rewrite an existing entry.
        /// </summary>
        private Class villagerClass;
        private Villager villager;

        #region Public Methods
        public override void AddListener()
        {
            ClassesOwner.OnVillagerClassChanged += CreateJournalEntry;
        }

        public override void RemoveListener()
        {
            ClassesOwner.OnVillagerClassChanged -= CreateJournalEntry;
        }

        public override TownJournalEntry CreateInstance()
        {
            return ScriptableObject.CreateInstance<TownJournalVillagerClassChanged>();
        }

        public void CreateJournalEntry(Villager villager)
        {
            // Villagers outside town or not yet initialized produce no entry.
            if(!villager.IsInTown || !villager.IsInitialized)
            {
                return;
            }

            TownJournalVillagerClassChanged newEntry = CreateInstance() as TownJournalVillagerClassChanged;
            newEntry.Copy(this);
            newEntry.SetDateTime(TPSingleton<TimeManager>.Instance.CurrentDate);
            newEntry.villager = villager;
            // Read after the change event, so this is the class the villager just moved to.
            newEntry.villagerClass = villager.ClassesOwner.CurrentClass;

            TPSingleton<TownManager>.Instance.TownJournalOwner.AddEntry(newEntry);
        }
        #endregion
        #region Protected Methods
        protected override string GetLocalizedTextContent()
        {
            // Arguments are importance color, villager id and the localized class name.
            string journalText = Localizer.Format(TextKey, ImportanceColorHex, villager.Id, Localizer.Get(villagerClass.NameLocaKey));

            return TPSingleton<TextFormattingManager>.Instance.Format(journalText, villager);
        }

        public Villager[] GetVillagers()
        {
            return new Villager[] { villager };
        }
        #endregion
    }
}
