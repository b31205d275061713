/*
 * Keeps the traits of one villager in a dictionary keyed by trait id and routes every change
 * through a few methods. Templates given to AddTraits are cloned and checked by CanAddTrait for
 * eligibility, duplicates and compatibility. An identity trait over its cap can push out a random
 * existing one before the new one is stored. RemoveTrait and ReplaceTrait undo additions, and each
 * change raises OnTraitsChanged plus static journal events that carry the villager. Start and
 * age-step picks run random pickers between ResetTraitForJournal and UseKeptTraitForJournal, so
 * gained names are reported for the current age step. Pregnancy, aspiration levelling, loading and
 * the console commands build on these same methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Framework;
using Framework.Expression;
using Framework.Save;
using Kingdom.Application.Formula;
using Kingdom.Application.Generic;
using Kingdom.Run.Building;
using Kingdom.Run.Building.Mentoring;
using Kingdom.Run.Couple;
using Kingdom.Run.Stat;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Identity;
using Kingdom.Run.Villager.Legacy;
using Kingdom.Run.Villager.Trait.TraitEffect;
using Kingdom.Run.Villager.TraitSource;
using TPLib;
using TPLib.Debugging;
using TPLib.Debugging.Console;
using TPLib.Log;
using UnityEngine;
using UnityEngine.Serialization;

namespace Kingdom.Run.Villager.Trait
{
    /// <summary>
    /// Can be created as an asset from the editor menu. Copy takes another owner's configuration
    /// and starts with an empty Traits dictionary, so a copied owner holds no traits until some are
    /// added or loaded.
    /// </summary>
    [CreateAssetMenu(fileName = "Traits Owner 01", menuName = "Kingdom/Trait/Traits Owner")]
    public class TraitsOwner : Owner, ISerializable
    {
        #region events

        /*
         * Events
         */

        public event Action OnBabyExpected = () => { };
        /// <summary>
        /// Both instance events concern this owner only. They start with an empty handler, so they
        /// can be invoked without a null check even when nobody subscribed.
        /// </summary>
        public event Action OnTraitsChanged = () => { };

        /// <summary>
        /// The static events are shared by every owner, which is why each carries the Villager.
        /// Their empty default handlers let them fire without null checks.
        /// </summary>
        public static event Action<Trait[], Villager, TraitSource.TraitSource> OnTraitAdded = (_, _, _) => { };

        public static event Action<Trait, Villager, TraitSource.TraitSource> OnTraitRemoved = (_, _, _) => { };

        public static event Action<Villager, Trait, Trait, TraitSource.TraitSource> OnTraitReplaced = (_, _, _, _) => { };

        public static event Action<Villager, Trait> OnTraitDurationChanged = (_, _) => { };

        public static event Action<Villager, Trait> OnTraitBecomePermanent = (_, _) => { };

        /// <summary>
        /// The four age-step events receive a copy of the trait names kept for the journal;
        /// UseKeptTraitForJournal picks one of them from the villager's current age step.
        /// </summary>
        public static event Action<Villager, List<string>> OnBabyTraitGained = (_, _) => { };

        public static event Action<Villager, List<string>> OnChildTraitGained = (_, _) => { };

        public static event Action<Villager, List<string>> OnTeenTraitGained = (_, _) => { };

        public static event Action<Villager, List<string>> OnAdultTraitGained = (_, _) => { };

        #endregion

        /// <summary>
        /// Values are explicit, so reordering the members does not change the numbers already
        /// stored for them.
        /// </summary>
        public enum EnumVillagerOrigin
        {
            FirstVillager = 0,
            ExternalVillager = 1,
            Birth = 2,
        }

        [SerializeField] private EnumVillagerOrigin villagerOrigin;

        public EnumVillagerOrigin VillagerOrigin => villagerOrigin;

        /// <summary>
        /// Fixed traits added by PickStartTraits with generatedAtStart set, before the random start
        /// pickers run.
        /// </summary>
        [SerializeField] private Trait[] traitsAtStart;

        /// <summary>
        /// One picker array per moment. PickStartTraits uses the start array, and PickAgeStepTraits
        /// uses the child, teen or adult array.
        /// </summary>
        [SerializeField] private TraitsRandomPicker[] randomTraitAtStart;
        [SerializeField] private TraitsRandomPicker[] randomTraitAtChildAge;
        [SerializeField] private TraitsRandomPicker[] randomTraitAtTeenAge;
        [SerializeField] private TraitsRandomPicker[] randomTraitAtAdultAge;

        [SerializeField] private TraitLegacySettings traitLegacySettings;
        public ScriptableObjectsTraitItems TraitItems => TownManager.Instance.TraitItems;

        public TraitLegacySettings TraitLegacySettings => traitLegacySettings;

        /// <summary>
        /// Keyed by each trait's Id, and AddTraits stores clones rather than the templates passed
        /// in. It is null until Copy or Reset creates it.
        /// </summary>
        public Dictionary<string,Trait> Traits { get; private set; }
        public Villager Villager { get; set; }
        public CoupleParenthoodSettings ParenthoodSettings => TownManager.Instance.DatingOwner.CoupleParenthoodSettings;
        
        /// <summary>
        /// Trait names gathered for the age-step journal events. It is cleared by
        /// ResetTraitForJournal and read, but not cleared, by UseKeptTraitForJournal.
        /// </summary>
        private List<string> keptTraitName = new();

        /// <summary>
        /// Defaults add active, unlearned traits and report them to the journal. Pass logInJournal
        /// false when a caller raises its own event, as ReplaceTrait and Deserialize do.
        /// </summary>
        public virtual void AddTraits(Trait[] newTraits, bool generatedAtStart = false, bool inheritedFromMentor = false,
            bool isDormant = false, bool logInJournal = true, TraitSource.TraitSource traitSource = null)
        {
            // Null or empty input returns before OnTraitsChanged, so no event fires at all.
            if (newTraits == null || newTraits.Length == 0) return;

            var addedTrait = new List<Trait>();
             
            for (var index = 0; index < newTraits.Length; index++)
            {
                // Each template is cloned and bound to this owner before any check, so the stored
                // trait never shares state with the asset in newTraits.
                var newTrait = newTraits[index].NewInstance;
                newTrait.Copy(newTraits[index]);
                newTrait.TraitsOwner = this;
                newTrait.InitTagIndex();

                Log($"Try adding the trait {newTrait.Id} to {Villager.Id}...");

                if (CanAddTrait(newTrait))
                {
                    // Runs only after CanAddTrait succeeds, so a refused trait never costs the
                    // villager an existing identity trait.
                    if (newTrait.GetCategory() == Trait.EnumCategory.Identity) CheckIdentityTraitLimit(newTrait.GetSubCategory());

                    newTrait.Init(generatedAtStart);

                    Traits.Add(newTrait.Id, newTrait);

                    // Only educational traits take the learned flag; it is true only when the
                    // trait came from a mentor.
                    if (newTrait.IsEducational) newTrait.HasBeenLearned = inheritedFromMentor;

                    newTrait.IsDormant = isDormant;
                    // A dormant trait is still stored and counted by HasTrait, but its effects are
                    // switched off right after adding.
                    if (isDormant) newTrait.DisableTraitEffects();

                    Log($"Succeed to add the trait {newTrait.Id} to {Villager.Id}.");
                    addedTrait.Add(newTrait);
                }
            }
            
            // Fires once per call after the loop, even when every trait was refused.
            OnTraitsChanged();
            
            // The journal event needs both at least one trait actually added and logInJournal
            // true. It lists only the clones that were stored.
            if (addedTrait.Count > 0&logInJournal)
                OnTraitAdded(addedTrait.ToArray(), Villager, traitSource);
        }

        /// <summary>
        /// Checks run in order: the trait's own CanBeAdded, then duplicates by Id, then
        /// compatibility against each stored trait. The first failure logs its reason and returns
        /// false.
        /// </summary>
        public virtual bool CanAddTrait(Trait newTrait, Trait traitToSkip = null)
        {
            if (!newTrait.CanBeAdded(Villager))
            {
                Log($"Failed to add the trait {newTrait.Id} because it can't be added to {Villager.Id}.");
                return false;
            }

            // The duplicate test ignores traitToSkip, so re-adding a trait with the skipped Id
            // still fails here.
            if (HasTrait(newTrait.Id))
            {
                Log($"Failed to add the trait {newTrait.Id} because {Villager.Id} already has this trait.");
                return false;
            }

            foreach (var trait in Traits.Values)
            {
                // traitToSkip is matched by Id and exempted only from the compatibility test.
                if (traitToSkip != null && trait.Id == traitToSkip.Id) continue;

                if (!trait.IsCompatible(newTrait))
                {
                    Log($"Failed to add the trait {newTrait.Id} because it is incompatible with the trait {trait.Id}.");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Counts active traits of the subcategory, whatever their category. When the count has
        /// reached the configured limit, one of them is removed at random to make room. For
        /// example, with a limit of 2 and two active traits, one is removed and the incoming trait
        /// brings the count back to 2.
        /// </summary>
        public void CheckIdentityTraitLimit(Trait.EnumSubCategory subCategory)
        {
            var count = 0;

            foreach (var trait in Traits.Values)
            {
                // Dormant traits neither count toward the limit nor can be chosen for removal.
                if (trait.GetSubCategory() == subCategory && !trait.IsDormant) count++;
            }

            if (count >= SettingsLinker.Instance.TraitsSettings.GetTraitIdentityLimit(subCategory))
            {
                List<Trait> traitsSubCategory = new List<Trait>();
                foreach (var trait in Traits.Values)
                {
                    if (trait.GetSubCategory() == subCategory && !trait.IsDormant) traitsSubCategory.Add(trait);
                }
                
                // A limit of 0 with no matching traits still passes the test above, but the empty
                // list means nothing is removed.
                if (traitsSubCategory.Count > 0)
                {
                    // Only one trait is removed per call, even if the count is already over the
                    // limit.
                    Trait trait = traitsSubCategory[UnityEngine.Random.Range(0, traitsSubCategory.Count)];
                    RemoveTrait(trait.Id);
                }
            }
        } 

        #region SCRIPTABLE_OBJECT

        public override void Copy(Owner ownerToCopy)
        {
            base.Copy(ownerToCopy);

            var traitsOwner = ownerToCopy as TraitsOwner;

            villagerOrigin = traitsOwner.villagerOrigin;
            
            // The arrays are assigned by reference, so both owners share the same template and
            // picker arrays.
            traitsAtStart = traitsOwner.traitsAtStart;

            randomTraitAtStart = traitsOwner.randomTraitAtStart;
            randomTraitAtChildAge = traitsOwner.randomTraitAtChildAge;
            randomTraitAtTeenAge = traitsOwner.randomTraitAtTeenAge;
            randomTraitAtAdultAge = traitsOwner.randomTraitAtAdultAge;

            traitLegacySettings = traitsOwner.traitLegacySettings;

            // Traits are not copied; the new owner starts empty.
            Traits = new();
        }

        /// <summary>
        /// With no partner given, one is picked from the living villagers. The list is shuffled
        /// first, so Find returns a random match rather than always the first living villager.
        /// </summary>
        public void ExpectBaby(bool procreate, Villager partner)
        {
            if (partner == null)
            {
                var availableVillagers =
                    new List<Villager>(TownManager.Instance.VillagerOwner.LivingVillagers);
                availableVillagers.Shuffle();

                if (procreate)
                {
                    // Procreation needs an adult of the opposite Female flag.
                    partner = availableVillagers.Find(villager =>
                        villager != Villager && Villager.Identity.PhysicalIdentity.Female != villager.Identity.PhysicalIdentity.Female &&
                        villager.Identity.PhysicalIdentity.PhysicalAging.IsAnAdult);
                    Log($"Find a random partner for {Villager.Id} to expect a baby through procreation. Was the expect baby trait force added?", CLogLevel.Warning);
                }
                else
                {
                    // Adoption needs an adult with the same Female flag.
                    partner = availableVillagers.Find(villager =>
                        villager != Villager && Villager.Identity.PhysicalIdentity.Female == villager.Identity.PhysicalIdentity.Female &&
                        villager.Identity.PhysicalIdentity.PhysicalAging.IsAnAdult);
                    Log($"Find a random partner for {Villager.Id} to expect a baby through adoption. Was the expect baby trait force added?", CLogLevel.Warning);
                }
            }
            
            if (partner != null)
            {
                // The partner gets the generic ExpectingBaby trait and raises its own
                // OnBabyExpected. This villager gets the procreate or adopt variant.
                partner.TraitsOwner.AddTraits(new[] { ParenthoodSettings.ExpectingBaby });
                partner.TraitsOwner.OnBabyExpected();
                if (procreate)
                {
                    AddTraits(new[] { ParenthoodSettings.ExpectingBabyProcreate });
                    // PartnerId is set only when the variant was actually stored, because
                    // AddTraits can refuse it. The stored clone is the one updated, not the
                    // settings template.
                    if (HasTrait(ParenthoodSettings.ExpectingBabyProcreate.Id))
                        (Traits[ParenthoodSettings.ExpectingBabyProcreate.Id] as ExpectBabyTrait).PartnerId = partner.Id;
                }
                else
                {
                    AddTraits(new[] { ParenthoodSettings.ExpectingBabyAdopt });
                    if (HasTrait(ParenthoodSettings.ExpectingBabyAdopt.Id))
                        (Traits[ParenthoodSettings.ExpectingBabyAdopt.Id] as ExpectBabyTrait).PartnerId = partner.Id;
                }
                // Fires whenever a partner exists, even if AddTraits refused this villager's
                // trait.
                OnBabyExpected();

                Log($"{Villager.Id} is expecting a baby with {partner.Id}", CLogLevel.Error);
            }
            else
            {
                Log($"Can't find any partner for {Villager.Id} to expect a baby. Was the expect baby trait force added?", CLogLevel.Warning);
            }
        }

        /// <summary>
        /// Reset, add, then use: the kept names are cleared first, so the journal event reports
        /// only what was gathered during this pick. traitsAtStart is also reported through
        /// OnTraitAdded by AddTraits.
        /// </summary>
        public void PickStartTraits()
        {
            ResetTraitForJournal();
            AddTraits(traitsAtStart, true);
            PickRandomTraits(randomTraitAtStart);
            UseKeptTraitForJournal();
        }

        /// <summary>
        /// Only Child, Teen and Adult have picker arrays. Any other step picks nothing but still
        /// raises the event for the current step.
        /// </summary>
        public void PickAgeStepTraits(AgeStepId ageStepID)
        {
            ResetTraitForJournal();
            switch (ageStepID)
            {
                case AgeStepId.Child:
                {
                    if (randomTraitAtChildAge != null)
                    {
                        PickRandomTraits(randomTraitAtChildAge);
                    }
                    else
                    {
                        LogWarning($"There is not any randomTraitAtChildAge in {name}");
                    }

                    break;
                }
                case AgeStepId.Teen:
                {
                    if (randomTraitAtTeenAge != null)
                    {
                        PickRandomTraits(randomTraitAtTeenAge);
                    }
                    else
                    {
                        LogWarning($"There is not any randomTraitAtTeenAge in {name}");
                    }

                    break;
                }
                case AgeStepId.Adult:
                {
                    if (randomTraitAtAdultAge != null)
                    {
                        PickRandomTraits(randomTraitAtAdultAge);
                    }
                    else
                    {
                        LogWarning($"There is not any randomTraitAtAdultAge in {name}");
                    }

                    break;
                }
            }
            UseKeptTraitForJournal();
        }

        /// <summary>
        /// Appends without checking duplicates, so the same name can appear twice in the journal
        /// list.
        /// </summary>
        public void KeepTraitForJournal(string traitName)
        {
            this.keptTraitName.Add(traitName);
        }

        public void UseKeptTraitForJournal()
        {
            // A copy is handed out so that listeners keep their list even after keptTraitName is
            // cleared for the next pick.
            var copy = new List<string>();
            for (int i = 0; i < this.keptTraitName.Count; i++)
            {
                copy.Add(this.keptTraitName[i]);
            }
            // The event is chosen by the villager's current age step and fires even with an empty
            // list. Steps other than these four raise nothing.
            switch (Villager.Identity.PhysicalIdentity.PhysicalAging.CurrentStepId)
            {
                case AgeStepId.Baby: OnBabyTraitGained(Villager, copy); break;
                case AgeStepId.Child: OnChildTraitGained(Villager, copy); break;
                case AgeStepId.Teen: OnTeenTraitGained(Villager, copy); break;
                case AgeStepId.Adult: OnAdultTraitGained(Villager, copy); break;
            }
        }
        
        public void ResetTraitForJournal()
        {
            this.keptTraitName.Clear();
        }

        /// <summary>
        /// Expects a non-null array. Each picker receives this owner and does its own adding.
        /// </summary>
        private void PickRandomTraits(TraitsRandomPicker[] traitsRandomPicker)
        {
            for (var index = 0; index < traitsRandomPicker.Length; index++)
            {
                traitsRandomPicker[index].PickTraits(this);
            }
        }

        /// <summary>
        /// Checks the generic, adopt and procreate traits in that order and returns the first one
        /// stored, or null when none is.
        /// </summary>
        public Trait GetExpectingBabyTrait()
        {
            if (HasTrait(ParenthoodSettings.ExpectingBaby.Id))
                return Traits[ParenthoodSettings.ExpectingBaby.Id];
            if (HasTrait(ParenthoodSettings.ExpectingBabyAdopt.Id))
                return Traits[ParenthoodSettings.ExpectingBabyAdopt.Id];
            if (HasTrait(ParenthoodSettings.ExpectingBabyProcreate.Id))
                return Traits[ParenthoodSettings.ExpectingBabyProcreate.Id];
            return null;
        }

        /// <summary>
        /// The building argument is not read; the skill match below uses the villager's own
        /// BuildingSlot building. Only the first Aspiration trait found is processed, then the loop
        /// breaks.
        /// </summary>
        public void CheckAspirationLevelUp(Building.Building building)
        {
            // Exits only when the aging chain resolves and says neither adult nor teen; if any
            // link in the chain is null the whole test is null, the ?? false makes the negation
            // false, and the method carries on.
            if ((!Villager?.Identity?.PhysicalIdentity?.PhysicalAging?.IsAnAdult ?? false) && Villager.Identity.PhysicalIdentity.PhysicalAging.CurrentStepId != AgeStepId.Teen) return;
            // For all aspiration traits
            foreach (var trait in Traits.Values)
            {
                // When there is a trait with Aspiration subcategory
                if (trait.GetSubCategory() == Trait.EnumSubCategory.Aspiration)
                {
                    // Check if the aspiration trait represent the building where you work/ is working
                    // If not exit

                    var traitMentoredSkill = false;
                    // Assumes the first effect of an aspiration trait is a
                    // MentoringAffectSkillLearningEffect; the direct cast throws for any other
                    // type.
                    for (int i = 0;
                         i < ((MentoringAffectSkillLearningEffect)trait.RefTraitEffects[0]).Skills.Length;
                         i++)
                    {
                        if (((MentoringAffectSkillLearningEffect)trait.RefTraitEffects[0]).Skills[i].Id ==
                            Villager.BuildingSlot.Building.BuildingProfile.BuildingPrimarySkill.Id)
                        {
                            traitMentoredSkill = true;
                            break;
                        }
                    }

                    // A non-matching building ends the whole method, so no later aspiration trait
                    // is tried and the cycle counter does not advance.
                    if (!traitMentoredSkill)
                        return;
                    
                    // The counter advances once per call. With a setting of 3, the first two calls
                    // only count, and the third resets it to 0 and rolls for a level.
                    trait.AspirationEvolCycle++;
                    Log($"{Villager.Id} aspiration cycle {trait.AspirationEvolCycle}/{SettingsLinker.Instance.TraitsSettings.AspirationEvolCycle}.", CLogLevel.Verbose);

                    if (trait.AspirationEvolCycle >= SettingsLinker.Instance.TraitsSettings.AspirationEvolCycle)
                    {
                        trait.AspirationEvolCycle = 0;

                        // Find mentor
                        var boost = 0f;
                        // The mentor boost applies only to teens.
                        if (Villager.Identity.PhysicalIdentity.PhysicalAging.CurrentStepId == AgeStepId.Teen)
                        {
                            // The boost needs a StudentSlot whose linked mentor slot holds a
                            // villager. The formula is parsed from settings and passed with the
                            // mentor's stats to FindAspirationEffect, and its Value is read
                            // afterwards as the boost.
                            var studentSlot = Villager.BuildingSlot as StudentSlot;
                            if (studentSlot != null && studentSlot.LinkedMentorSlot.Villager != null)
                            {
                                var aspirationEvolBoost = FormulaManager.Parser.EvaluateExpression(
                                    SettingsLinker.Instance.TraitsSettings.AspirationEvolBoost.FormulaString);
                                FormulaManager.FindAspirationEffect(aspirationEvolBoost,
                                    studentSlot.LinkedMentorSlot.Villager.StatsOwner);
                                boost = (float)aspirationEvolBoost.Value;
                            }
                        }

                        Log($"{Villager.Id} try to gain a level in {trait.Id} ({SettingsLinker.Instance.TraitsSettings.AspirationEvolChance} + {boost}).", CLogLevel.Verbose);
                        // Unity's float Range includes both ends. With a chance of 0.2 and a boost
                        // of 0.1, any roll up to 0.3 gains a level, and a total of 1 or more
                        // always succeeds.
                        if (UnityEngine.Random.Range(0f, 1f)
                            <= SettingsLinker.Instance.TraitsSettings.AspirationEvolChance + boost)
                        {
                            SetLevel(trait.Id, trait.Level + 1);
                        }
                        else
                        {
                            Log($"{Villager.Id} didn't gain a level in {trait.Id}.", CLogLevel.Verbose);
                        }
                    }

                    // Exit, Found the trait
                    break;
                }
            }
        }

        /// <summary>
        /// Sets the level directly, so levels can be skipped. Reaching 4 or more replaces the
        /// aspiration trait with the work's linked trait, when the villager's work has one.
        /// </summary>
        public void SetLevel(string traitName, int level)
        {
            var trait = GetTrait(traitName);
            trait.Level = level;
            Log($"{Villager.Id} gain a level in {trait.Id} ({trait.Level}).", CLogLevel.Verbose);
            if (trait.Level >= 4)
            {
                if (Villager.HasAnAspirationalWork())
                {
                    Log($"{Villager.Id} {trait.Id} became {Villager.BuildingSlot.LinkedWork.LinkedTrait.Id}.", CLogLevel.Verbose);
                    // ReplaceTrait already raises OnTraitsChanged during its remove and add, so
                    // listeners see several change events for one level-up.
                    ReplaceTrait(trait, Villager.BuildingSlot.LinkedWork.LinkedTrait);
                }
                else
                {
                    Log($"{Villager.Id} cannot gain a work trait, the villager is not in a building or work has no trait.", CLogLevel.Error);
                }
            }
            
            OnTraitsChanged();
        }

        public override void Init(ISerializedData serializedData = null)
        {
            base.Init(serializedData);

            // Resource costs of the legacy settings are prepared after the base initialisation.
            traitLegacySettings.InitResourceCosts();
        }
        
        #endregion

        #region PARENTHOOD

        public bool IsExpectingABaby()
        {
            // True for any of the three expecting variants, whichever way the pregnancy started.
            return HasTrait(ParenthoodSettings.ExpectingBaby.Id) ||
                HasTrait(ParenthoodSettings.ExpectingBabyAdopt.Id) ||
                HasTrait(ParenthoodSettings.ExpectingBabyProcreate.Id);
        }

        #endregion

        #region TRAIT

        public bool HasTrait(string traitId)
        {
            // Constant-time lookup by key. It works because AddTraits stores each trait under its
            // own Id.
            return Traits.ContainsKey(traitId);
        }

        /// <summary>
        /// Scans the values rather than indexing, so a missing id returns null instead of throwing.
        /// </summary>
        public Trait GetTrait(string traitId)
        {
            foreach (var trait in Traits.Values)
            {
                if (trait.Id == traitId) return trait;
            }

            return null;
        }

        /// <summary>
        /// Returns the first match in dictionary enumeration order, dormant or not, or null when
        /// none matches.
        /// </summary>
        public Trait GetTrait(Trait.EnumSubCategory subCategory)
        {
            foreach (var key in Traits.Keys)
            {
                if (Traits[key].GetSubCategory() == subCategory)
                {
                    return Traits[key];
                }
            }

            return null;
        }

        /// <summary>
        /// A missing id logs an error and returns without raising any event.
        /// </summary>
        public virtual void RemoveTrait(string traitToRemoveId, bool logInJournal = true, TraitSource.TraitSource traitSource = null)
        {
            if (!HasTrait(traitToRemoveId))
            {
                LogError($"Tried to remove missing trait {traitToRemoveId} on the villager {Villager.Id}.", CLogLevel.Error, true);
                return;
            }

            var trait = Traits[traitToRemoveId];

            // The trait is refreshed while it is still in the dictionary, before it is removed.
            trait.RefreshOnRemoved();

            Log($"Succeed to remove the trait {trait.Id} from {Villager.Id}.");

            Traits.Remove(traitToRemoveId);
            
            // Listeners of OnTraitsChanged see the trait already gone. The journal event follows
            // only when logInJournal is set.
            OnTraitsChanged();

            if (logInJournal)
                OnTraitRemoved(trait, Villager, traitSource);
        }

        /// <summary>
        /// Removes the old trait first, so compatibility for the new one is checked without it. If
        /// the new trait is refused, the old one stays removed and the replaced event still fires.
        /// </summary>
        public virtual void ReplaceTrait(Trait traitToRemove, Trait traitToAdd, bool logInJournal = true, TraitSource.TraitSource traitSource = null)
        {
            RemoveTrait(traitToRemove.Id, false);
            // Both steps skip their own journal events, so the journal gets a single replaced
            // entry. That entry carries the traitToAdd template, not the stored clone.
            AddTraits(new[] { traitToAdd }, logInJournal: false);
            if (logInJournal)
                OnTraitReplaced(Villager, traitToAdd, traitToRemove, traitSource);
        }

        /// <summary>
        /// Raises the permanent event when the trait is now permanent, and the duration event
        /// otherwise.
        /// </summary>
        public void TraitDurationChanged(Villager villager, Trait trait)
        {
            if (trait.Permanent)
            {
                OnTraitBecomePermanent(villager, trait);
            }
            else
            {
                OnTraitDurationChanged(villager, trait);
            }
        }

        #endregion

        #region TRAIT

        /// <summary>
        /// Enables effects on every stored trait, dormant ones included.
        /// </summary>
        public void EnableTraits()
        {
            foreach (var trait in Traits.Values)
            {
                trait.EnableTraitEffects();
            }
        }

        /// <summary>
        /// Disables effects on every stored trait.
        /// </summary>
        public void DisableTraits()
        {
            foreach (var trait in Traits.Values)
            {
                trait.DisableTraitEffects();
            }
        }

        /// <summary>
        /// Unlike CheckAspirationLevelUp, this checks every effect of the trait, skips effects of
        /// other types, and uses the given building. A null trait is invalid.
        /// </summary>
        public static bool IsStudentAspirationTraitValid(Building.Building building, Trait studentAspirationTrait)
        {
            if (studentAspirationTrait == null) return false;

            bool result = false;

            for (int i = 0; i < studentAspirationTrait.RefTraitEffects.Length; i++)
            {
                var traitEffect = studentAspirationTrait.RefTraitEffects[i] as MentoringAffectSkillLearningEffect;

                if (traitEffect != null)
                {
                    foreach (var skill in traitEffect.Skills)
                    {
                        if (skill.Id == building.BuildingProfile.BuildingPrimarySkill.Id)
                        {
                            // The loops keep going after a match; the result only ever changes
                            // from false to true.
                            result = true;
                        }
                    }
                }
            }

            return result;
        }

        #region IMPLEMENTATION_ISERIALIZABLE

        /// <summary>
        /// Gives an empty dictionary in either case: it creates one if missing, otherwise clears
        /// the existing one.
        /// </summary>
        public void Reset()
        {
            if (Traits == null)
            {
                Traits = new();
            }
            else
            {
                Traits.Clear();
            }
        }

        /// <summary>
        /// Saved traits are added to whatever is already stored. Calling Reset first gives a load
        /// into an empty set.
        /// </summary>
        public virtual void Deserialize(ISerializedData serializedData)
        {
            var traitsOwnerSerialized = serializedData as TraitsOwnerSerialized;

            for (int traitsSerializeIndex = 0;
                 traitsSerializeIndex < traitsOwnerSerialized.TraitsSerialize.Length;
                 traitsSerializeIndex++)
            {
                var traitSerialized = traitsOwnerSerialized.TraitsSerialize[traitsSerializeIndex];

                // Each saved entry builds its own trait type, which then reads its saved fields
                // before being handed to AddTraits as the template.
                var trait = traitSerialized.CreateInstance();
                trait.Deserialize(traitSerialized);

                // Loading goes through AddTraits, so compatibility and identity caps are applied
                // again; journal events are skipped for loaded traits.
                AddTraits(new[] { trait }, logInJournal: false);

                // Saved content is applied to the stored copy, not to the template made above,
                // because AddTraits stores a new instance. A refused trait is skipped.
                if (!HasTrait(trait.Id)) continue;
                Traits[trait.Id].DeserializeContent(traitSerialized);
                // AddTraits ran with isDormant false, so dormancy comes from the saved content,
                // and the effects are switched off here once it is known.
                if (Traits[trait.Id].IsDormant) Traits[trait.Id].DisableTraitEffects();
            }
        }

        public class TraitsOwnerSerialized : ISerializedData
        {
            public Trait.TraitSerialized[] TraitsSerialize { get; set; }
        }

        public virtual ISerializedData Serialize()
        {
            var tempTraits = new List<Trait.TraitSerialized>();

            // Writes one entry per stored trait, in dictionary order.
            foreach (var traitId in Traits.Keys)
            {
                // For all traits
                tempTraits.Add(Traits[traitId].Serialize() as Trait.TraitSerialized);
            }

            var traitsOwnerSerialized = new TraitsOwnerSerialized { TraitsSerialize = tempTraits.ToArray() };

            return traitsOwnerSerialized;
        }

        #endregion

        #endregion

        #region DEBUG

        /// <summary>
        /// Supplies the console with the ids of all non-null trait items for the traitId parameter.
        /// </summary>
        public class StringToTraitIdConverter : StringToStringCollectionEntryConverter
        {
            protected override List<string> Entries => new(
                System.Array.FindAll(TownManager.Instance.TraitItems.Items.ToArray(), trait => trait != null)
                    .Select(trait => trait.Id));
        }

        /// <summary>
        /// Same as above, limited to traits in the Aspiration subcategory.
        /// </summary>
        public class StringToAspirationTraitIdConverter : StringToStringCollectionEntryConverter
        {
            protected override List<string> Entries => new(
                System.Array.FindAll(TownManager.Instance.TraitItems.Items.ToArray(),
                    trait => trait != null && trait.GetSubCategory() == Trait.EnumSubCategory.Aspiration).Select(trait => trait.Id));
        }

        [DevConsoleCommand("TraitAdd")]
        public static void DBG_TraitAdd(
            [StringConverter(typeof(StringToTraitIdConverter))]
            string traitId,
            [StringConverter(typeof(Identity.Identity.StringToVillagerIdConverter))]
            string villagerId = null)
        {
            // Without an id, the console acts on the villager shown in the villager popup.
            Villager villager = villagerId == null
                ? UILinker.Instance.VillagerPopup.Villager
                : Identity.Identity.GetVillagerById(villagerId);
            
            if (villager == null)
            {
                DebugManager.Instance.LogDevConsoleError("The villager " + villagerId + " does not exist.");
                return;
            }
            
            Trait trait = Array.Find(TownManager.Instance.TraitItems.Items.ToArray(), trait => trait?.Id == traitId);
            // Expecting traits are not added directly. The adopt and procreate variants go through
            // ExpectBaby with a random partner, and the generic variant is refused. A null result
            // is not an ExpectBabyTrait, so it reaches the not-found branch.
            if (trait is ExpectBabyTrait)
            {
                if (trait.Id == TownManager.Instance.DatingOwner.CoupleParenthoodSettings.ExpectingBabyAdopt.Id)
                {
                    villager.TraitsOwner.ExpectBaby(false, null);
                }
                else if (trait.Id == TownManager.Instance.DatingOwner.CoupleParenthoodSettings.ExpectingBabyProcreate.Id)
                {
                    villager.TraitsOwner.ExpectBaby(true, null);
                }
                else
                {
                    DebugManager.Instance.LogDevConsoleError("Can't add the trait " + trait.Id + " to " + villagerId + " ! You must either select the adopt or procreate version.");
                }
            }
            else if (trait != null)
            {
                // Goes through the normal checks, so an ineligible, duplicate or incompatible
                // trait is silently not added, apart from the log.
                villager.TraitsOwner.AddTraits(new []{trait});
            }
            else
            {
                DebugManager.Instance.LogDevConsoleError("Can't add the trait " + traitId + " to " + villagerId + " ! It wasn't found !");
            }
        }

        [DevConsoleCommand("TraitRemove")]
        public static void DBG_TraitRemove(
            [StringConverter(typeof(StringToTraitIdConverter))]
            string traitId,
            [StringConverter(typeof(Identity.Identity.StringToVillagerIdConverter))]
            string villagerId = null)
        {
            Villager villager = villagerId == null
                ? UILinker.Instance.VillagerPopup.Villager
                : Identity.Identity.GetVillagerById(villagerId);
            
            if (villager == null)
            {
                DebugManager.Instance.LogDevConsoleError("The villager " + villagerId + " does not exist.");
                return;
            }
            Trait trait = Array.Find(TownManager.Instance.TraitItems.Items.ToArray(), trait => trait != null && trait.Id == traitId);

            if (trait != null)
            {
                // Checked first so that a console miss gives a console message instead of
                // RemoveTrait's error log.
                if (villager.TraitsOwner.HasTrait(trait.Id))
                {
                    villager.TraitsOwner.RemoveTrait(trait.Id);
                }
                else
                {
                    DebugManager.Instance.LogDevConsoleError("Can't remove the trait " + trait.Id + " to " + villagerId + ", the villager must have it !");
                }
            }
            else
            {
                DebugManager.Instance.LogDevConsoleError("Can't remove the trait " + traitId + " to " + villagerId + " ! It wasn't found !");
            }
        }
        
        [DevConsoleCommand("TraitGet")]
        public static void DBG_TraitGet(
            [StringConverter(typeof(Identity.Identity.StringToVillagerIdConverter))]
            string villagerId)
        {
            // Unlike the other commands, this one has no popup fallback and needs an explicit
            // villager id.
            Villager villager = Identity.Identity.GetVillagerById(villagerId);
            
            if (villager == null)
            {
                DebugManager.Instance.LogDevConsoleError("The villager " + villagerId + " does not exist.");
                return;
            }
            foreach (var id in villager.TraitsOwner.Traits.Keys)
            {
                // Prints one line per stored trait id, dormant traits included.
                DebugManager.Instance.LogDevConsole(id ?? "");
            }
        }

        [DevConsoleCommand("TraitAspirationLevel")]
        public static void DBG_TraitAspirationLevel(
            [StringConverter(typeof(Identity.Identity.StringToVillagerIdConverter))]
            string villagerId,
            int level)
        {
            Villager villager = villagerId == null
                ? UILinker.Instance.VillagerPopup.Villager
                : Identity.Identity.GetVillagerById(villagerId);
            
            if (villager == null)
            {
                DebugManager.Instance.LogDevConsoleError("The villager " + villagerId + " does not exist.");
                return;
            }
            
            foreach (var trait in villager.TraitsOwner.Traits.Values)
            {
                if (trait.GetSubCategory() == Trait.EnumSubCategory.Aspiration)
                {
                    // Only the first aspiration trait is set. The level goes through SetLevel, so
                    // 4 or more can replace the trait with a work trait.
                    villager.TraitsOwner.SetLevel(trait.Id, level);
                    return;
                }
            }
        }

        [DevConsoleCommand("TraitDisplayDormant")]
        public static void DBG_TraitDisplayDormant(
            bool display)
        {
            // Passes the flag to the shared traits settings, so it is not tied to any one
            // villager.
            SettingsLinker.Instance.TraitsSettings.ChangeDisplayDormant(display);
        }
        
        #endregion
    }
}
