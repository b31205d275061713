/*
 * Adds a journal entry when a service moves to another step, naming the service, its value at that
 * moment and any traits the new step can grant at random. The template subscribes to
 * Service.OnStepChanged. Each event for an activated service whose current step exists creates a
 * dated copy holding the service, its FinalValue and the step key. The text is built later from
 * the stored key and value, so it describes the step reached at event time even if the service has
 * changed since.
 */
namespace Kingdom.Run.Town.TownJournal.Service
{
    using TPLib.Localization;

    using UnityEngine;

    using Run.Service;

    [CreateAssetMenu(fileName = "Service Step Changed", menuName = "Kingdom/Town Journal/Service/Step Changed", order = 0)]
    public class TownJournalServiceStepChanged : TownJournalEntry
    {
        Service service;

        /// <summary>
        /// Snapshot of FinalValue taken at event time; later changes to the service do not alter
        /// the entry.
        /// </summary>
        float servicePercent;
        int serviceStepKey;

        public override void AddListener()
        {

            Service.OnStepChanged += CreateJournalEntry;
        }

        public override void RemoveListener()
        {

            Service.OnStepChanged -= CreateJournalEntry;
        }

        public override TownJournalEntry CreateInstance()
        {
            return CreateInstance<TownJournalServiceStepChanged>();
        }

        public void CreateJournalEntry(Service service)
        {
            // Skips the event when the current step slot is null or the service is not activated.
            if (service.ServiceSteps[service.CurrentStepKey] == null || !service.Activated)
                return;

            var townJournalServiceStepChanged = CreateInstance() as TownJournalServiceStepChanged;
            townJournalServiceStepChanged.Copy(this);
            townJournalServiceStepChanged.SetDateTime(TPLib.TPSingleton<Kingdom.Run.Timing.TimeManager>.Instance.CurrentDate);
            townJournalServiceStepChanged.service = service;
            townJournalServiceStepChanged.servicePercent = service.FinalValue;
            townJournalServiceStepChanged.serviceStepKey = service.CurrentStepKey;

            TPLib.TPSingleton<TownManager>.Instance.TownJournalOwner.AddEntry(townJournalServiceStepChanged);
        }

        protected override string GetLocalizedTextContent()
        {
            string text = string.Empty;
            ServiceStep serviceStep = service.ServiceSteps[serviceStepKey];
            Run.Service.ServiceEffect.RandomAddTraitServiceEffect randomTraitIfExist = null;
            // Appends "name, " for each RandomAddTraitServiceEffect that has a trait set; other
            // effect types add nothing.
            if (serviceStep != null && serviceStep.ServiceEffects != null && serviceStep.ServiceEffects.Length > 0)
            {
                for (int i = 0;i < serviceStep.ServiceEffects.Length;i++)
                {
                    if (serviceStep.ServiceEffects[i] is Run.Service.ServiceEffect.RandomAddTraitServiceEffect)
                    {
                        randomTraitIfExist = serviceStep.ServiceEffects[i] as Run.Service.ServiceEffect.RandomAddTraitServiceEffect;
                        if (randomTraitIfExist.TraitToAdd != null)
                            text = text + Localizer.Get(randomTraitIfExist.TraitToAdd.NameLocaKey) + ", ";
                    }
                }
                if (text.Length > 0)
                {
                    // Drops the trailing ", ". For example, traits A and B give "A, B, ", which
                    // becomes "A, B".
                    text = text.Remove(text.Length - 2);
                }
            }

            // Placeholders: colour, service name, stored value, trait list (empty if none), and an
            // empty fifth argument.
            return Localizer.Format(TextKey, ImportanceColorHex, Localizer.Get(service.NameLocaKey), servicePercent, text, string.Empty);
        }
    }
}
