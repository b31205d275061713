/*
 * Defines a villager trait as a ScriptableObject: authored fields set its category, quality,
 * duration, tag, incompatibilities and template effects, and runtime copies are built from a
 * template asset with Copy, which also clones each template effect. Init links the cloned effects
 * back to the trait and enables them. EnableTraitEffects hooks scene restart and, for
 * non-permanent traits, the day-passing event, which counts RemainingDays down until TraitsOwner
 * removes the trait. Saving stores only the trait id and runtime state, so loading needs
 * Deserialize (copy the template found by id) before DeserializeContent (restore counters and
 * effect state by index). The tooltip interfaces build title, description, effects and
 * remaining-days text, refreshing while the countdown changes.
 */
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using System;
using System.Text;
using TPLib;
using DG.Tweening;
using Kingdom.Run.Resource;
using Kingdom.Run.Timing;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Identity;
using Framework.Save;
using Kingdom.Run.Villager.Trait.TraitEffect;
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.ScriptableData;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using TPLib.Localization;
using TPLib.Log;
using TPLib.UI.Tooltips.TooltipClassInterface;
using UnityEngine;

namespace Kingdom.Run.Villager.Trait
{

    [CreateAssetMenu(menuName = "Kingdom/Trait/Trait", fileName = "Trait 01")]
    public class Trait : SerializedScriptableObject, ISerializable, IIdentifiableScriptableObject, ITooltipTitleClient, TPLib.UI.Tooltips.TooltipClassInterface.ITooltipClient, ITooltipDescriptionClient, ITooltipEffectsClient, ITooltipValueClient, IClientUtilsSetter, IClientUtilsRemoteEvent
    {
        /// <summary>
        /// Save record for one trait: the template id plus runtime state, with effect records
        /// stored in the same order as TraitEffects and matched by index on load.
        /// </summary>
        public class TraitSerialized : ISerializedData
        {
            public bool HasBeenLearned { get; set; }
            public int RemainingDays { get; set; }
            public TraitEffect.TraitEffect.TraitEffectSerialized[] TraitEffectsSerialized { get; set; }
            public string TraitId { get; set; }
            public int Level { get; set; }
            public bool IsDormant { get; set; }
            public int AspirationEvolCycle { get; set; }

            /// <summary>
            /// Returns a blank Trait with no authored data; it has to be filled, for example
            /// through Deserialize, before use.
            /// </summary>
            public virtual Trait CreateInstance()
            {
                return CreateInstance<Trait>();
            }

            /// <summary>
            /// Shows the record as its trait id.
            /// </summary>
            public override string ToString()
            {
                return TraitId;
            }
        }

        /// <summary>
        /// Day counts down daysDuration; Age counts down the days left until the villager reaches
        /// ageDuration (see ResetTimer).
        /// </summary>
        public enum EnumDurationType
        {
            None = -1,
            Day = 0,
            Age = 1
        }

        #region Enum

        public enum EnumCategory
        {
            Relation = 0,
            Identity = 1,
            Life = 2,
            Quality = 3,
            Physical = 4
        }

        /// <summary>
        /// The sub-enums below reuse these numeric values so GetSubCategory can cast them straight
        /// into this enum.
        /// </summary>
        public enum EnumSubCategory
        {
            None = -1,
            Personnality = 0,
            Congenital = 1,
            Life = 2,
            Aspiration = 3,
            Work = 4,
            Need = 5,
            Service = 6
        }

        /// <summary>
        /// Personnality and Congenital match EnumSubCategory values 0 and 1; AspirationWork is not
        /// a sub-category itself but tells GetSubCategory to read subCategoryIdentityAspirationWork
        /// instead, since casting its 2 would give Life.
        /// </summary>
        public enum EnumSubCategoryIdentity
        {
            Personnality = 0,
            Congenital = 1,
            AspirationWork = 2
        }

        /// <summary>
        /// Values 3 and 4 match EnumSubCategory.Aspiration and Work.
        /// </summary>
        public enum EnumSubCategoryIdentityAspirationWork
        {
            Aspiration = 3,
            Work = 4
        }

        /// <summary>
        /// Values 5 and 6 match EnumSubCategory.Need and Service.
        /// </summary>
        public enum EnumSubCategoryQuality
        {
            Need = 5,
            Service = 6
        }

