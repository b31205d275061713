/*
 * Turns each adult-trait-gained event for a villager who is in town into a new town journal entry.
 * The asset acts as a template: while its listener is attached, every event creates an instance
 * that copies the template's settings, stamps the current date, keeps the villager and trait
 * names, and is added to the town journal. The entry text joins the localized trait names with ",
 * " and uses a "_Plural" variant of the text key when more than one trait was gained.
 */
namespace Kingdom.Run.Town.TownJournal.Villager
{
    using Kingdom.Application.Localisation;
    using Kingdom.Run.Building;
    using Kingdom.Run.Timing;
    using Kingdom.Run.Villager;
    using Kingdom.Run.Villager.Trait;
    using Kingdom.Run.Villager.Work;
    using System.Collections.Generic;
    using System.Text;
    using TPLib;
    using TPLib.Localization;
    using UnityEngine;

    [CreateAssetMenu(fileName = "Villager Adult Trait Gained", menuName = "Kingdom/Town Journal/Villager/Adult Trait Gained", order = 0)]
    public class TownJournalVillagerAdultTraitGained : TownJournalEntry, IJournalEntryWithVillager
    {
        /// <summary>
        /// Set only on created instances; on the template asset they stay unset.
        /// </summary>
        private List<string> traitNames;
        private Villager villagerOwner;

        #region Public Methods
        public override void AddListener()
        {
            TraitsOwner.OnAdultTraitGained += CreateJournalEntry;
        }

        public override void RemoveListener()
        {
            TraitsOwner.OnAdultTraitGained -= CreateJournalEntry;
        }

        public override TownJournalEntry CreateInstance()
        {
            return ScriptableObject.CreateInstance<TownJournalVillagerAdultTraitGained>();
        }

        public void CreateJournalEntry(Villager villager, List<string> traitNames)
        {
            // Events for villagers not in town create no entry.
            if(!villager.IsInTown)
            {
                return;
            }

            TownJournalVillagerAdultTraitGained newEntry = CreateInstance() as TownJournalVillagerAdultTraitGained;

            // Copy runs first so the fields set below are not overwritten by template values.
            newEntry.Copy(this);
            newEntry.SetDateTime(TPSingleton<TimeManager>.Instance.CurrentDate);
            newEntry.villagerOwner = villager;
            // The list reference is kept, not copied, so later changes to that list show up in the
            // entry text.
            newEntry.traitNames = traitNames;

            TPSingleton<TownManager>.Instance.TownJournalOwner.AddEntry(newEntry);
        }
        #endregion
        #region Protected Methods
        protected override string GetLocalizedTextContent()
        {
            StringBuilder concatenatedTraitName = new StringBuilder();
            string separator = ", ";
            string journalText = string.Empty;

            // With an empty list the trait text stays empty and the trim below is skipped.
            if (traitNames.Count > 0)
            {
                for (int i = 0; i < traitNames.Count; i++)
                {
                    concatenatedTraitName.Append(Localizer.Get(traitNames[i]) + separator);
                }

                // Trims the trailing separator: names A and B build "A, B, " and end as "A, B".
                concatenatedTraitName.Remove(concatenatedTraitName.Length - separator.Length, separator.Length);
            }

            // One trait uses TextKey, two or more use TextKey + "_Plural"; the arguments are the
            // importance color, villager id and joined trait names.
            journalText = Localizer.Format(TextKey + (traitNames.Count > 1 ? "_Plural" : string.Empty), ImportanceColorHex, villagerOwner.Id, concatenatedTraitName.ToString());

            return TPSingleton<TextFormattingManager>.Instance.Format(journalText, villagerOwner);
        }

        public Villager[] GetVillagers()
        {
            return new Villager[] { villagerOwner };
        }
        #endregion
    }
}
