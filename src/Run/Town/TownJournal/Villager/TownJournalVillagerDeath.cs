/*
 * Records a journal entry each time a villager is removed from the town, worded either as a death
 * or as an exile. It subscribes to the removal event of the TownManager singleton's villager
 * owner, so that singleton must exist when AddListener runs. Each event creates an instance that
 * copies the template settings, including the exile key, stamps the current date, keeps the
 * villager and the id of the building of the villager's last work. The choice between death and
 * exile wording is made when the text is built, from the villager's IsDead flag.
 */
namespace Kingdom.Run.Town.TownJournal.Villager
{
    using Kingdom.Application.Localisation;
    using Kingdom.Run.Timing;
    using Kingdom.Run.Villager;
    using Kingdom.Run.Villager.Work;
    using TPLib;
    using TPLib.Localization;
    using UnityEngine;

    [CreateAssetMenu(fileName = "Villager Death Entry", menuName = "Kingdom/Town Journal/Villager/Death", order = 0)]
    public class TownJournalVillagerDeath : TownJournalEntry, IJournalEntryWithVillager
    {
        [SerializeField]
        private string exileTextKey;

        /// <summary>
        /// Empty when the villager had no last work before exile.
        /// </summary>
        private string buildingId;

        private Villager villager;

        #region Public Methods
        /// <summary>
        /// Label for the base TextKey, marking it as the key used for deaths.
        /// </summary>
        public override string TextKeyLabel { get { return "Death Text Key"; } }

        public override void AddListener()
        {
            TPSingleton<TownManager>.Instance.VillagerOwner.OnVillagerRemoved += CreateJournalEntry;
        }

        public override void Copy(TownJournalEntry entry)
        {
            base.Copy(entry);

            TownJournalVillagerDeath townJournalVillagerDeath = entry as TownJournalVillagerDeath;

            // The exile key is serialized on the template and has to be passed on explicitly.
            this.exileTextKey = townJournalVillagerDeath.exileTextKey;
        }

        public override void RemoveListener()
        {
            // When no TownManager singleton exists, unsubscribing is skipped.
            if(TPSingleton<TownManager>.Exist())
            {
                TPSingleton<TownManager>.Instance.VillagerOwner.OnVillagerRemoved -= CreateJournalEntry;
            }
        }

        public override TownJournalEntry CreateInstance()
        {
            return ScriptableObject.CreateInstance<TownJournalVillagerDeath>();
        }

        public void CreateJournalEntry(Villager villager)
        {
            TownJournalVillagerDeath newEntry = CreateInstance() as TownJournalVillagerDeath;

            newEntry.Copy(this);
            newEntry.SetDateTime(TPSingleton<TimeManager>.Instance.CurrentDate);
            newEntry.villager = villager;
            // Defaults to empty so the text gets an empty building id when there was no last work.
            newEntry.buildingId = string.Empty;

            if(villager.LastWorkBeforeExile != null)
            {
                // The building id is captured at removal time.
                newEntry.buildingId = villager.LastWorkBeforeExile.Building.Id;
            }

            TPSingleton<TownManager>.Instance.TownJournalOwner.AddEntry(newEntry);
        }
        #endregion
        #region Protected Methods
        protected override string GetLocalizedTextContent()
        {
            string workCommandName = string.Empty;

            // Unlike buildingId, the work name is read from the villager each time the text is
            // built.
            if(villager.LastWorkBeforeExile != null)
            {
                workCommandName = villager.LastWorkBeforeExile.GetLocalizedWorkName();
            }
            else
            {
                // With no last work, the static name lookup is called with null.
                workCommandName = Work.GetLocalizedWorkName(null);
            }

            // Exile wording is the default; only a villager flagged dead at text time gets
            // TextKey.
            string journalText = exileTextKey;

            if(villager.IsDead)
            {
                journalText = TextKey;
            }

            // Both keys receive the same arguments: color, villager id, work name and building id.
            journalText = Localizer.Format(journalText, ImportanceColorHex, villager.Id, workCommandName, buildingId);

            return TPSingleton<TextFormattingManager>.Instance.Format(journalText, villager);
        }

        public Villager[] GetVillagers()
        {
            return new Villager[] { villager };
        }
        #endregion
    }
}