        public enum EnumQuality
        {
            EpicBad = 0,
            Bad = 1,
            Good = 2,
            EpicGood = 3,
            Neutral = 4
        }

        #endregion

        #region Fields

        /// <summary>
        /// Builds the localization keys and is the key used to find the template in TraitItems when
        /// loading.
        /// </summary>
        [SerializeField]
        private string id = string.Empty;
        [SerializeField]
        private EnumCategory category = 0;
        [SerializeField]
        private EnumSubCategoryIdentity subCategoryIdentity = 0;
        [SerializeField]
        private EnumQuality quality = EnumQuality.Bad;
        [SerializeField]
        private EnumSubCategoryQuality subCategoryQuality = EnumSubCategoryQuality.Need;
        /// <summary>
        /// Read only when category is Identity and subCategoryIdentity is AspirationWork.
        /// </summary>
        [SerializeField]
        private EnumSubCategoryIdentityAspirationWork subCategoryIdentityAspirationWork;
        /// <summary>
        /// Checked in both directions by IsCompatible, comparing Ids rather than references.
        /// </summary>
        [SerializeField]
        private Trait[] traitIncompatibilities = null;
        /// <summary>
        /// Turned into TagIndex by InitTagIndex; two traits with the same resolved tag are
        /// incompatible.
        /// </summary>
        [SerializeField]
        private string tagId = string.Empty;
        /// <summary>
        /// Template effects; Copy clones them into TraitEffects, and only the clones are enabled,
        /// serialized and counted down.
        /// </summary>
        [SerializeField]
        private TraitEffect.TraitEffect[] refTraitEffects;
        [SerializeField]
        private EnumDurationType typeDuration;
        /// <summary>
        /// Countdown length when typeDuration is not Age; also shown as the denominator of the
        /// tooltip countdown.
        /// </summary>
        [SerializeField, Range(0, 10000)]
        private int daysDuration = 100;
        [SerializeField]
        private AgeStepId ageDuration = default;
        [SerializeField]
        private int weight = 1;
        [SerializeField, Tooltip("If it is lockable it will be locked by default, but not locked if the trait is generated during the run.")]
        private bool lockable = true;
        /// <summary>
        /// When false, EnableTraitEffects starts the day countdown and the tooltip shows remaining
        /// days.
        /// </summary>
        [SerializeField]
        private bool permanent = true;
        [SerializeField]
        private bool isEducational = false;
        [SerializeField]
        private bool isPositive = true;
        [SerializeField]
        private bool canBeUpgraded = false;

        #endregion

        #region Events

        /// <summary>
        /// Each event starts with an empty handler, so it can be invoked without a null check.
        /// </summary>
        public event Action OnLockedChanged = () => { };
        public event Action OnRemainingDaysChanged = () => { };
        public event Action OnRemoved = () => { };
        public event Action OnPayed = () => { };

        #endregion

        #region Properties

        public bool IsEducational => isEducational;
        public EnumDurationType TypeDuration => typeDuration;
        public int DaysDuration => daysDuration;
        public AgeStepId AgeDuration => ageDuration;

        public string DescriptionLocaKey => "Trait_Description_" + id;
        public string EmphasisLocaKey => "Trait_TooltipEmphasis_" + id;
        public bool HasBeenLearned { get; set; }
        public string IdentifierId => this.id;
        public bool IdentifierIdVisible => false;
        public bool CanBeUpgraded => canBeUpgraded;
        public EnumQuality Quality => this.quality;
        public bool IsDormant { get; set; }
        public int Weight => this.weight;
        public bool IsPositive => isPositive;
        public virtual string Id => id;
        public string NameLocaKey => "Trait_Name_" + id;
        public virtual Trait NewInstance => CreateInstance<Trait>();
        public bool Permanent => this.permanent;
        public TraitEffect.TraitEffect[] RefTraitEffects => this.refTraitEffects;
        /// <summary>
        /// ResetTimer adds to this value rather than assigning it, and CheckRemoveToday subtracts
        /// the days passed.
        /// </summary>
        public int RemainingDays { get; protected set; }
        /// <summary>
        /// Per-instance effect clones made by Copy; stays unset if the template has no effects.
        /// </summary>
        public TraitEffect.TraitEffect[] TraitEffects { get; protected set; }
        public TraitsOwner TraitsOwner { get; set; }
        /// <summary>
        /// Needs TraitsOwner to be set, otherwise this throws.
        /// </summary>
        public ResourceCosts UnlockCosts => this.TraitsOwner.TraitLegacySettings.UnlockTraitCosts;
        public int TransmissionCoef { get; set; }

