/*
 * Keeps one class's satisfaction value between 0 and Boundary and maps it onto a sorted table of
 * steps, each with its own effects. Init links every step to the class, numbers the steps, clears
 * instance event subscribers and applies the start value. After that, IncreaseValue, DecreaseValue
 * and Deserialize all go through ChangeValue, which removes the old step's effects, enables the
 * new step's effects and raises events. The class is also its own tooltip client, reading the
 * current step's effects and traits.
 */
using Framework.Save;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Run.Misc;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Class;
using Kingdom.Run.Villager.Trait;
using Sirenix.Serialization;
using System;
using System.Collections.Generic;
using TPLib;
using TPLib.Localization;
using TPLib.Log;
using TPLib.UI;
using UnityEngine;
using UnityEngine.Serialization;

namespace Kingdom.Run.Building.Castle.Satisfaction
{
    [Serializable]
    public class ClassSatisfaction : ISerializable, TPLib.UI.Tooltips.TooltipClassInterface.ITooltipTitleClient, TPLib.UI.Tooltips.TooltipClassInterface.ITooltipClient, ITooltipDescriptionClient, ITooltipComputationClient, ITooltipValueClient, ITooltipEmphasisClient, ITooltipEffectsClient, ITooltipTraitsClient
    {
        #region Events

        public event Action OnSatisfactionChanged = () => { };
        public event Action OnTriedToDecreaseSatisfaction = () => { };
        public event Action OnTriedToIncreaseSatisfaction = () => { };

        /// <summary>
        /// Static, so one subscription hears step changes from every class; Init does not reset it.
        /// </summary>
        public static event Action<ClassSatisfaction> OnStepChanged = (a) => { };

        #endregion

        #region Properties

        [SerializeField][OdinSerialize]
        private SortedList<int, SatisfactionStep> satisfactionSteps = new SortedList<int, SatisfactionStep>();
        [SerializeField][Range(0, 1000)]
        private int boundary = 100;
        [SerializeField][Range(0, 1000)]
        private int startValue = 50;


        public int Boundary => boundary;
        public Class Class { get; set; }
        /// <summary>
        /// Position of the current key in sorted order, used to index sprites, colors and loca
        /// keys; with keys 0, 30, 70 and current key 30 this is 1.
        /// </summary>
        public int CurrentStepIndex => satisfactionSteps.IndexOfKey(CurrentStepKey);
        public string DescriptionLocaKey => $"SatisfactionTooltip_Description_{Class.Id}";
        /// <summary>
        /// -1 means no step is active yet, so the first ChangeValue has no old effects to remove.
        /// </summary>
        public int CurrentStepKey { get; private set; } = -1;
        public string Id
        {
            get
            {
                if (Class != null)
                    return Class.Id;
                return string.Empty;
            }
        }
        public SortedList<int, SatisfactionStep> SatisfactionSteps => satisfactionSteps;
        public int CurrentValue { get; private set; } = -1;

        #endregion

        public void DecreaseValue(int valueRemoved)
        {
            // A zero or negative amount is ignored outright and raises no event.
            if (valueRemoved > 0)
            {
                var newSatisfaction = Mathf.Max(CurrentValue - valueRemoved, 0);
                if (newSatisfaction != CurrentValue) ChangeValue(newSatisfaction);

                // Raised on every attempt with a positive amount, even when the value is already 0
                // and nothing changed.
                OnTriedToDecreaseSatisfaction.Invoke();
            }
        }

        /// <summary>
        /// With Boundary 100 and value 50 this gives 0.5, the fill ratio the gauges use.
        /// </summary>
        public float GetCompletion()
        {
            return (float)CurrentValue / (float)Boundary;
        }

        public void IncreaseValue(int valueAdded)
        {
            if (valueAdded > 0)
            {
                // Example: value 90, add 25, Boundary 100 gives Min(115, 100), so the value
                // becomes 100.
                var newSatisfaction = Mathf.Min(CurrentValue + valueAdded, Boundary);
                if (newSatisfaction != CurrentValue) ChangeValue(newSatisfaction);

                OnTriedToIncreaseSatisfaction.Invoke();
            }
        }

        /// <summary>
        /// Must run before anyone subscribes to the instance events, because it replaces them with
        /// empty handlers.
        /// </summary>
        public void Init()
        {
            // Resetting to -1 lets ChangeValue apply startValue even when it equals the value held
            // before Init.
            CurrentValue = -1;
            CurrentStepKey = -1;
            var keys = new List<int>(satisfactionSteps.Keys);
            for (int i = 0; i < satisfactionSteps.Count; i++)
            {
                // Steps are numbered in ascending key order, so a step's StepIndex matches
                // CurrentStepIndex while that step is current.
                satisfactionSteps[keys[i]].ClassLinked = Class;
                satisfactionSteps[keys[i]].StepIndex = i;
            }
            OnSatisfactionChanged = () => { };
            OnTriedToDecreaseSatisfaction = () => { };
            OnTriedToIncreaseSatisfaction = () => { };
            ChangeValue(startValue);
        }

