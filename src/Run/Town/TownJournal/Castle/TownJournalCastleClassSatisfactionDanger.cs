/*
 * Logs a journal entry when a class's satisfaction moves onto one of a configured set of steps.
 * The asset acts as a template: AddListener subscribes its CreateJournalEntry to the static
 * ClassSatisfaction.OnStepChanged event. Each qualifying change creates a fresh instance, copies
 * the template's settings into it, stamps the current date and records the class and its
 * satisfaction value. The new entry then goes to the town journal owner, and
 * GetLocalizedTextContent later turns the stored values into the displayed line.
 */
using TPLib;
using TPLib.Localization;
using UnityEngine;
using Kingdom.Run.Building.Castle.Satisfaction;
using Kingdom.Run.Timing;
using Kingdom.Run.Villager.Class;


namespace Kingdom.Run.Town.TownJournal.Castle
{
    [CreateAssetMenu(fileName = "Castle Class Satisfaction Danger", menuName = "Kingdom/Town Journal/Castle/Class Satisfaction Danger")]
    public class TownJournalCastleClassSatisfactionDanger : TownJournalEntry
    {
        /// <summary>
        /// Steps that trigger an entry. When null, every step change qualifies; when it is an empty
        /// array, the loop never sets the flag, so no change gets through.
        /// </summary>
        [SerializeField] private int[] targetedStepIndexes;
        private int satisfactionValue;
        private Class classInDanger;
        public override void AddListener() => ClassSatisfaction.OnStepChanged += CreateJournalEntry;
        public override void Copy(TownJournalEntry entry)
        {
            base.Copy(entry);
            var entryType = entry as TownJournalCastleClassSatisfactionDanger;
            // Shares the template's array reference rather than cloning it. The entry must be this
            // type, or entryType is null and this line throws.
            targetedStepIndexes = entryType.targetedStepIndexes;
        }
        public override void RemoveListener() => ClassSatisfaction.OnStepChanged -= CreateJournalEntry;
        public override TownJournalEntry CreateInstance() => ScriptableObject.CreateInstance<TownJournalCastleClassSatisfactionDanger>();
        public void CreateJournalEntry(ClassSatisfaction classSatisfaction)
        {
            if (targetedStepIndexes != null)
            {
                bool isStepTargeted = false;
                for (int i = 0; i < targetedStepIndexes.Length; i++)
                {
                    // Example: with indexes {2, 3}, a class reaching step 3 breaks out with
                    // isStepTargeted true, while step 1 runs the whole loop and then returns.
                    if (classSatisfaction.CurrentStepIndex != targetedStepIndexes[i]) continue;

                    isStepTargeted = true;
                    break;
                }

                if (isStepTargeted == false) return;
            }

            TownJournalCastleClassSatisfactionDanger journalEntry = CreateInstance() as TownJournalCastleClassSatisfactionDanger;
            journalEntry.Copy(this);
            journalEntry.SetDateTime(TimeManager.Instance.CurrentDate);
            journalEntry.classInDanger = classSatisfaction.Class;
            journalEntry.satisfactionValue = classSatisfaction.CurrentValue;
            TownManager.Instance.TownJournalOwner.AddEntry(journalEntry);
        }

        protected override string GetLocalizedTextContent()
        {
            return Localizer.Format
            (
                TextKey,
                ImportanceColorHex,
                Localizer.Get(classInDanger.NameLocaKey),
                satisfactionValue
            );
        }
    }
}