        public bool CanDisplayDaysDuration { get; set; } = true;
        public int AspirationEvolCycle { get; set; }
        public int Level { get; set; } = 1;
        /// <summary>
        /// -1 means no tag was resolved; IsCompatible treats -1 on either side as compatible.
        /// </summary>
        public int TagIndex { get; protected set; } = -1;

        /// <summary>
        /// Dormant traits are shown only when the traits settings allow it.
        /// </summary>
        public bool Visible => !IsDormant || (TPSingleton<SettingsLinker>.Instance.TraitsSettings.DisplayDormantTrait);

        #endregion

        #region Methods

        /// <summary>
        /// Base rule accepts every villager; subclasses can override it to restrict where the trait
        /// is added.
        /// </summary>
        public virtual bool CanBeAdded(Villager villager)
        {
            return true;
        }

        /// <summary>
        /// Copies authored settings from a template. The incompatibility and template effect arrays
        /// are shared with the source, while TraitEffects gets fresh effect instances. Runtime
        /// state (RemainingDays, Level, TagIndex, HasBeenLearned) is not copied.
        /// </summary>
        public virtual void Copy(Trait traitToCopy)
        {
            this.id = traitToCopy.id;
            this.tagId = traitToCopy.tagId;
            this.category = traitToCopy.category;
            this.subCategoryIdentity = traitToCopy.subCategoryIdentity;
            this.subCategoryQuality = traitToCopy.subCategoryQuality;
            this.subCategoryIdentityAspirationWork = traitToCopy.subCategoryIdentityAspirationWork;
            this.traitIncompatibilities = traitToCopy.traitIncompatibilities;
            this.lockable = traitToCopy.lockable;
            this.permanent = traitToCopy.permanent;
            this.canBeUpgraded = traitToCopy.canBeUpgraded;
            this.typeDuration = traitToCopy.typeDuration;
            this.daysDuration = traitToCopy.daysDuration;
            this.ageDuration = traitToCopy.ageDuration;
            this.refTraitEffects = traitToCopy.refTraitEffects;
            this.isEducational = traitToCopy.isEducational;
            this.weight = traitToCopy.weight;
            this.isPositive = traitToCopy.isPositive;
            this.quality = traitToCopy.quality;

            // With no template effects, TraitEffects keeps whatever value it already had.
            if (refTraitEffects != null)
            {
                this.TraitEffects = new TraitEffect.TraitEffect[refTraitEffects.Length];
                for (int i = 0; i < refTraitEffects.Length; i++)
                {
                    this.TraitEffects[i] = refTraitEffects[i].CreateInstance();
                    this.TraitEffects[i].Copy(refTraitEffects[i]);
                }
            }
        }

        /// <summary>
        /// Resets HasBeenLearned, then gives each effect its back-reference and an index-based
        /// identifier before its own Init, so the effect can reach the trait while initialising. It
        /// ends by enabling the effects and, if timed, starting the countdown.
        /// </summary>
        public virtual void Init(bool generatedAtStart = false)
        {
            HasBeenLearned = false;
            if (this.TraitEffects != null)
            {
                for (int i = 0; i < TraitEffects.Length; i++)
                {
                    this.TraitEffects[i].Trait = this;
                    this.TraitEffects[i].CreateUniqueIdentifier(i);
                    this.TraitEffects[i].Init();
                }
            }
            EnableTraitEffects();

        }

        /// <summary>
        /// Example: tags list ["A","B"] with tagId "B" gives TagIndex 1; a tagId missing from the
        /// list gives -1. If the list is absent, TagIndex is left unchanged.
        /// </summary>
        public void InitTagIndex()
        {
            if (TPSingleton<TownManager>.Instance.TraitTagsList != null
                && TPSingleton<TownManager>.Instance.TraitTagsList._Strings != null)
            {
                this.TagIndex = Array.IndexOf(TPSingleton<TownManager>.Instance.TraitTagsList._Strings, this.tagId);
            }
        }

