/*
 * Records a journal entry when two villagers marry into a family that already has a home. The
 * asset subscribes to MarriedCouple.OnVillagersMarried, and each accepted event yields a new copy
 * of this template holding the owner, the partner and the current date. The copy is added to the
 * town journal, and through IJournalEntryWithVillager it also exposes both villagers.
 */
using TPLib;
using TPLib.Localization;
using UnityEngine;
using Kingdom.Run.Timing;
using Kingdom.Run.Villager;
using Kingdom.Run.Family;
using Kingdom.Run.Couple;
using Kingdom.Application.Localisation;
using Kingdom.Application.Localisation.TextFormatting;

namespace Kingdom.Run.Town.TownJournal.House
{
    [CreateAssetMenu(fileName = "House Family Moving In", menuName = "Kingdom/Town Journal/House/Family Moving In")]
    public class TownJournalHouseFamilyMovingIn : TownJournalEntry, IJournalEntryWithVillager
    {
        private Run.Villager.Villager coupleOwner;
        private Run.Villager.Villager couplePartner;
        public override void AddListener() => MarriedCouple.OnVillagersMarried += CreateJournalEntry;
        public override void RemoveListener() => MarriedCouple.OnVillagersMarried -= CreateJournalEntry;
        public override TownJournalEntry CreateInstance() => ScriptableObject.CreateInstance<TownJournalHouseFamilyMovingIn>();
        protected void CreateJournalEntry(Run.Villager.Villager owner, Run.Villager.Villager partner)
        {
            // Skips the event unless both villagers belong to the same Family and that family has
            // a Liveable assigned.
            if (owner.Family != partner.Family || owner.Family.Liveable == null) return;

            TownJournalHouseFamilyMovingIn journalEntry = CreateInstance() as TownJournalHouseFamilyMovingIn;
            journalEntry.Copy(this);
            journalEntry.SetDateTime(TimeManager.Instance.CurrentDate);
            journalEntry.coupleOwner = owner;
            journalEntry.couplePartner = partner;
            TownManager.Instance.TownJournalOwner.AddEntry(journalEntry);
        }

        protected override string GetLocalizedTextContent()
        {
            // The partner id comes before the owner id in the format arguments, so the text key's
            // placeholders must follow that order. TextFormattingManager then resolves them
            // against the same two villagers.
            string formattedText = Localizer.Format
            (
                TextKey,
                ImportanceColorHex,
                couplePartner.Id,
                coupleOwner.Id
            );

            return TextFormattingManager.Instance.Format(formattedText, couplePartner, coupleOwner);
        }

        public Run.Villager.Villager[] GetVillagers()
        {
            return new Run.Villager.Villager[] { coupleOwner, couplePartner };
        }
    }
}
