/*
 * Logs a journal entry when a family fails to start expecting a baby because its home has no free
 * slot. The template listens to Family.OnFamilyTryToExpectBabyFailed, filters on the failure
 * reason, then stores the family on a dated copy added to the town journal. Both the text and the
 * villager lookup reach the couple's owner through the stored family.
 */
using TPLib;
using TPLib.Localization;
using UnityEngine;
using Kingdom.Run.Timing;
using Kingdom.Run.Family;
using Kingdom.Run.Villager;
using Kingdom.Run.Building;
using Kingdom.Application.Localisation;
using Kingdom.Application.Localisation.TextFormatting;

namespace Kingdom.Run.Town.TownJournal.House
{
    [CreateAssetMenu(fileName = "House Missing Slot", menuName = "Kingdom/Town Journal/House/Missing Slot")]
    public class TownJournalHouseMissingSlotForBaby : TownJournalEntry, IJournalEntryWithVillager
    {
        private Family.Family family;
        public override void AddListener() => Family.Family.OnFamilyTryToExpectBabyFailed += CreateJournalEntry;
        public override void RemoveListener() => Family.Family.OnFamilyTryToExpectBabyFailed -= CreateJournalEntry;
        public override TownJournalEntry CreateInstance() => ScriptableObject.CreateInstance<TownJournalHouseMissingSlotForBaby>();
        protected void CreateJournalEntry(Family.Family family)
        {
            // Other failure causes are ignored. An entry is made only when the family has a
            // married couple and that couple reports the missing liveable slot as the reason.
            if (family.MarriedCouple == null || family.MarriedCouple.CantExpectBabyFromMissingLiveableSlot() == false) return;

            TownJournalHouseMissingSlotForBaby journalEntry = CreateInstance() as TownJournalHouseMissingSlotForBaby;
            journalEntry.Copy(this);
            journalEntry.SetDateTime(TimeManager.Instance.CurrentDate);
            journalEntry.family = family;
            TownManager.Instance.TownJournalOwner.AddEntry(journalEntry);
        }

        protected override string GetLocalizedTextContent()
        {
            // Null-conditional access keeps text generation working when the couple or owner is
            // gone, falling back to an empty id.
            Run.Villager.Villager actor = family?.MarriedCouple?.Owner;
            string formattedText = Localizer.Format
            (
                TextKey,
                ImportanceColorHex,
                actor != null ? actor.Id : string.Empty
            );

            return TextFormattingManager.Instance.Format(formattedText, actor);
        }

        public Run.Villager.Villager[] GetVillagers()
        {
            // Returns null rather than an empty array when no owner can be reached.
            if (family?.MarriedCouple?.Owner == null) return null;

            return new Run.Villager.Villager[] { family?.MarriedCouple?.Owner };
        }
    }
}