        /// <summary>
        /// Both checks are always evaluated, so both reasons can be logged. Example: two traits
        /// with TagIndex 3 give false even with no listed incompatibility; a trait with TagIndex -1
        /// passes the tag check. TraitsOwner must be set whenever a check fails, because it is used
        /// for logging.
        /// </summary>
        public bool IsCompatible(Trait otherTrait)
        {
            bool traitTagsAreDifferent = TagIndex == -1 || otherTrait.TagIndex == -1 || TagIndex != otherTrait.TagIndex;
            if (traitTagsAreDifferent is false)
            {
                this.TraitsOwner.Log(otherTrait.Id + " is not compatible with " + this.Id + " because they have the same tag.");
            }

            // True only if neither trait lists the other's Id in its incompatibility array; a null
            // array counts as listing nothing.
            bool isNotCompatibleWithExceptionList = (traitIncompatibilities == null || Array.Find(traitIncompatibilities, trait => trait.Id == otherTrait.Id) == null)
                && (otherTrait.traitIncompatibilities == null || Array.Find(otherTrait.traitIncompatibilities, trait => trait.Id == this.Id) == null);
            if (isNotCompatibleWithExceptionList is false)
            {
                this.TraitsOwner.Log(otherTrait.Id + " is not compatible with " + this.Id + " because they are in the exception traits list.");
            }

            return traitTagsAreDifferent && isNotCompatibleWithExceptionList;
        }

        /// <summary>
        /// Tears down effects and subscriptions before notifying listeners that the trait is gone.
        /// </summary>
        public virtual void RefreshOnRemoved()
        {
            DisableTraitEffects();
            this.OnRemoved();
        }

        /// <summary>
        /// Registers DisableTraitEffects on scene restart so effects are torn down then;
        /// DisableTraitEffects also removes this subscription.
        /// </summary>
        public void EnableTraitEffects()
        {
            TPSingleton<SceneLoader>.Instance.OnRestart += DisableTraitEffects;

            // A timed trait gets its duration added to RemainingDays and starts listening for days
            // passing.
            if (permanent == false)
            {
                ResetTimer();
                TPSingleton<TimeManager>.Instance.OnAmountOfDaysPassed += CheckRemoveToday;
            }

            if (this.TraitEffects != null)
            {
                for (int i = 0; i < this.TraitEffects.Length; i++)
                {
                    this.TraitEffects[i].EnableEffect();
                }
            }
        }

        /// <summary>
        /// Removing a handler that was never added is a no-op for C# events, so this also works for
        /// permanent traits that never subscribed to the day count.
        /// </summary>
        public void DisableTraitEffects()
        {
            TPSingleton<TimeManager>.Instance.OnAmountOfDaysPassed -= CheckRemoveToday;
            TPSingleton<SceneLoader>.Instance.OnRestart -= DisableTraitEffects;

            if (this.TraitEffects != null)
            {
                for (int i = 0; i < TraitEffects.Length; i++)
                {
                    this.TraitEffects[i].DisableEffect();
                }
            }
        }

        public void SetId(string id)
        {
            this.id = id;
        }

        public EnumCategory GetCategory()
        {
            return this.category;
        }

        /// <summary>
        /// Examples: Identity with AspirationWork and Work gives (EnumSubCategory)4, Work; Quality
        /// with Service gives 6, Service; Life gives Life; Relation and Physical give None.
        /// </summary>
        public EnumSubCategory GetSubCategory()
        {
            switch (category)
            {
                case EnumCategory.Identity:
                    if (this.subCategoryIdentity == EnumSubCategoryIdentity.AspirationWork)
                        return (EnumSubCategory)subCategoryIdentityAspirationWork;
                    else
                        return (EnumSubCategory)this.subCategoryIdentity;
                case EnumCategory.Quality:
                    return (EnumSubCategory)this.subCategoryQuality;
                case EnumCategory.Life:
                    return EnumSubCategory.Life;
                default:
                    return EnumSubCategory.None;
            }
        }

