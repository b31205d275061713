/*
 * Defines the base for numeric stats and the holder of each stat's bonuses. A stat's final value
 * is its flat value plus its StatBonus, clamped to the subclass's Boundaries. That bonus combines
 * a trait bonus on the instance with a building bonus kept in a static table keyed by stat id.
 * Init creates the StatBonus, so until it runs GetFinalValue returns the raw flat value. Value and
 * bonus changes raise the value, change and tooltip-refresh notifications. The same object answers
 * the tooltip interfaces, building its description and breakdown lines from the owning villager's
 * traits, relations and work building.
 */
#define UNITY_ASSERTIONS
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Framework;
using Framework.Save;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem;
using TooltipClientInterfaces = Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions;
using Kingdom.Application.Localisation;
using Kingdom.Application.Localisation.TextFormatting;
using Kingdom.Run.Building.BuildingProduction;
using Kingdom.Run.Stat.CustomizedStat;
using Kingdom.Run.Villager.Trait;
using Kingdom.Run.Villager.Trait.TraitEffect;
using Kingdom.Run.Villager.Work;
using Sirenix.OdinInspector;
using TPLib;
using TPLib.Localization;
using TPLib.UI.Tooltips;
using TooltipClassInterface = TPLib.UI.Tooltips.TooltipClassInterface;
using UnityEngine;

namespace Kingdom.Run.Stat
{
    /// <summary>
    /// Holds the two bonus sources for one stat. Stat must be set before ChangeTraitBonus or
    /// GetBuildingBonus is called, as both dereference it; Stat.Init sets it.
    /// </summary>
    public class StatBonus
    {
        #region static properties
        /// <summary>
        /// Shared by every StatBonus across all owners, so a building bonus stored under a stat id
        /// applies to every stat with that id. Editing it raises no change notification.
        /// </summary>
        public static Dictionary<string, float> BuildingBonus { get; private set; } = new Dictionary<string, float>();
        #endregion

        #region public properties
        public Stat Stat { get; set; }
        
        public float TraitBonus { get; private set; }
        #endregion

        /// <summary>
        /// Adds to any existing entry rather than replacing it: calling with 5 and then -2 for the
        /// same id leaves 3. The first call for an id just stores the value.
        /// </summary>
        public static void ChangeBuildingBonus(string statId, float newValue)
        {
            if (!BuildingBonus.ContainsKey(statId))
            {
                BuildingBonus.Add(statId, newValue);

                return;
            }

            BuildingBonus[statId] += newValue;
        }

        /// <summary>
        /// Clears building bonuses for every stat id at once; trait bonuses already on instances
        /// are untouched.
        /// </summary>
        public static void ResetStatBonus()
        {
            BuildingBonus.Clear();
        }
        
        public void ChangeTraitBonus(float valueAdded)
        {
            // A zero change is dropped so listeners are not notified when nothing moved.
            if(valueAdded == 0) return;
            
            TraitBonus += valueAdded;
            // Pushes the new final value out through the owning stat's notifications.
            Stat.OnBonusValueChanged();
        }
        
        public float GetBuildingBonus()
        {
            // An id with no entry counts as no bonus.
            if (!BuildingBonus.ContainsKey(Stat.Id)) return 0.0f;
            
            return BuildingBonus[Stat.Id];
        }
        
        public float GetStatBonus()
        {
            // Example: a trait bonus of 2 and a building bonus of 3 give 5, before the stat clamps
            // the total.
            return TraitBonus + GetBuildingBonus();
        }
    }
    
