/*
 * Writes one town journal entry each time a villager gains teen traits, listing all the traits
 * gained in that event. The menu asset is a template subscribed to a static event. Each call
 * creates a copy of it, dates it, and stores the villager and the list of trait name keys before
 * adding it to the town journal. When text is requested, the keys are localized, joined with
 * commas and inserted into a singular or plural message.
 */
using System.Collections.Generic;
using TPLib;
using TPLib.Localization;
using UnityEngine;
using Kingdom.Application.Localisation;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Trait;
using Kingdom.Run.Timing;
using System.Text;

namespace Kingdom.Run.Town.TownJournal.Villager
{
    [CreateAssetMenu(fileName = "Villager Teen Trait Gained", menuName = "Kingdom/Town Journal/Villager/Teen Trait Gained")]

    public class TownJournalVillagerTeenTraitGained : TownJournalEntry, IJournalEntryWithVillager
    {
        #region Private
        private List<string> traitNames;
        private Kingdom.Run.Villager.Villager villagerOwner;
        #endregion

        public override void AddListener()
        {
            TraitsOwner.OnTeenTraitGained += CreateJournalEntry;
        }

        public override void RemoveListener()
        {
            TraitsOwner.OnTeenTraitGained -= CreateJournalEntry;
        }

        public override TownJournalEntry CreateInstance()
        {
            return ScriptableObject.CreateInstance<TownJournalVillagerTeenTraitGained>();
        }

        public void CreateJournalEntry(Kingdom.Run.Villager.Villager villager, List<string> traitNames)
        {
            TownJournalVillagerTeenTraitGained entry = CreateInstance() as TownJournalVillagerTeenTraitGained;
            entry.Copy(this);
            entry.SetDateTime(TPSingleton<TimeManager>.Instance.CurrentDate);

            entry.villagerOwner = villager;
            // The list reference is stored as given, so later changes the caller makes to it show
            // up in this entry's text.
            entry.traitNames = traitNames;

            TPSingleton<TownManager>.Instance.TownJournalOwner.AddEntry(entry);
        }

        protected override string GetLocalizedTextContent()
        {
            StringBuilder traitNames = new StringBuilder();
            string delimiter = ", ";
            // This check keeps Remove from running on an empty builder, where its start index
            // would be negative.
            if (this.traitNames.Count > 0)
            {
                for (int i = 0; i < this.traitNames.Count; i++)
                {
                    traitNames.Append(Localizer.Get(this.traitNames[i]) + delimiter);
                }

                // This strips the delimiter left after the last name. For example, "X, Y, "
                // becomes "X, Y".
                traitNames.Remove(traitNames.Length - delimiter.Length, delimiter.Length);
            }

            // More than one trait selects the key with the "_Plural" suffix. Zero or one uses
            // TextKey as is, and an empty list gives an empty names argument.
            string text = Localizer.Format(TextKey + (this.traitNames.Count > 1 ? "_Plural" : string.Empty),
            ImportanceColorHex, villagerOwner.Id, traitNames.ToString());
            return TPSingleton<TextFormattingManager>.Instance.Format(text, villagerOwner);
        }

        public Kingdom.Run.Villager.Villager[] GetVillagers()
        {
            return new Kingdom.Run.Villager.Villager[] { villagerOwner };
        }
    }
}
