/*
 * Tracks one town service as a value built from named sources, clamped to a boundary and mapped to
 * the step whose threshold it has reached. Init copies the authored steps into runtime instances
 * and applies the start value. After that, ChangeValue records a contribution and re-sums every
 * source; on a step change it cancels the old step's effects and enables the new one's while the
 * service is activated. Serialize and Deserialize store steps and sources by position and rebuild
 * the value through ChangeValue. The tooltip methods read the same sources and the current step to
 * build localized text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Framework.Save;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem;
using Kingdom.Application.RunSettings;
using Kingdom.Run.Service.ServiceEffect;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Trait;
using Sirenix.OdinInspector;
using TPLib.Localization;
using TPLib.UI;
using TPLib.UI.Tooltips;
using UnityEngine;
using static Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions.StringExtensions;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using static Kingdom.Run.Misc.Extensions;
using TPLib.UI.Tooltips.TooltipClassInterface;

namespace Kingdom.Run.Service
{
    [CreateAssetMenu(fileName = "Service 01", menuName = "Kingdom/Service/New Service", order = 0)]
    public class Service : SerializedScriptableObject, ISerializable, ITooltipTitleClient, ITooltipClient, ITooltipDescriptionClient,
            ITooltipValueClient, ITooltipEffectsClient, ITooltipTraitsClient, ITooltipComputationClient
    {
        //Events
        public event Action OnStepDecreased = () => { };
        public event Action OnValueChanged = () => { };
        public event Action OnActivateStateChanged = () => { };
        public event Action OnRefreshTooltip = () => { };

        /// <summary>
        /// Static, so a single handler list receives step changes from every service instance; it
        /// is raised after CurrentStepKey has been updated.
        /// </summary>
        [field: NonSerialized]
        public static event Action<Service> OnStepChanged = (Service a) => { };

        /// <summary>
        /// Rich-text template where {0} is a prefix, which every caller here passes as empty, and
        /// {1} is the number.
        /// </summary>
        private const string NumberStyleFormat = "<style=\"Number\">{0}{1}</style>";

        [SerializeField]
        private string id = string.Empty;
        /// <summary>
        /// Upper clamp for FinalValue and the divisor in GetCompletion.
        /// </summary>
        [SerializeField]
        [Range(0f, 1000f)]
        private int boundary = 100;
        [SerializeField]
        [Range(0f, 1000f)]
        private float startValue = 0f;
        /// <summary>
        /// Authored steps keyed by the value threshold at which each step begins. It is only read
        /// as a template; Init builds the runtime ServiceSteps from it and keeps null entries at
        /// their keys.
        /// </summary>
        [SerializeField]
        private SortedList<int, ServiceStep> serviceSteps = new SortedList<int, ServiceStep>();
        /// <summary>
        /// One entry per source name, each holding amounts per sub-source; ChangeValue rebuilds
        /// CurrentValue as the sum of all of them.
        /// </summary>
        public List<ServiceSource> ServiceSource { get; private set; } = new List<ServiceSource>();
        /// <summary>
        /// Scratch buffer reused by GetSourcesDetails.
        /// </summary>
        private string tempSourceDetails;
        public ServiceModifier ServiceModifier { get; private set; } //Modify service values

        private bool activated = false;

        protected SortedList<int, ServiceStep> protectedServiceSteps => serviceSteps;
        public bool Activated => activated;
        public int Boundary => boundary;

        [SerializeField]
        private RunDifficultyModifier consumptionDifficultyModifier;
        public RunDifficultyModifier ConsumptionDifficultyModifier => consumptionDifficultyModifier;
        public int CurrentStepKey { get; private set; }


        /// <summary>
        /// Position of the current key among the sorted step keys, e.g. keys 0, 30 and 60 with
        /// current key 30 give index 1.
        /// </summary>
        public virtual int CurrentStepIndex => ServiceSteps.IndexOfKey(CurrentStepKey);
        /// <summary>
        /// Unclamped sum of all sources. FinalValue is this sum clamped to 0..boundary, and
        /// FinalValue is what selects the step.
        /// </summary>
        public float CurrentValue { get; private set; }
        public string DescriptionLocaKey => "Service_Description_" + id;
        public float FinalValue { get; protected set; } = 0;
        public string Id => id;
        public string NameLocaKey => "Service_Name_" + id;

        [SerializeField]
        private RunDifficultyModifier productionDifficultyModifier;
        public RunDifficultyModifier ProductionDifficultyModifier => productionDifficultyModifier;


        /// <summary>
        /// Runtime step instances built by Init, with the same keys as the authored list; a key can
        /// map to null.
        /// </summary>
        public SortedList<int, ServiceStep> ServiceSteps { get; protected set; }

        public virtual Service CreateInstance()
        {
            return CreateInstance<Service>();
        }

        /// <summary>
        /// Copies the authored fields from another asset. The step list is assigned by reference,
        /// so both objects read the same authored steps until Init builds runtime copies.
        /// </summary>
        public virtual void Copy(Service serviceToCopy)
        {
            id = serviceToCopy.id;
            boundary = serviceToCopy.boundary;
            startValue = serviceToCopy.startValue;
            serviceSteps = serviceToCopy.serviceSteps;
        }

        /// <summary>
        /// Records valueToAdd under source and subSource, then recomputes the whole value from all
        /// sources. When source is empty nothing is recorded, and valueToAdd only has to be nonzero
        /// to let the recompute run. A duration other than -1 also passes the amount to
        /// ServiceModifier.
        /// </summary>
        public virtual void ChangeValue(float valueToAdd, string source = "", string subSource = "Default", int duration = -1)
        {
            // A zero amount returns before the recompute, so source changes made elsewhere since
            // the last recompute are not reflected yet.
            if(valueToAdd == 0)
            {
                return;
            }
            if (source != string.Empty)
            {
                SetSourceValue(source, subSource, valueToAdd);
            }
            CurrentValue = 0;
            foreach (ServiceSource source1 in ServiceSource)
            {
                CurrentValue += source1.GetAmount();
            }
            if (duration!=-1)
            {
                ServiceModifier.SetModifier(valueToAdd, duration);
            }

            // Example: with boundary 100, sources summing to 130 give 100 and a negative sum gives
            // 0. Nothing below runs when the clamped value is unchanged.
            var newValue = Mathf.Clamp(CurrentValue, 0, boundary);
            if(newValue != FinalValue)
            {
                TownManager.Instance.ServicesOwner.Log($"{Id} change service value {FinalValue} => {newValue} from {source}.", TPLib.Log.CLogLevel.Debug);
                FinalValue = newValue;
                // FindCurrentStepKey reads FinalValue, so FinalValue must be assigned first.
                var newStepKey = FindCurrentStepKey();
                // Effects are swapped only while activated, and the old step is cancelled before
                // the new one is enabled. CurrentStepKey still holds the old key here and is
                // updated afterwards.
                if (newStepKey != CurrentStepKey)
                {
                    if (Activated && ServiceSteps[CurrentStepKey] is not null)
                    {
                        ServiceSteps[CurrentStepKey].CancelEffects();
                    }
                    if (Activated && ServiceSteps[newStepKey] is not null)
                    {
                        ServiceSteps[newStepKey].EnableEffects();
                    }
                    if (newStepKey < CurrentStepKey)
                    {
                        OnStepDecreased();
                    }
                    // OnStepChanged runs after the key update, so handlers see the new step.
                    CurrentStepKey = newStepKey; OnStepChanged(this);
                    TownManager.Instance.ServicesOwner.Log($"{Id} change service step to {CurrentStepIndex}.");
                }
                OnValueChanged();
            }
        }

        /// <summary>
        /// Raises OnActivateStateChanged only on an actual change. Init subscribes
        /// RefreshOnActivateStateChanged to that event, so activating enables the current step's
        /// effects.
        /// </summary>
        public virtual void SetActivated(bool value)
        {
            if (value != activated)
            {
                activated = value;
                OnActivateStateChanged?.Invoke();
            }
        }

        /// <summary>
        /// Adds amount to the sub-source of the first source matching the name. An unknown name
        /// appends a new source, initialised with that name, before the amount is added.
        /// </summary>
        public void SetSourceValue(string source, string subSource, float amount)
        {
            for (int i = 0; i < ServiceSource.Count; i++)
            {
                if (ServiceSource[i].IsSource(source))
                {
                    ServiceSource[i].AddAmount(subSource, amount);
                    return;
                }
            }
            ServiceSource.Add(new ServiceSource());
            ServiceSource[ServiceSource.Count - 1].Init(source);
            ServiceSource[ServiceSource.Count - 1].AddAmount(subSource, amount);
        }

        public virtual ServiceSource GetSourceDetails(string sourceId)
        {
            return ServiceSource.Find(x => x.IsSource(sourceId));
        }

        /// <summary>
        /// Sorts ServiceSource in place by each source's order, which also changes the order
        /// Serialize writes them in, then joins the descriptions with newlines. Sources whose total
        /// is exactly 0 or exactly 100 are left out, e.g. amounts 0, 15 and 100 yield one line.
        /// </summary>
        public string GetSourcesDetails()
        {
            int sourceDisplay = 0;
            tempSourceDetails = string.Empty;
            ServiceSource.Sort((ServiceSource source1, ServiceSource source2) => SortServiceDetailsByOrder(source1, source2));
            for (int i = 0; i < ServiceSource.Count; i++)
            {
                if (ServiceSource[i].GetAmount() != 0 && ServiceSource[i].GetAmount() != 100)
                {
                    tempSourceDetails += (sourceDisplay == 0 ? string.Empty : "\n") + ServiceSource[i].GetDescription();
                    ++sourceDisplay;
                }
            }
            return tempSourceDetails;
        }

        /// <summary>
        /// Fraction of the boundary reached, e.g. FinalValue 40 with boundary 100 gives 0.4.
        /// </summary>
        public virtual float GetCompletion()
        {
            return FinalValue / boundary;
        }

        /// <summary>
        /// Returns the thresholds of the given step and of the step after it, as lower and upper
        /// bounds.
        /// </summary>
        public Vector2 GetServiceStepRange(ServiceStep serviceStep)
        {
            int index = ServiceSteps.Values.IndexOf(serviceStep);
            return new Vector2(serviceSteps.Keys[index], serviceSteps.Keys[index + 1]);
        }

        /// <summary>
        /// Must run before the service is used. It fills ServiceSteps, then applies startValue
        /// under the Base source, which sets FinalValue and CurrentStepKey. That call passes no
        /// duration, so it does not need ServiceModifier, which is created afterwards. The
        /// activation hook is added last.
        /// </summary>
        public virtual void Init()
        {
            ServiceSteps = new SortedList<int, ServiceStep>();
            for (int i = 0; i < serviceSteps.Count; i++)
            {
                ServiceStep serviceStep = null;
                // Null authored steps are kept as null under their key so that positions match the
                // serialized step arrays.
                if (serviceSteps.Values[i] is not null)
                {
                    serviceStep = new ServiceStep();
                    serviceStep.Copy(serviceSteps.Values[i]);
                    serviceStep.Init(this);
                }
                ServiceSteps.Add(serviceSteps.Keys[i], serviceStep);
            }
            ChangeValue(startValue, "Base");
            // A service with Id All gets no ServiceModifier, and Serialize and Deserialize check
            // it for null.
            if (Id != "All")
            {
                ServiceModifier = new ServiceModifier(this);
            }
            OnActivateStateChanged += RefreshOnActivateStateChanged;
        }

        public void TriggerOnValueChanged()
        {
            OnValueChanged?.Invoke();
        }

        /// <summary>
        /// Walks the sorted keys and keeps the last one not above FinalValue, e.g. keys 0, 25, 50
        /// and 75 with FinalValue 60 give 50. A value below the first key still returns the first
        /// key, and at least one step must exist.
        /// </summary>
        private int FindCurrentStepKey()
        {
            List<int> stepKeys = new List<int>(ServiceSteps.Keys);
            int key = stepKeys[0];
            for (int i = 1; i < ServiceSteps.Count && FinalValue >= stepKeys[i]; ++i)
            {
                key = stepKeys[i];
            }
            return key;
        }

        /// <summary>
        /// Only enables effects; a deactivation cancels nothing here.
        /// </summary>
        protected virtual void RefreshOnActivateStateChanged()
        {
            if (Activated && ServiceSteps[CurrentStepKey] is not null)
            {
                ServiceSteps[CurrentStepKey].EnableEffects();
            }
        }

        private int SortServiceDetailsByOrder(ServiceSource source1, ServiceSource source2)
        {
            return source1.GetOrder().CompareTo(source2.GetOrder());
        }

        public virtual bool HasSource(string sourceId)
        {
            return ServiceSource.Find(x => x.IsSource(sourceId)) != null;
        }
        /// <summary>
        /// True when a single source has the name and also holds the sub-source.
        /// </summary>
        public virtual bool HasSubSource(string sourceId, string subSourceId)
        {
            return ServiceSource.Find(x => x.IsSource(sourceId) && x.HasSubSource(subSourceId, out var component)) != null;
        }
        public virtual float GetSourceAmount(string sourceId)
        {
            // Missing sources count as 0.
            return GetSourceDetails(sourceId)?.GetAmount() ?? 0;
        }
        public virtual float GetSubSourceAmount(string sourceId, string subSourceId)
        {
            var source = ServiceSource.Find(x => x.IsSource(sourceId) && x.HasSubSource(subSourceId, out var component));
            // Returns 0 when no source holds the sub-source; otherwise it returns that
            // sub-source's own amount rather than the source total.
            return source is null ? 0 : source.HasSubSource(subSourceId, out ServiceSubSource subSourceComponent) ? subSourceComponent.GetAmount() : 0;
        }

        /// <summary>
        /// Builds the sprite key from Id and the sign of value, e.g. Id Food gives Food Positive
        /// for 3, Food Negative for -2 and plain Food for 0.
        /// </summary>
        public virtual string GetIdForSpriteAsset(int value = 0)
        {
            if (value == 0)
            {
                return Id;
            }
            return Id + " " + (value > 0 ? "Positive" : "Negative");
        }
        #region Serialization
        /// <summary>
        /// Expects Init to have run so that ServiceSteps exists, and steps are matched to the save
        /// by position. The saved sources replace the current list entirely before the value is
        /// rebuilt.
        /// </summary>
        public void Deserialize(ISerializedData serializedData)
        {
            var serializedService = (serializedData as ServiceSerialized);

            for (int i = 0; i < ServiceSteps.Count; ++i)
            {
                // A null runtime step skips its saved slot.
                ServiceSteps.Values[i]?.Deserialize(serializedService.ServiceStepsSerialized[i]);
            }

            ServiceSource = new List<ServiceSource>(serializedService.ServiceSourceSerialized.Length);
            for (int i = 0; i < serializedService.ServiceSourceSerialized.Length; ++i)
            {
                ServiceSource.Add(new ServiceSource());
                ServiceSource[i]?.Deserialize(serializedService.ServiceSourceSerialized[i]);
            }
            // CurrentValue still holds the value computed before loading, so a mismatch only logs
            // a warning; the restored sources decide the result.
            if (CurrentValue != serializedService.CurrentValue)
            {
                TownManager.Instance.ServicesOwner.LogWarning($"Current value for service {Id} is different from the serialized value ! Perhaps a debug command has been used to modify a service's value ? Saved value : {serializedService.CurrentValue}, current value : {CurrentValue}", TPLib.Log.CLogLevel.Warning);
            }

            if (ServiceModifier != null)
            {
                ServiceModifier.Deserialize(serializedService.ServiceModifierSerialized);
            }

            // CurrentValue is reset and ChangeValue then recomputes from the restored sources,
            // with empty source text. The saved value only gates the early return on zero, so a
            // saved value of 0 passes a nonzero stand-in to keep the recompute running.
            CurrentValue = 0;
            ChangeValue(serializedService.CurrentValue != 0 ? serializedService.CurrentValue : float.Epsilon);
            // A group forwards activation to its members, which restore their own saved state, so
            // the group is skipped here.
            if (this is not ServiceGroup)
            {
                SetActivated(serializedService.Activated);
            }
        }

        /// <summary>
        /// Save payload. CurrentValue is the unclamped sum, and the step and source arrays are
        /// positional.
        /// </summary>
        [System.Serializable]
        public class ServiceSerialized : ISerializedData
        {
            public bool Activated { get; set; }
            public float CurrentValue { get; set; }
            public ServiceStep.ServiceStepSerialized[] ServiceStepsSerialized { get; set; }
            public ServiceSource.ServiceSourceSerialized[] ServiceSourceSerialized { get; set; }
            public ServiceModifier.ServiceModifierSerialized ServiceModifierSerialized { get; set; }
        }

        /// <summary>
        /// Writes one slot per step and per source and leaves null slots for null entries. Without
        /// a ServiceModifier, an empty modifier record is saved so that field is never null.
        /// </summary>
        public ISerializedData Serialize()
        {
            ServiceStep.ServiceStepSerialized[] serializedSteps = new ServiceStep.ServiceStepSerialized[ServiceSteps.Count]; ;
            if (ServiceSteps.Count != 0)
            {
                for (int i = 0; i < ServiceSteps.Count; ++i)
                {
                    if (ServiceSteps.Values[i] is not null)
                    {
                        serializedSteps[i] = ServiceSteps.Values[i].Serialize() as ServiceStep.ServiceStepSerialized;
                    }
                }
            }
            ServiceSource.ServiceSourceSerialized[] serializedSources = new ServiceSource.ServiceSourceSerialized[ServiceSource.Count];
            for (int i = 0; i < ServiceSource.Count; i++)
            {
                if (ServiceSource[i] != null)
                {
                    serializedSources[i] = ServiceSource[i].Serialize() as ServiceSource.ServiceSourceSerialized;
                }
            }
            var serializedModifier = new ServiceModifier.ServiceModifierSerialized();
            if (ServiceModifier != null)
            {
                serializedModifier = ServiceModifier.Serialize() as ServiceModifier.ServiceModifierSerialized;
            }

            return new ServiceSerialized
            {
                Activated = Activated,
                CurrentValue = CurrentValue,
                ServiceStepsSerialized = serializedSteps,
                ServiceSourceSerialized = serializedSources,
                ServiceModifierSerialized = serializedModifier,
            };
        }

        #endregion Serialization

        #region Tooltip
        public bool CanDisplayTooltip()
        {
            return true;
        }

        public string GetTitleTooltipText()
        {
            return Localizer.Get(NameLocaKey);
        }

        public StringCanDisplayTrait GetDescriptionTooltipText()
        {
            return Localizer.Get(DescriptionLocaKey);
        }

        /// <summary>
        /// Shows FinalValue followed by a percent sign inside the Number style, e.g. 42.5 becomes
        /// 42.5%.
        /// </summary>
        public string GetTotalValueTooltipText()
        {
            return $"<style=\"Number\">{string.Empty}{FinalValue.ToString() + "%"}</style>";
        }



        /// <summary>
        /// Builds the value breakdown: a fixed header, then category headers at importance 1 and
        /// entries at importance 2, matching sources by substrings of their names. For the peasant,
        /// artisan and noble classes only the first matching source is shown, with that class's
        /// villager count and the source amount. Every building and trait source is listed.
        /// </summary>
        public ImportanceString[] GetComputationDetailsTooltipTexts()
        {
            List<ImportanceString> returnSet = new()
            {
                new StringBuilder(Localizer.Get("Service_Tooltip_Fixed")).ToImportanceString()
            };

            // The Classes header appears only when some source name contains Class; the class
            // entries below are checked independently of it.
            var classes = ServiceSource.Find(x => x.GetSource().Contains("Class"));
            if (classes != null)
            {
                returnSet.Add(new StringBuilder(Localizer.Get("Service_Tooltip_Classes_Category")).ToImportanceString(1));
            }
            var peasants = ServiceSource.Find(x => x.GetSource().Contains("Peasant"));
            if (peasants != null)
            {
                var villagersCount = TownManager.Instance.VillagerOwner.GetVillagersOfClass("Peasant").Count;
                StringBuilder content = new StringBuilder(Localizer.Get(peasants.GetSource())).AppendSpace();
                content.Append("(").AppendFormat(NumberStyleFormat, string.Empty, villagersCount).Append("): ");
                content.AppendFormat(NumberStyleFormat, string.Empty, peasants.GetAmount());
                returnSet.Add(content.ToImportanceString(2));
            }
            var artisans = ServiceSource.Find(x => x.GetSource().Contains("Artisan"));
            if (artisans != null)
            {
                var villagersCount = TownManager.Instance.VillagerOwner.GetVillagersOfClass("Artisan").Count;
                StringBuilder content = new StringBuilder(Localizer.Get(artisans.GetSource())).AppendSpace();
                content.Append("(").AppendFormat(NumberStyleFormat, string.Empty, villagersCount).Append("): ");
                content.AppendFormat(NumberStyleFormat, string.Empty, artisans.GetAmount());
                returnSet.Add(content.ToImportanceString(2));
            }
            var patricians = ServiceSource.Find(x => x.GetSource().Contains("Noble"));
            if (patricians != null)
            {
                var villagersCount = TownManager.Instance.VillagerOwner.GetVillagersOfClass("Noble").Count;
                StringBuilder content = new StringBuilder(Localizer.Get(patricians.GetSource())).AppendSpace();
                content.Append("(").AppendFormat(NumberStyleFormat, string.Empty, villagersCount).Append("): ");
                content.AppendFormat(NumberStyleFormat, string.Empty, patricians.GetAmount());
                returnSet.Add(content.ToImportanceString(2));
            }

            var buildings = ServiceSource.FindAll(x => x.GetSource().Contains("Building"));
            if (buildings != null && buildings.Count > 0)
            {
                returnSet.Add(new StringBuilder(Localizer.Get("Service_Tooltip_Amenities_Category")).ToImportanceString(1));
                foreach (var building in buildings)
                {
                    StringBuilder content = new StringBuilder(Localizer.Get(building.GetSource())).Append(" : ");
                    content.AppendFormat(NumberStyleFormat, string.Empty, building.GetAmount());
                    returnSet.Add(content.ToImportanceString(2));
                }
            }
            var traits = ServiceSource.FindAll(x => x.GetSource().Contains("Trait"));
            if (traits != null && traits.Count > 0)
            {
                returnSet.Add(new StringBuilder(Localizer.Get("Service_Tooltip_Traits_Category")).ToImportanceString(1));
                foreach (var trait in traits)
                {
                    StringBuilder content = new StringBuilder(Localizer.Get(trait.GetSource())).Append(" : ");
                    content.AppendFormat(NumberStyleFormat, string.Empty, trait.GetAmount());
                    returnSet.Add(content.ToImportanceString(2));
                }
            }
            // The temporary block needs an event source and a modifier duration other than -1.
            // Only the first event source's amount is shown, together with the days left.
            var events = ServiceSource.FindAll(x => x.GetSource().Contains("Event"));
            if (events != null && events.Count > 0 && ServiceModifier.Duration != -1)
            {
                returnSet.Add(new StringBuilder().AppendLine().AppendLocalised("Service_Tooltip_Temporary").ToImportanceString());
                var eventOrigin = new StringBuilder(Localizer.Get("Service_Tooltip_Event_Category")).Append(" : ");
                eventOrigin.AppendFormat(NumberStyleFormat, string.Empty, events[0].GetAmount()).AppendSpace();
                eventOrigin.AppendFormat(Localizer.Get("Service_Tooltip_DaysLeft"), ServiceModifier.Duration);
                returnSet.Add(eventOrigin.ToImportanceString(1));
            }
            return returnSet.ToArray();
        }

        /// <summary>
        /// Lists only the RandomAddTraitServiceEffect effects of the step chosen from FinalValue.
        /// Each entry shows the chance as a percentage (0.25 becomes 25), the trait name and the
        /// day period.
        /// </summary>
        public EffectsTooltipData[] GetEffectsTooltipTexts()
        {
            string descriptionToUse = "Service_Effect_Description_RandomAddTraitServiceEffect";
            // This holds a step key, not an index, and is used directly as the ServiceSteps key.
            int currentStepIndex = FindCurrentStepKey();
            List<EffectsTooltipData> returnSet = new();
            if (ServiceSteps[currentStepIndex] != null)
            {
                var currentStep = ServiceSteps[currentStepIndex];
                if (currentStep.BaseServiceEffects != null)
                {
                    foreach (var effect in currentStep.BaseServiceEffects)
                    {
                        if (effect != null)
                        {
                            if (effect is RandomAddTraitServiceEffect randomAddTraitServiceEffect)
                            {
                                // TraitToAdd may be unassigned, so it is only dereferenced when set.
                                EffectsTooltipData returnData = new(Localizer.Format(descriptionToUse, randomAddTraitServiceEffect.ChancesToAdd * 100, randomAddTraitServiceEffect.TraitToAdd != null ? Localizer.Get(randomAddTraitServiceEffect.TraitToAdd.NameLocaKey) : string.Empty, randomAddTraitServiceEffect.DaysPeriod))
                                {
                                    ShouldDisplayTrait = randomAddTraitServiceEffect.TraitToAdd != null,
                                    Traits = randomAddTraitServiceEffect.TraitToAdd != null ? new RefTrait[] { randomAddTraitServiceEffect.TraitToAdd.ToRefTrait(TPLib.UI.Direction.Left) } : Array.Empty<RefTrait>()
                                };
                                returnSet.Add(returnData);
                            }
                        }
                    }
                }
            }
            return returnSet.ToArray();
        }

        /// <summary>
        /// Collects the trait of every RandomAddTraitServiceEffect in the step selected by
        /// FinalValue, in effect order.
        /// </summary>
        public Trait[] GetTraitsForTooltip()
        {
            List<Trait> returnSet = new();
            int currentStepIndex = FindCurrentStepKey();
            if (ServiceSteps[currentStepIndex] != null)
            {
                var currentStep = ServiceSteps[currentStepIndex];
                if (currentStep.BaseServiceEffects != null)
                {
                    foreach (var effect in currentStep.BaseServiceEffects)
                    {
                        if (effect != null)
                        {
                            if (effect is RandomAddTraitServiceEffect randomAddTraitServiceEffect)
                            {
                                returnSet.Add(randomAddTraitServiceEffect.TraitToAdd);
                            }
                        }
                    }
                }
            }
            return returnSet.ToArray();
        }

        public void TriggerRefreshTooltip()
        {
            OnRefreshTooltip?.Invoke();
        }
        #endregion Tooltip
    }
}
