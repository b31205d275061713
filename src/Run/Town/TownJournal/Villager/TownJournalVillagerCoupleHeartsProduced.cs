/*
 * Records a journal entry each time a married couple produces resources. While its listener is
 * attached, the template creates an instance per event that copies its settings, including the
 * serialized resource text key, stamps the current date, stores both partners and the produced
 * amounts, and adds it to the town journal. The text embeds a resource description built by the
 * base class and names both villagers.
 */
namespace Kingdom.Run.Town.TownJournal.Villager
{
    using Kingdom.Application.Localisation;
    using Kingdom.Run.Couple;
    using Kingdom.Run.Couple.Affection;
    using Kingdom.Run.Resource;
    using Kingdom.Run.Timing;
    using Kingdom.Run.Villager;
    using Kingdom.Run.Villager.SocialRelation;
    using Kingdom.Run.Villager.Trait;
    using TPLib;
    using TPLib.Localization;
    using UnityEngine;

    [CreateAssetMenu(fileName = "Villager Couple Hearts Produced", menuName = "Kingdom/Town Journal/Villager/Couple Hearts Produced", order = 0)]
    public class TownJournalVillagerCoupleHeartsProduced : TownJournalEntry, IJournalEntryWithVillager
    {
        /// <summary>
        /// Serialized on the template and passed on to instances by Copy, since instances are
        /// created in code.
        /// </summary>
        [SerializeField]
        private string resourceTextKey;

        /// <summary>
        /// Set only on created instances; the template leaves these unset.
        /// </summary>
        private ResourceAmount[] resourceAmounts;

        private Villager coupleOwner;
        private Villager couplePartner;

        #region Public Methods
        public override void AddListener()
        {
            CoupleAffection.OnMarriedCoupleResourcesProduced += CreateJournalEntry;
        }

        public override void Copy(TownJournalEntry entry)
        {
            base.Copy(entry);

            // Cast with as: an entry of another type gives null, and reading its key then throws.
            TownJournalVillagerCoupleHeartsProduced villagerCoupleHeartsProduced = entry as TownJournalVillagerCoupleHeartsProduced;

            this.resourceTextKey = villagerCoupleHeartsProduced.resourceTextKey;
        }

        public override void RemoveListener()
        {
            CoupleAffection.OnMarriedCoupleResourcesProduced -= CreateJournalEntry;
        }

        public override TownJournalEntry CreateInstance()
        {
            return ScriptableObject.CreateInstance<TownJournalVillagerCoupleHeartsProduced>();
        }

        public void CreateJournalEntry(Couple couple, ResourceAmount[] resourcesAmounts)
        {
            TownJournalVillagerCoupleHeartsProduced newEntry = CreateInstance() as TownJournalVillagerCoupleHeartsProduced;

            newEntry.Copy(this);
            newEntry.SetDateTime(TPSingleton<TimeManager>.Instance.CurrentDate);
            // The couple's owner and partner are stored separately so both can be named and
            // returned by GetVillagers.
            newEntry.coupleOwner = couple.Owner;
            newEntry.couplePartner = couple.Partner;
            // The array reference is stored, so later edits to it change the entry text.
            newEntry.resourceAmounts = resourcesAmounts;

            TPSingleton<TownManager>.Instance.TownJournalOwner.AddEntry(newEntry);
        }
        #endregion
        #region Protected Methods
        protected override string GetLocalizedTextContent()
        {
            // Argument order is color, resource text, owner id, partner id; the localized string
            // must use that order.
            string journalText = Localizer.Format(TextKey, ImportanceColorHex, GetResourcesTextContent(resourceTextKey, resourceAmounts, false), coupleOwner.Id, couplePartner.Id);

            // Both villagers are passed so either id in the text can be formatted.
            return TPSingleton<TextFormattingManager>.Instance.Format(journalText, coupleOwner, couplePartner);
        }

        public Villager[] GetVillagers()
        {
            // Returns both villagers, owner first.
            return new Villager[] { coupleOwner, couplePartner };
        }
        #endregion
    }
}
