/*
 * Turns each child-trait-gained event into a new town journal entry, with no in-town check on the
 * villager. While its listener is attached, the template asset builds an instance per event that
 * copies its settings, stamps the current date, keeps the villager and trait names, and adds it to
 * the town journal. The text joins localized trait names with ", " and picks the "_Plural" key
 * variant when there is more than one.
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

    [CreateAssetMenu(fileName = "Villager Child Trait Gained", menuName = "Kingdom/Town Journal/Villager/Child Trait Gained", order = 0)]
    public class TownJournalVillagerChildTraitGained : TownJournalEntry, IJournalEntryWithVillager
    {
        /// <summary>
        /// Only instances created from an event set these; the template leaves them unset.
        /// </summary>
        private List<string> traitNames;
        private Villager villagerOwner;

        #region Public Methods
        public override void AddListener()
        {
            TraitsOwner.OnChildTraitGained += CreateJournalEntry;
        }

        public override void RemoveListener()
        {
            TraitsOwner.OnChildTraitGained -= CreateJournalEntry;
        }

        public override TownJournalEntry CreateInstance()
        {
            return ScriptableObject.CreateInstance<TownJournalVillagerChildTraitGained>();
        }

        public void CreateJournalEntry(Villager villager, List<string> traitNames)
        {
            TownJournalVillagerChildTraitGained newEntry = CreateInstance() as TownJournalVillagerChildTraitGained;

            // Copy first, then the event data, so template values cannot overwrite it.
            newEntry.Copy(this);
            newEntry.SetDateTime(TPSingleton<TimeManager>.Instance.CurrentDate);
            newEntry.villagerOwner = villager;
            // Stored by reference; changes made later to the list appear in the entry text.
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

            // With no traits the joined text stays empty and the trim is skipped.
            if (traitNames.Count > 0)
            {
                for (int i = 0; i < traitNames.Count; i++)
                {
                    concatenatedTraitName.Append(Localizer.Get(traitNames[i]) + separator);
                }

                // Cuts the final separator: three names P, Q, R give "P, Q, R, " and then "P, Q,
                // R".
                concatenatedTraitName.Remove(concatenatedTraitName.Length - separator.Length, separator.Length);
            }

            // TextKey is used for one trait, TextKey + "_Plural" for two or more; arguments are
            // color, villager id and trait list.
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