    /// <summary>
    /// Abstract base for stats; subclasses supply Boundaries, CreateInstance and Serialize. Because
    /// stats are ScriptableObjects, configuration moves from an asset onto a created instance
    /// through Copy or CopyStat.
    /// </summary>
    public abstract class Stat : SerializedScriptableObject, ISerializable,
        TooltipClassInterface.ITooltipTitleClient, TooltipClassInterface.ITooltipClient, TooltipClientInterfaces.ITooltipDescriptionClient, TooltipClientInterfaces.ITooltipValueClient, TooltipClientInterfaces.ITooltipComputationClient
    {
        #region public enums
        /// <summary>
        /// Base save payload. Deserialize expects an instance of this type and restores only Value
        /// from it.
        /// </summary>
        public abstract class StatSerialized : ISerializedData
        {
            public float Value { get; set; }
        }
        
        /// <summary>
        /// The category selects which description and which computation breakdown the tooltip
        /// shows; CaracAverage also changes the title.
        /// </summary>
        public enum StatCategory
        {
            None,
            Condition = 1,
            Characteristic = 2,
            Skill = 3,
            CaracAverage = 4
        }
        
        public static class Constants
        {
            public const string StyleIcon = "{0}Icon";
        }
        #endregion
        
        #region public properties
        public abstract Vector2 Boundaries { get; }

        /// <summary>
        /// Both localisation keys are built from id, so each id needs matching Stat_Name_ and
        /// Stat_Description_ entries.
        /// </summary>
        public string DescriptionLocaKey => "Stat_Description_" + id;

        public float FlatValue { get; protected set; }

        public string Id => id;
        
        public string NameLocaKey => "Stat_Name_" + id;

        public string StylizedLocalizedName
        {
            get
            {
                // Each read clears and refills a builder owned by this instance, and the returned
                // string is a new copy. IconText and ColoredLocalizedName use their own builders,
                // so evaluating them here does not clear this one mid-build.
                stylizedLocalizedNameStrBldr.Clear();
                return stylizedLocalizedNameStrBldr.Append(IconText).AppendUnbreakableSpace().Append(ColoredLocalizedName).ToString();
            }
        }
        
        public string StylizedSmallLocalizedName
        {
            get
            {
                // Shares its builder with StylizedLocalizedName and uses the same clear-then-build
                // pattern, with the reduced icon.
                stylizedLocalizedNameStrBldr.Clear();
                return stylizedLocalizedNameStrBldr.Append(SmallIconText).AppendUnbreakableSpace().Append(ColoredLocalizedName).ToString();
            }
        }
        
        public string IconText
        {
            get
            {
                iconTextStrBldr.Clear();
                // Produces a rich-text sprite tag whose name is the stat id.
                return iconTextStrBldr.AppendFormat("<sprite name=\"{0}\">", id).ToString();
            }
        }
        
        public string SmallIconText
        {
            get
            {
                iconTextStrBldr.Clear();
                return iconTextStrBldr.AppendFormat("<size=80%><sprite name=\"{0}\"></size>", id).ToString();
            }
        }

        public string ColoredLocalizedName
        {
            get
            {
                coloredLocalizedNameStrBldr.Clear();
                // Wraps the localised name in a text style named after the id, which gives each
                // stat its own look.
                return coloredLocalizedNameStrBldr.AppendFormat("<style={0}>", id).AppendLocalised(NameLocaKey).Append("</style>").ToString();
            }
        }

        /// <summary>
        /// Null until Init runs; GetFinalValue checks it to decide whether to add bonuses and
        /// clamp.
        /// </summary>
        public StatBonus StatBonus { get; protected set; }

        public StatsOwner StatsOwner { get; set; }

        public float StartValue { get; protected set; }
        #endregion
        
        #region public event
        /// <summary>
        /// Events start with empty handlers so they can be raised without a null check.
        /// </summary>
        public event Action<float> OnCurrentValueChanged = _ => {};

        public event Action OnStatChanged = () => {};
        /// <summary>
        /// A public field rather than an event, so outside code can replace it or set it to null;
        /// that is why it is invoked with ?. everywhere.
        /// </summary>
        public Action<Stat> OnThisStatChanged = _ => {};
        #endregion
        
        #region public abstract methods
        public abstract Stat CreateInstance();
        public abstract Framework.Save.ISerializedData Serialize();
        #endregion
        
        #region public methods
        /// <summary>
        /// Copies only configuration (id, display flags and category) from the customised stat's
        /// underlying stat. Values and bonuses are not copied.
        /// </summary>
        public virtual void Copy(CustomizedStat.CustomizedStat customizedStatToCopy)
        {
            id = customizedStatToCopy.Stat.id;
            showAsPercentage = customizedStatToCopy.Stat.showAsPercentage;
            showAsBonus = customizedStatToCopy.Stat.showAsBonus;
            statCategory = customizedStatToCopy.Stat.statCategory;
        }
        
        /// <summary>
        /// Copies the same fields as Copy, taken directly from another stat; StatGroup extends this
        /// to clone its members.
        /// </summary>
        public virtual void CopyStat(Stat statToCopy)
        {
            id = statToCopy.id;
            showAsPercentage = statToCopy.showAsPercentage;
            showAsBonus = statToCopy.showAsBonus;
            statCategory = statToCopy.statCategory;
        }

        public float GetCurrentPercentage()
        {
            // Measured against the upper bound alone, ignoring the lower bound. A final value of
            // 50 with bounds (0, 200) gives 0.25, and bounds (20, 200) still give 0.25, unlike
            // GetCurrentRatio.
            return GetFinalValue() / Boundaries.y;
        }

        /// <summary>
        /// Position within the bounds from 0 to 1. For bounds (0, 100) and a value of 25, the
        /// result is 0.25.
        /// </summary>
        public float GetCurrentRatio()
        {
            return (GetFinalValue() - Boundaries.x) / Boundaries.Length();
        }

        public virtual float GetFinalValue()
        {
            // Before Init there is no bonus holder, so the flat value is returned unclamped.
            if(StatBonus == null) return FlatValue;
            
            // Example: flat 90 plus a bonus of 20 with bounds (0, 100) clamps to 100; flat 5 with
            // a bonus of -10 clamps to 0.
            return Mathf.Clamp((FlatValue + StatBonus.GetStatBonus()), Boundaries.x, Boundaries.y);
        }

        public virtual void Init(bool reset = false)
        {
            // A fresh holder discards any earlier trait bonus, while building bonuses survive in
            // the static table. The base ignores reset; StatGroup uses it.
            StatBonus = new StatBonus{Stat = this};
            // Runs after the holder exists, so listeners receive a final value that includes
            // bonuses.
            SetFlatValue(StartValue);
        }

        /// <summary>
        /// Called by StatBonus after a trait bonus change. Raises the value event with the new
        /// final value, then the change, per-stat and tooltip notifications, in that order.
        /// </summary>
        public void OnBonusValueChanged()
        {
            OnCurrentValueChanged(GetFinalValue());
            OnStatChanged();
            OnThisStatChanged?.Invoke(this);
            OnRefreshTooltip();
        }
        
        /// <summary>
        /// The base version does not store newValue; it only raises the notifications with the
        /// current final value. FlatValue has a protected setter for overrides to use.
        /// </summary>
        public virtual void SetFlatValue(float newValue)
        {
            OnCurrentValueChanged(GetFinalValue());
            OnStatChanged();
            OnThisStatChanged?.Invoke(this);
            OnRefreshTooltip();
        }

        /// <summary>
        /// Gets the formated string.
        /// </summary>
        /// <returns>The formated string.</returns>
        /// <param name="value">The value to format.</param>
        /// <param name="showMax">If set to <c>true</c> show max.</param>
        /// <param name="forceShowAsBonus">If set to <c>true</c> show the value as a bonus.</param>
        public string GetFormatedString(float value, bool showMax = false, bool forceShowAsBonus = false)
        {
            // Example: a value of 40 with showMax on a stat bounded at 100 gives 40/100, each part
            // formatted by FormatValue.
            return FormatValue(value, forceShowAsBonus) + (showMax ? "/" + FormatValue(Boundaries.y) : string.Empty);
        }

        /// <summary>
        /// Gets a string with humanized current, min and max values
        /// </summary>
        /// <returns>The string.</returns>
        public override string ToString()
        {
            // Example: a final value of 25 with bounds (0, 100) and no display flags gives "25
            // (from 0 to 100)".
            return FormatValue(GetFinalValue()) + " (from " + FormatValue(Boundaries.x) + " to " + FormatValue(Boundaries.y) + ")";
        }
        #endregion

        #region protected methods
        protected virtual string FormatValue(float value, bool forceShowAsBonus = false)
        {
            // Rounds through decimal to two places, so 3.14159 gives 3.14. Applies the bonus
            // display when either the asset flag or the caller asks for it, then appends % for
            // percentage stats.
            return Math.Round((decimal)value, 2).ShowAsBonus(showAsBonus | forceShowAsBonus) + (showAsPercentage ? "%" : string.Empty);
        }
        
        protected virtual void LogFlatValueChanged(float newValue, float oldValue)
        {
            // Reads both StatsOwner and its CanDieOwner, so both must be set. The message prints
            // oldValue next to the current FlatValue, so call this after the new value is stored.
            StatsOwner.Log($"Trying to set the {GetType().Name} {Id} of {StatsOwner.CanDieOwner.Id} flat value to {newValue}. {Id}: {oldValue} => {FlatValue}");
        }
        
        /// <summary>
        /// Kept apart from StatValueChanged so StatGroup can subscribe each to the matching event
        /// of a member stat and override the value part.
        /// </summary>
        protected virtual void StatChanged()
        {
            OnStatChanged();
            OnThisStatChanged?.Invoke(this);
            OnRefreshTooltip();
        }
        
        protected virtual void StatValueChanged(float value)
        {
            OnCurrentValueChanged(value);
        }
        #endregion

        #region ISerializable
        public virtual void Deserialize(Framework.Save.ISerializedData serializedData)
        {
            // Expects a StatSerialized; any other payload makes the cast null, and reading Value
            // then throws. Restoring goes through SetFlatValue, so it raises the change
            // notifications.
            StatSerialized statSerialized = serializedData as StatSerialized;

            SetFlatValue(statSerialized.Value);
        }
        #endregion
        
        public virtual bool CanDisplayTooltip() => true;
        
        #region title & description & value
        public virtual string GetTitleTooltipText()
        {
            // Every CaracAverage stat shares one title key instead of using its own name.
            string titleLocaKey = Category == StatCategory.CaracAverage ? "Stat_Name_CaracAverage" : NameLocaKey;
            return Localizer.Get(titleLocaKey);
        }

        public virtual TooltipClientInterfaces.StringCanDisplayTrait GetDescriptionTooltipText()
        {
            // None and Condition show only their localised description. Characteristic, skill and
            // average stats also list the works that use them.
            string tooltipText = statCategory switch
            {
                StatCategory.None => Localizer.Get(DescriptionLocaKey),
                StatCategory.Condition => Localizer.Get(DescriptionLocaKey),
                StatCategory.Characteristic => GetComplexDescription(),
                StatCategory.Skill => GetComplexDescription(),
                StatCategory.CaracAverage => GetComplexDescription(),
                _ => string.Empty
            };
            return tooltipText;
        }

        public virtual string GetTotalValueTooltipText()
        {
            // A group shows the average of its members rather than their sum: a total of 150 over
            // 3 members shows 50.
            if (this is StatGroup statGroup)
            {
                return $"<style=\"Number\">{string.Empty}{(statGroup.GetFinalValue() / statGroup.GroupedStats.Length).RoundToNearest():#0.##}</style>";
            }
            // The #0.## format keeps at most two decimals and at least one integer digit, so 0.5
            // shows as 0.5 and 12 as 12.
            return $"<style=\"Number\">{string.Empty}{GetFinalValue():#0.##}</style>";
        }
        #endregion
        
        #region Computation details
        public virtual TooltipClientInterfaces.ImportanceString[] GetComputationDetailsTooltipTexts()
        {
            // CaracAverage and any other value fall through to null; StatGroup overrides this
            // method with its own breakdown.
            switch (statCategory)
            {
                case StatCategory.None:
                case StatCategory.Condition:
                    return GetConditionsStatComputationDetails();
                case StatCategory.Characteristic:
                case StatCategory.Skill:
                    return GetSkillCharacStatComputationsDetails();
            }

            return null;
        }
        
        TooltipClientInterfaces.ImportanceString[] GetSkillCharacStatComputationsDetails()
        {
            // The base line shows the raw flat value without bonuses.
            StringBuilder baseSb = new StringBuilder().AppendFormatLocalised("Stat_Tooltip_Base", $"<style=\"Number\">{string.Empty}{FlatValue}</style>");
            float traitBonus = 0.0f;
            // Without an owner the trait total stays 0, but both lines are still produced.
            if (StatsOwner != null)
            {
                foreach (KeyValuePair<string, Trait> traitPair in StatsOwner.Villager.TraitsOwner.Traits)
                {
                    if (traitPair.Value == null) continue;
                    if (traitPair.Value.RefTraitEffects == null) continue;
                    for (int k = 0; k < traitPair.Value.RefTraitEffects.Length; k++)
                    {
                        if (traitPair.Value.RefTraitEffects[k] is AffectStatTraitEffect ate)
                        {
                            // Only visible traits count, and only effects aimed at this stat's id.
                            // Instant and lasting effects are summed alike here, unlike in the
                            // condition breakdown.
                            if (traitPair.Value.Visible && ate.AffectedStat.id == id)
                            {
                                if (ate.Instant == false)
                                {
                                    traitBonus += ate.StatBonusAmount;
                                }
                                else
                                {
                                    traitBonus += ate.StatBonusAmount;
                                }
                            }
                        }
                    }
                }
            }
            // Totals of zero or more get an explicit +, while negatives already carry their minus.
            // Traits of +2 and -5 give -3; a single +2 gives +2.
            StringBuilder traitSb = new StringBuilder().AppendLocalised("Stat_Tooltip_Trait").AppendSpace().AppendFormat("<style=\"Number\">{0}{1}</style>", traitBonus < 0 ? string.Empty : "+", traitBonus.ToString("#0.##"));
            
            // Importance 0 for the base line and 1 for the trait line.
            return new TooltipClientInterfaces.ImportanceString[] { baseSb.ToImportanceString(0), traitSb.ToImportanceString(1) };
        }
        
        /// <summary>
        /// Like the skill breakdown, a stat without an owner keeps every line, with the relation,
        /// work and trait totals at 0.
        /// </summary>
        TooltipClientInterfaces.ImportanceString[] GetConditionsStatComputationDetails()
        {
            // Header line for the per-month changes that follow.
            string relationsLoss = Localizer.Get("Stat_Tooltip_EachMonth");
            float relationsBonus = 0.0f;
            // The owner check sits in the loop condition, so a stat without an owner skips the
            // loop and keeps a total of 0. Each relation contributes the matching stat effects of
            // its current trait.
            for (int givePairs = 0; StatsOwner != null && givePairs < StatsOwner.Villager.SocialRelations.Relations.Count; givePairs++)
            {
                foreach (TraitEffect traitEffect in StatsOwner.Villager.SocialRelations.Relations[givePairs].GetCurrentTrait().RefTraitEffects)
                {
                    if (traitEffect is AffectStatTraitEffect receiveTraitEffect)
                    {
                        if (receiveTraitEffect.AffectedStat.id == id)
                        {
                            relationsBonus += receiveTraitEffect.StatBonusAmount;
                        }
                    }
                }
            }
            // Condition lines use one decimal (#0.#) and add no + sign.
            StringBuilder relationsSb = new StringBuilder().AppendLocalised("Stat_Tooltip_Relations").AppendSpace().
                AppendFormat("<style=\"Number\">{0}{1}</style>", string.Empty, relationsBonus.ToString("#0.#"));
            
            float workLoss = 0.0f;
            // Only a villager in a WorkerSlot gets work losses; any other slot type leaves the
            // total at 0.
            if(StatsOwner != null && StatsOwner.Villager.BuildingSlot != null)
            {
                if(StatsOwner.Villager.BuildingSlot is WorkerSlot workerSlot)
                {
                    foreach (BuildingProductionEffect productionEffect in StatsOwner.Villager.BuildingSlot.Building.BuildingEffects
                                 .ProductionsEffects.Effects)
                    {
                        if (productionEffect is DecreaseStatByClassEffect bpe)
                        {
                            // Both kinds of decrease effect subtract their per-worker value, so a
                            // decrease of 3 appears as -3.
                            if (bpe.StatDecreased.id == id) workLoss -= bpe.GetValue(workerSlot);
                        }
                        else if (productionEffect is DecreaseStatEffect bpe2)
                        {
                            if (bpe2.StatDecreased.id == id) workLoss -= bpe2.GetValue(workerSlot);
                        }
                    }
                }   
            }
            
            StringBuilder workSb = new StringBuilder().AppendLocalised("Stat_Tooltip_Work").AppendSpace().
                AppendFormat("<style=\"Number\">{0}{1}</style>", string.Empty, workLoss.ToString("#0.#"));

            float traitBonus = 0.0f;
            float traitLoss = 0.0f;
            if (StatsOwner != null)
            {
                foreach (KeyValuePair<string, Trait> traitPair in StatsOwner.Villager.TraitsOwner.Traits)
                {
                    if (traitPair.Value == null) continue;
                    if (traitPair.Value.RefTraitEffects == null) continue;
                    for (int k = 0; k < traitPair.Value.RefTraitEffects.Length; k++)
                    {
                        if (traitPair.Value.RefTraitEffects[k] is AffectStatTraitEffect ate)
                        {
                            if (traitPair.Value.Visible && ate.AffectedStat.id == id)
                            {
                                // Lasting effects feed the per-month trait line whatever their
                                // sign. Instant effects count only when negative and go to the
                                // one-off loss line, so an instant gain is not shown.
                                if (ate.Instant == false)
                                {
                                    traitBonus += ate.StatBonusAmount;
                                }
                                else if(ate.StatBonusAmount < 0.0f)
                                {
                                    traitLoss += ate.StatBonusAmount;
                                }
                            }
                        }
                    }
                }
            }
            StringBuilder traitSb = new StringBuilder().AppendLocalised("Stat_Tooltip_Trait").AppendSpace().AppendFormat("<style=\"Number\">{0}{1}</style>", string.Empty, traitBonus.ToString("#0.#"));
            
            // Header for one-off losses that are not tied to time.
            string lossWithoutTimeMsg = Localizer.Get("Stat_Tooltip_StaticLost");
            
            StringBuilder traitSb2 = new StringBuilder().AppendLocalised("Stat_Tooltip_Trait").AppendSpace().AppendFormat("<style=\"Number\">{0}{1}</style>", string.Empty, traitLoss.ToString("#0.#"));
            
            return new TooltipClientInterfaces.ImportanceString[]
            {
                relationsLoss.ToImportanceString(0),
                relationsSb.ToImportanceString(1),
                workSb.ToImportanceString(1),
                traitSb.ToImportanceString(1),
                lossWithoutTimeMsg.ToImportanceString(0),
                traitSb2.ToImportanceString(1)
            };
        }
        #endregion
        
        string GetComplexDescription()
        {
            StringBuilder tooltipText = new StringBuilder();
            
            // Lists the works that depend on this stat; if there are none, only the description
            // remains.
            List<Work> works = Work.GetWorksByStat(this);
            if (works != null && works.Count > 0)
            {
                // Work names are formatted against the owning villager when there is one,
                // otherwise against a neutral actor with male text gender.
                ITextActor textActor = StatsOwner != null ? StatsOwner.Villager : (ITextActor)new EmptyTextActor(TextGender.Male);
                
                List<string> worksLocais = new List<string>();
                foreach (Work work in works)
                {
                    string localizedWorkName = TPSingleton<TextFormattingManager>.Instance.Format(work.GetLocalizedWorkName(), textActor);
                    worksLocais.Add(localizedWorkName);
                }

                // Sorted with the default string comparer, so the order follows the localised
                // names rather than the works list.
                List<string> orderWorkLocais = worksLocais.OrderBy(x => x).ToList();
                StringBuilder worksListSb = new StringBuilder();
                for (int k = 0; k < orderWorkLocais.Count; k++)
                {
                    // Each work gets its own line: a space, a dash, a space and the name in bold.
                    worksListSb.AppendLine().AppendSpace().Append("-").AppendSpace().AppendFormat("<b>{0}</b>", orderWorkLocais[k]);
                }

                // Other categories add nothing here; this method is only called for the three
                // listed.
                switch (statCategory)
                {
                    case StatCategory.Characteristic:
                        tooltipText.AppendFormatLocalised("Stat_Carac_CommonDescription", worksListSb.ToString());
                        break;
                    case StatCategory.Skill:
                        tooltipText.AppendFormatLocalised("Stat_Skill_CommonDescription", worksListSb.ToString());
                        break;
                    case StatCategory.CaracAverage:
                        tooltipText.AppendFormatLocalised("Stat_AverageCarac_CommonDescription", worksListSb.ToString());
                        break;
                }
            }
            
            // Two line breaks separate the works block from the description, but only when a works
            // block was written.
            if (string.IsNullOrEmpty(tooltipText.ToString()) == false)
            {
                tooltipText.AppendLine(string.Empty).AppendLine(string.Empty);
            }

            // TryGet lets a stat without a description key show just the works list.
            if (Localizer.TryGet(DescriptionLocaKey, out var descriptionText))
            {
                tooltipText.Append(descriptionText);
            }

            return tooltipText.ToString();
        }
        
        #region private properties
        /// <summary>
        /// Source of every localisation key, style name and sprite name this class builds.
        /// </summary>
        [SerializeField] private string id = string.Empty;
        /// <summary>
        /// Defaults to Condition, so a stat left unset shows the condition breakdown.
        /// </summary>
        [SerializeField] private StatCategory statCategory = StatCategory.Condition;

        /// <summary>
        /// Builders reused on each read by the name and icon getters; each stat has its own.
        /// </summary>
        private StringBuilder stylizedLocalizedNameStrBldr = new StringBuilder();
        private StringBuilder iconTextStrBldr = new StringBuilder();
        private StringBuilder coloredLocalizedNameStrBldr = new StringBuilder();
        
        [SerializeField] private bool showAsPercentage = false;
        [SerializeField] private bool showAsBonus = false;
        #endregion

        public StatCategory Category => statCategory;
        /// <summary>
        /// Raised last in each notification sequence, after the value and change notifications.
        /// </summary>
        public event Action OnRefreshTooltip = () => {};
    }
}