        /// <summary>
        /// Changes only the duration settings: RemainingDays is not touched and no countdown
        /// subscription is made here; that happens only in EnableTraitEffects. Journal logging
        /// needs TraitsOwner.
        /// </summary>
        public void ChangeDurationToDay(int dayCount, bool logInJournal = false)
        {
            this.typeDuration = EnumDurationType.Day;
            this.daysDuration = dayCount;
            this.ageDuration = AgeStepId.None;
            this.permanent = false;

            if (logInJournal)
                TraitsOwner.TraitDurationChanged(TraitsOwner.Villager, this);
        }

        /// <summary>
        /// Switches to an age-based duration; as with the day variant, the countdown is not
        /// restarted here.
        /// </summary>
        public void ChangeDurationToAge(AgeStepId ageStepId, bool logInJournal = false)
        {
            this.typeDuration = EnumDurationType.Age;
            this.ageDuration = ageStepId;
            this.permanent = false;

            if (logInJournal)
                this.TraitsOwner.TraitDurationChanged(this.TraitsOwner.Villager, this);
        }

        /// <summary>
        /// Marks the trait permanent with a Day duration of 999999; an existing day-count
        /// subscription is not removed here.
        /// </summary>
        public void ChangeDurationToPermanent(bool logInJournal = false)
        {
            this.typeDuration = EnumDurationType.Day;
            this.daysDuration = 999999;
            this.permanent = true;

            if (logInJournal)
                this.TraitsOwner.TraitDurationChanged(this.TraitsOwner.Villager, this);
        }

        /// <summary>
        /// Example: with RemainingDays 3 and 5 days passed, the value becomes -2, listeners are
        /// told, and the owner removes the trait by Id with the flag set to true.
        /// </summary>
        protected virtual void CheckRemoveToday(int daysPassed)
        {
            this.RemainingDays -= daysPassed;
            this.OnRemainingDaysChanged();

            if (this.RemainingDays <= 0)
                this.TraitsOwner.RemoveTrait(Id, true);
        }

        /// <summary>
        /// Because it adds, any days already in RemainingDays (for example restored from a save)
        /// are extended rather than replaced. The Age branch needs TraitsOwner and its villager's
        /// aging data to be available.
        /// </summary>
        private void ResetTimer()
        {
            if (typeDuration == EnumDurationType.Age)
            {
                this.RemainingDays += this.TraitsOwner.Villager.Identity.PhysicalIdentity.PhysicalAging.GetTimeBeforeAge(this.ageDuration);
            }
            else
            {
                this.RemainingDays += this.daysDuration;
            }
            this.OnRemainingDaysChanged();
        }

        #endregion

        #region ISerialisable

        /// <summary>
        /// Restores authored data by copying the template registered under the saved id. The record
        /// is cast with "as", so a record of another type leads to a NullReferenceException on the
        /// next line.
        /// </summary>
        public virtual void Deserialize(ISerializedData serializedData)
        {
            TraitSerialized traitSerialized = serializedData as TraitSerialized;
            this.Copy(TPSingleton<TownManager>.Instance.TraitItems.GetItem(traitSerialized.TraitId));
        }

        /// <summary>
        /// Must run after Deserialize, since it indexes the TraitEffects created by Copy. Saved
        /// effect records are matched by position: extra records are ignored, and effects without a
        /// record keep their copied state and produce a warning.
        /// </summary>
        public virtual void DeserializeContent(ISerializedData serializedData)
        {
            TraitSerialized traitSerialized = serializedData as TraitSerialized;

            this.RemainingDays = traitSerialized.RemainingDays;
            this.HasBeenLearned = traitSerialized.HasBeenLearned;
            this.Level = traitSerialized.Level;
            this.IsDormant = traitSerialized.IsDormant;
            this.AspirationEvolCycle = traitSerialized.AspirationEvolCycle;

            if (traitSerialized.TraitEffectsSerialized != null)
            {
                for (int i = 0; i < this.TraitEffects.Length; i++)
                {
                    if (i < traitSerialized.TraitEffectsSerialized.Length)
                    {
                        this.TraitEffects[i].Deserialize(traitSerialized.TraitEffectsSerialized[i]);

                    }
                    else
                        this.TraitsOwner.LogWarning(Id + " has an effect with no save, effect: " + this.TraitEffects[i].Id);
                }
            }
        }