        private void ChangeValue(int newValue)
        {
            // An equal value returns early, so there is no log, no effect change and no event.
            if (newValue == CurrentValue) return;

            TownManager.Instance.BuildingOwner.Log($"Changed the {Id} satisfaction value {CurrentValue} => {newValue}.");
            CurrentValue = newValue;


            var newStepIndex = FindCurrentStepKey();
            if (newStepIndex != CurrentStepKey)
            {
                TownManager.Instance.BuildingOwner.Log($"Changing the {Id} satisfaction to {newStepIndex}.");
                // The old step's effects are removed before the new step's effects are enabled.
                if (CurrentStepKey != -1 && satisfactionSteps[CurrentStepKey] != null) satisfactionSteps[CurrentStepKey].RemoveEffects();
                if (satisfactionSteps[newStepIndex] != null) satisfactionSteps[newStepIndex].EnableEffects();

                CurrentStepKey = newStepIndex;
                OnStepChanged(this);
            }
            else
            {
                TownManager.Instance.BuildingOwner.Log($"The {Id} satisfaction is still {CurrentStepIndex}.");
            }

            // Raised on every real value change, whether or not the step changed.
            OnSatisfactionChanged();
            OnRefreshTooltip?.Invoke();
        }

        /// <summary>
        /// Walks the keys in ascending order and keeps the last key not above CurrentValue; the
        /// first key is the floor and is used even when the value is below it. Keys 0, 30, 70 with
        /// value 50: start at 0, 50 &gt;= 30 keeps 30, 50 &lt; 70 stops, giving 30. At least one
        /// step is required, since steps[0] is read.
        /// </summary>
        private int FindCurrentStepKey()
        {
            var steps = new List<int>(satisfactionSteps.Keys);
            var currentStepKey = steps[0];
            for (int i = 1; i < satisfactionSteps.Count; i++)
            {
                if (CurrentValue < steps[i])
                    break;

                currentStepKey = steps[i];
            }

            return currentStepKey;
        }

        public virtual void Deserialize(ISerializedData serializedData)
        {
            var data = serializedData as ClassSatisfactionSerialized;
            // Going through ChangeValue means a loaded value also switches step effects and raises
            // events; the Id in the data is not read here.
            ChangeValue(data.Value);
        }

        public virtual ISerializedData Serialize()
        {
            var data = new ClassSatisfactionSerialized
            {
                Id = Class.Id,
                Value = CurrentValue
            };

            return data;
        }

        public class ClassSatisfactionSerialized : ISerializedData
        {
            public string Id { get; set; }
            public int Value { get; set; }
        }

        public event Action OnRefreshTooltip;

        public bool CanDisplayTooltip() => true;
        /// <summary>
        /// Appends a percent sign to the raw value, so 50 shows as 50%.
        /// </summary>
        public string GetTotalValueTooltipText() => $"<style=\"Number\">{string.Empty}{CurrentValue + "%"}</style>";
        public ImportanceString[] GetComputationDetailsTooltipTexts() => new[] { new ImportanceString(Localizer.Get("SatisfactionTooltip_Value_Detail")) };
        public StringCanDisplayTrait GetDescriptionTooltipText() => Localizer.Get($"SatisfactionTooltip_Description_{Id}");
        public string GetTitleTooltipText() => Localizer.Format("SatisfactionTooltip_Title", Localizer.Get(Class.NameLocaKey));
        /// <summary>
        /// Emphasis text appears only on the lowest step, index 0, and is null otherwise.
        /// </summary>
        public string GetEmphasisTooltipText() => CurrentStepIndex == 0 ? Localizer.Format("SatisfactionTooltip_LowLevelDescription", Localizer.Get(Class.NameLocaKey)) : null;
        public ScaledSprite GetEmphasisTooltipIcon() => null;

        /// <summary>
        /// Collects the traits of the current step's AddTraitSatisfactionEffect entries, and
        /// returns null when the step or its effect array is null.
        /// </summary>
        public Trait[] GetTraitsForTooltip()
        {
            var traits = new List<Trait>();
            if (SatisfactionSteps[CurrentStepKey] == null || SatisfactionSteps[CurrentStepKey].SatisfactionEffects == null)
                return null;

            foreach (var item in SatisfactionSteps[CurrentStepKey].SatisfactionEffects)
            {
                if (item is AddTraitSatisfactionEffect trait)
                {
                    traits.Add(trait.Trait);
                }
            }

            return traits.ToArray();
        }

        /// <summary>
        /// Builds one tooltip entry per effect of the current step from its localized description;
        /// effects that add a trait also carry that trait for display.
        /// </summary>
        public EffectsTooltipData[] GetEffectsTooltipTexts()
        {
            var effectsDatas = new List<EffectsTooltipData>();

            if (SatisfactionSteps[CurrentStepKey] == null || SatisfactionSteps[CurrentStepKey].SatisfactionEffects == null)
                return null;

            foreach (var item in SatisfactionSteps[CurrentStepKey].SatisfactionEffects)
            {
                var effectData = new EffectsTooltipData(item.DescriptionLoca);
                if (item is AddTraitSatisfactionEffect addStatisticEffect)
                {
                    effectData.ShouldDisplayTrait = addStatisticEffect.Trait != null;
                    effectData.Traits = new RefTrait[] { addStatisticEffect.Trait.ToRefTrait(TPLib.UI.Direction.Right) };
                }
                effectsDatas.Add(effectData);
            }

            return effectsDatas.ToArray();
        }
    }
}