        /// <summary>
        /// Effect records are stored in the same order as TraitEffects, which DeserializeContent
        /// depends on; the array stays null when the trait has no effects.
        /// </summary>
        public virtual ISerializedData Serialize()
        {
            TraitEffect.TraitEffect.TraitEffectSerialized[] savedTraitEffects = null;
            if (this.TraitEffects != null)
            {
                savedTraitEffects = new TraitEffect.TraitEffect.TraitEffectSerialized[TraitEffects.Length];
                for (int i = 0; i < this.TraitEffects.Length; i++)
                {
                    TraitEffect.TraitEffect.TraitEffectSerialized deserializedEffect = this.TraitEffects[i].Serialize() as TraitEffect.TraitEffect.TraitEffectSerialized;
                    savedTraitEffects[i] = deserializedEffect;
                }
            }

            return new TraitSerialized()
            {
                HasBeenLearned = HasBeenLearned,
                RemainingDays = RemainingDays,
                TraitEffectsSerialized = savedTraitEffects,
                TraitId = Id,
                Level = Level,
                IsDormant = IsDormant,
                AspirationEvolCycle = AspirationEvolCycle,
            };
        }

        #endregion

        #region ITooltipClient

        public bool CanDisplayTooltip()
        {
            return true;
        }

        /// <summary>
        /// Timed traits show "remaining/total" in Number style, e.g. "12/100"; permanent aspiration
        /// traits show the localized level label followed by Level; every other trait returns an
        /// empty string.
        /// </summary>
        public string GetTotalValueTooltipText()
        {
            if (permanent == false)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("<style=\"Number\">{0}{1}</style>", string.Empty, RemainingDays);
                sb.Append("/");
                sb.AppendFormat("<style=\"Number\">{0}{1}</style>", string.Empty, DaysDuration);
                return sb.ToString();
            }
            else if (GetSubCategory() == EnumSubCategory.Aspiration)
            {
                return Localizer.Get("Trait_Tooltip_AspirationLevel") + " " + Level.ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns null when the template has no effects. Otherwise it uses the live effect clones
        /// once the first one has its trait set and an owner exists, and falls back to the template
        /// effects' descriptions, for example when showing an unassigned asset.
        /// </summary>
        public EffectsTooltipData[] GetEffectsTooltipTexts()
        {
            var output = new System.Collections.Generic.List<EffectsTooltipData>();

            if (RefTraitEffects == null || RefTraitEffects.Length == 0)
                return null;

            if (this.TraitEffects != null && this.TraitEffects[0].Trait != null && this.TraitsOwner != null)
            {
                for (int i = 0; i < TraitEffects.Length; i++)
                {
                    output.Add(new EffectsTooltipData(TraitEffects[i].FullEffectDescLocalised));
                }
            }
            else
            {
                for (int i = 0; i < RefTraitEffects.Length; i++)
                {
                    output.Add(new EffectsTooltipData(RefTraitEffects[i].FullEffectDescLocalised));
                }
            }

            return output.ToArray();
        }

        /// <summary>
        /// Wraps the localized description in italic tags.
        /// </summary>
        public StringCanDisplayTrait GetDescriptionTooltipText()
        {
            return string.Format("<i>{0}</i>", Localizer.Get(DescriptionLocaKey));
        }

        public string GetTitleTooltipText()
        {
            return Localizer.Get(NameLocaKey);
        }

        /// <summary>
        /// Counterpart of OnClientSet: stops tooltip refreshes for timed traits.
        /// </summary>
        public void OnClientRemove()
        {
            if (permanent == false)
                OnRemainingDaysChanged -= TriggerRefreshTooltip;
        }

        /// <summary>
        /// While a tooltip shows a timed trait, every change to remaining days refreshes it.
        /// </summary>
        public void OnClientSet()
        {
            if (permanent == false)
                OnRemainingDaysChanged += TriggerRefreshTooltip;
        }

        public void TriggerRefreshTooltip()
        {
            OnRefreshTooltip?.Invoke();
        }

        public ScaledSprite GetEmphasisTooltipIcon()
        {
            return null;
        }

        /// <summary>
        /// Starts with an empty handler, like the other events, so TriggerRefreshTooltip always has
        /// something to invoke.
        /// </summary>
        public event Action OnRefreshTooltip = () => { };

        #endregion

    }
}
