/*
 * Tracks a couple's affection as a value clamped to [0,1] and maps it to a level through the
 * ascending ranges in the settings; each level has its own resource amounts. Every change raises
 * OnAffectionChanged, which the constructor wires to recompute the couple's production rates and
 * refresh the tooltip. After StartCheck, day-passage events count down daysRemaining. At zero, a
 * married couple with a liveable family receives the level's resources and the counter is
 * refilled. Affection reaching zero on a married couple either raises OnAffectionDroppedToZero or,
 * when events are disabled, breaks the couple up directly; the class also builds tooltip texts and
 * saves the countdown and value.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Framework;
using Framework.Save;
using Kingdom.Application;
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions;
using Kingdom.Run.Family;
using Kingdom.Run.Resource;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.FilterBar.VillagerGroups;
using Kingdom.Run.Timing;
using Kingdom.Run.Town;
using Kingdom.Run.TownEvent;
using Sirenix.Utilities;
using TPLib.Debugging;
using TPLib.Debugging.Console;
using TPLib.Localization;
using GenericTooltipSystem = Kingdom.Application.Generic.Tooltip.GenericTooltipSystem;

namespace Kingdom.Run.Couple.Affection
{
    public class CoupleAffection :
        TPLib.UI.Tooltips.TooltipClassInterface.ITooltipTitleClient,
        TPLib.UI.Tooltips.TooltipClassInterface.ITooltipClient,
        GenericTooltipSystem.TooltipClientInterfaces.ITooltipDescriptionClient,
        GenericTooltipSystem.TooltipClientInterfaces.ITooltipEffectsClient,
        GenericTooltipSystem.TooltipClientInterfaces.ITooltipValueClient,
        GenericTooltipSystem.TooltipClientInterfaces.ITooltipComputationClient,
        TPLib.UI.Tooltips.TooltipClassInterface.IClientUtilsRemoteEvent,
        ISerializable
    {
        /// <summary>
        /// Events start with empty handlers so Invoke can be called without a null check.
        /// </summary>
        public event Action<ResourceAmount[]> OnResourcesProduced = a => { };
        public event Action OnAffectionChanged = () => { };

        /// <summary>
        /// Static events are shared by every couple; listeners receive the couple as the first
        /// argument.
        /// </summary>
        public static event Action<Couple, ResourceAmount[]> OnMarriedCoupleResourcesProduced = (a, b) => { };
        public static event Action<Couple> OnAffectionDroppedToZero = a => { };

        private float currentValue;
        /// <summary>
        /// Days left before the next payout; it can go below zero when several days pass at once,
        /// and ResetCount carries that overshoot.
        /// </summary>
        private int daysRemaining;
        /// <summary>
        /// Category under which production was last registered, so ClearResourceProduction removes
        /// the entries from that same category; it starts as Couples.
        /// </summary>
        private ResourceProduction.ResourceProductionType previousProdType = ResourceProduction.ResourceProductionType.Couples;

        public CoupleAffection(Couple couple)
        {
            this.Couple = couple;
            // daysRemaining starts at 0, so this gives a new couple one full period before its
            // first payout.
            ResetCount();
            // Handlers run in the order added, so production is recomputed before the tooltip
            // refresh.
            OnAffectionChanged += UpdateResourceProduction;
            OnAffectionChanged += TriggerRefreshTooltip;
        }
        
        #region Properties

        /// <summary>
        /// A single builder is shared by all instances, and GetEarnedResourcesString returns a new
        /// string from it each time.
        /// </summary>
        private static StringBuilder resourcesString = new StringBuilder();
        
        public Couple Couple { get; set; }

        /// <summary>
        /// Read through TownManager on every access, so TownManager.Instance and its DatingOwner
        /// must exist whenever these methods run.
        /// </summary>
        private static CoupleAffectionSettings CoupleAffectionSettings
        {
            get { return TownManager.Instance.DatingOwner.CoupleAffectionSettings; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the index of the first range whose bound is at or above the value. With bounds
        /// 0.25, 0.5, 0.75, 1 an affection of 0.6 gives level 2 and 0 gives level 0. A value above
        /// every bound gives Count, which later lookups treat as having no resources. Bounds must
        /// be ascending for levels to follow affection.
        /// </summary>
        public static int GetAffectionLevel(float coupleAffection)
        {
            int i;

            for (i = 0; i < CoupleAffectionSettings.ResourceEarnedRanges.Count; i++)
            {
                if (coupleAffection <= CoupleAffectionSettings.ResourceEarnedRanges[i].Range)
                {
                    break;
                }
            }

            return i;
        }

        public static ResourceAmount[] GetResourcesAmountsFromAffection(int affectionLevel)
        {
            // Null covers a missing list, a level past the last range and a range with no amounts,
            // so callers need only one check.
            if (CoupleAffectionSettings.ResourceEarnedRanges == null ||
                CoupleAffectionSettings.ResourceEarnedRanges.Count <= affectionLevel ||
                CoupleAffectionSettings.ResourceEarnedRanges[affectionLevel].ResourcesAmount.IsNullOrEmpty())
            {
                return null;
            }

            return CoupleAffectionSettings.ResourceEarnedRanges[affectionLevel].ResourcesAmount;
        }

        public static string GetEarnedResourcesString(int affectionLevel, bool useGaugeLocaKey = true)
        {
            ResourceAmount[] range = GetResourcesAmountsFromAffection(affectionLevel);

            resourcesString = resourcesString.NewOrClear();

            if (range != null && range.Length != 0)
            {
                for (int i = 0; i < range.Length; i++)
                {
                    // Entries after the first are separated by a space.
                    if (i >= 1) resourcesString.AppendSpace();

                    // The gauge form uses a localised template with amount and resource id; the
                    // other form writes a sprite tag for the resource followed by the amount shown
                    // as a bonus.
                    if (useGaugeLocaKey)
                        resourcesString.AppendFormatLocalised("MarriedCouple_AffectionGaugeTooltip_Resource",
                            range[i].Amount,
                            range[i].Resource.Id);
                    else
                        resourcesString.AppendFormat("<sprite name=\"{0}\">", range[i].Resource.Id)
                            .AppendSpace()
                            .Append(range[i].Amount.ShowAsBonus());
                }
            }

            // With no amounts the result is an empty string.
            return resourcesString.ToString();
        }

        public float GetAffection(bool isLoggingInConsole = false)
        {
            if (isLoggingInConsole)
                DebugManager.Instance.LogDevConsole(
                    $"Affection between {Couple.Owner.Id} and {Couple.Partner.Id} is {currentValue}.");

            return currentValue;
        }

        public ResourceAmount[] GetResourcesAmountsFromAffection()
        {
            return GetResourcesAmountsFromAffection(GetAffectionLevel(currentValue));
        }

        public string GetEarnedResourcesString()
        {
            return GetEarnedResourcesString(GetAffectionLevel(GetAffection()));
        }

        public void ClearResourceProduction()
        {
            // Every resource that any range can yield is cleared, not only the current level's, so
            // entries left by an earlier level are reached too.
            foreach (Resource.Resource resource in CoupleAffectionSettings.EveryObtainableResources)
            {
                TownManager.Instance.ResourcesOwner.GetResourceById(resource.Id)
                    .ChangeProduction(Couple, previousProdType, int.MinValue);
            }
        }

        public void ResetCount()
        {
            // Adds a period instead of setting it: with 30 days per period and a counter at -3 the
            // result is 27, so payouts keep a steady rhythm.
            daysRemaining += CoupleAffectionSettings.DaysCountToProduceResources;
        }

        /// <summary>
        /// Resets the affection to 0.
        /// </summary>
        public void ResetCurrentValue()
        {
            currentValue = 0;
        }

        /// <summary>
        /// Each call adds another day handler, so it should run once per instance; a scene restart
        /// removes it through StopCheck.
        /// </summary>
        public void StartCheck()
        {
            TimeManager.Instance.OnAmountOfDaysPassed += CheckToday;

            SceneLoader.Instance.OnRestart += StopCheck;
        }

        public void StopCheck()
        {
            TimeManager.Instance.OnAmountOfDaysPassed -= CheckToday;

            SceneLoader.Instance.OnRestart -= StopCheck;
        }

        /// <summary>
        /// Sets the affection with a set value, between 0 and 1. 0 means no affection, 1 means full affection.
        /// </summary>
        /// <returns>True if the value has changed, false otherwise.</returns>
        public bool TryChangeAffection(float newAffection)
        {
            // The value is clamped before comparing: at 0.95, adding 0.1 gives 1.05, stored as 1
            // and reported as changed; adding again at 1 stays 1 and returns false with no event.
            bool valueHasChanged = true;

            newAffection = UnityEngine.Mathf.Clamp01(newAffection);
            if (!(Math.Abs(newAffection - this.currentValue) > UnityEngine.Mathf.Epsilon))
            {
                valueHasChanged = false;
            }

            if (valueHasChanged)
            {
                currentValue = newAffection;
                OnAffectionChanged.Invoke();
            }

            // The zero check runs even when the value did not change, so asking to lower an
            // affection already at 0 repeats the drop handling.
            if (this.currentValue == 0)
            {
                if (this.Couple is MarriedCouple marriedCouple)
                {
                    // With events enabled the drop is handed to OnAffectionDroppedToZero
                    // listeners; otherwise the break-up happens here.
                    if (!EventOwner.EventDisabled)
                    {
                        OnAffectionDroppedToZero.Invoke(this.Couple);
                    }
                    else
                    {
                        // Affected villagers are collected before BreakUp, while both partners are
                        // still passed in as the married pair.
                        List<Villager.Villager> breakupHouseholdsAndNeighbors = new List<Villager.Villager>();
                        VillagerGroups.GetAffectedVillagers(ref breakupHouseholdsAndNeighbors, marriedCouple.Owner,
                            marriedCouple.Partner);

                        marriedCouple.BreakUp(MarriedCouple.EBreakUpSource.Affection,
                            false,
                            true);
                        // Listeners are told only when at least one villager was collected.
                        if (breakupHouseholdsAndNeighbors is { Count: > 0 })
                        {
                            VillagerGroups.OnFamiliesSituationChanged?.Invoke(breakupHouseholdsAndNeighbors);
                        }
                    }
                }
            }

            return valueHasChanged;
        }

        /// <summary>
        /// Decreases the affection with a set value, between 0 and 1. 0 means no affection, 1 means full affection.
        /// </summary>
        /// <param name="affectionToRemove"></param>
        /// <returns>True if the value has changed, false otherwise.</returns>
        public bool TryDecreaseAffection(float affectionToRemove)
        {
            return TryChangeAffection(this.currentValue - affectionToRemove);
        }

        /// <summary>
        /// Increases the affection with a set value, between 0 and 1. 0 means no affection, 1 means full affection.
        /// </summary>
        /// <param name="affectionToAdd"></param>
        /// <returns>True if the value has changed, false otherwise.</returns>
        public bool TryIncreaseAffection(float affectionToAdd)
        {
            return TryChangeAffection(this.currentValue + affectionToAdd);
        }

        #endregion

        #region QualityOfLife

        public void UpdateResourceProduction()
        {
            // Only married couples register production.
            if (Couple is null || !Couple.IsMarried())
            {
                return;
            }

            // Old entries are cleared first so a level or category change never leaves two rates
            // for the same resource.
            ClearResourceProduction();

            // Without a liveable family the production stays cleared and previousProdType is kept.
            if (Couple.Owner.Family?.Liveable != null)
            {
                // The matrimonial relation is refreshed before its level is read, and that level
                // picks the production category.
                Couple.Owner.SocialRelations.RefreshMatrimonialRelation();

                int affectionCategoryLevel =
                    Couple.Owner.SocialRelations.GetRelationWith(Couple.Partner,
                        Villager.SocialRelation.SocialRelationOwner.EnumCategory.Matrimony).Level;

                ResourceProduction.ResourceProductionType resourceProductionCategory;
                // Levels 1 to 4 map to the four named categories; any other level falls back to
                // Couples.
                switch (affectionCategoryLevel)
                {
                    case 1:
                        resourceProductionCategory = ResourceProduction.ResourceProductionType.LovelessCouples;
                        break;
                    case 2:
                        resourceProductionCategory = ResourceProduction.ResourceProductionType.InfatuatedCouples;
                        break;
                    case 3:
                        resourceProductionCategory = ResourceProduction.ResourceProductionType.InLoveCouples;
                        break;
                    case 4:
                        resourceProductionCategory = ResourceProduction.ResourceProductionType.MadlyInLoveCouples;
                        break;
                    default:
                        resourceProductionCategory = ResourceProduction.ResourceProductionType.Couples;
                        break;
                }


                ResourceAmount[] amounts = this.GetResourcesAmountsFromAffection();

                // Leaving here keeps previousProdType unchanged, which is harmless because nothing
                // new was registered.
                if (amounts is null) return;

                foreach (ResourceAmount resourceToAdd in amounts)
                {
                    // Rates are registered with the couple as their source, so
                    // ClearResourceProduction can find the same entries later.
                    TownManager.Instance.ResourcesOwner.GetResourceById(resourceToAdd.Resource.Id)
                        .ChangeProduction(Couple, resourceProductionCategory
                            , Couple.GetResourceProduction(resourceToAdd.Amount) * 12);
                }

                // Recorded only after registration so the next clear targets this category.
                this.previousProdType = resourceProductionCategory;
            }
        }

        private void CheckToday(int daysPassed)
        {
            if (Couple is null || !Couple.IsMarried())
            {
                return;
            }

            // Several days can arrive in one event: 5 days against a counter of 2 leaves -3, which
            // triggers a payout.
            this.daysRemaining -= daysPassed;
            if (this.daysRemaining <= 0)
            {
                // As in UpdateResourceProduction, a missing Family earns nothing.
                if (Couple.Owner.Family?.Liveable != null)
                {
                    // EarnResources adds to the town's stock directly, separate from the
                    // production rates set in UpdateResourceProduction.
                    EarnResources();
                }

                // The counter is refilled even when nothing was earned, so a couple without a
                // liveable family skips that period.
                ResetCount();
            }
        }

        private void EarnResources()
        {
            ResourceAmount[] resourcesAmountsFromAffection = this.GetResourcesAmountsFromAffection();

            if (resourcesAmountsFromAffection != null)
            {
                ResourceAmount r = null;
                for (int i = 0; i < resourcesAmountsFromAffection.Length; i++)
                {
                    r = resourcesAmountsFromAffection[i];
                    TownManager.Instance.ResourcesOwner.IncreaseResource(r.Resource.Id, r.Amount);
                }

                // Both events fire only when a level has amounts; the static one also carries the
                // couple for listeners outside this instance.
                OnResourcesProduced.Invoke(resourcesAmountsFromAffection);
                OnMarriedCoupleResourcesProduced.Invoke(this.Couple, resourcesAmountsFromAffection);
            }
        }

        #endregion

        #region DevConsole

        /// <summary>
        /// Console commands find the villager by id and follow its family to the married couple, so
        /// the id must belong to a villager in a family with one.
        /// </summary>
        [DevConsoleCommand("AffectionGet", Options = DevConsoleCommandOptions.RequireCheats)]
        public static float DBG_AffectionGet([StringConverter(typeof(Family.Family.StringToFamilyOwnerIdConverter))]string marriedCoupleId)
        {
            return Villager.Identity.Identity.GetVillagerById(marriedCoupleId).Family.MarriedCouple.CoupleAffection.GetAffection(true);
        }
        
        [DevConsoleCommand("AffectionDecrease", Options = DevConsoleCommandOptions.RequireCheats)]
        public static void DBG_AffectionDecrease([StringConverter(typeof(Family.Family.StringToFamilyOwnerIdConverter))] string marriedCoupleId, float affectionLost = 0.1f)
        {
            Villager.Identity.Identity.GetVillagerById(marriedCoupleId).Family.MarriedCouple.CoupleAffection.TryDecreaseAffection(
                affectionLost);
        }
        
        [DevConsoleCommand("AffectionIncrease", Options = DevConsoleCommandOptions.RequireCheats)]
        public static void DBG_AffectionIncrease([StringConverter(typeof(Family.Family.StringToFamilyOwnerIdConverter))] string marriedCoupleId, float affectionGained = 0.1f)
        {
            Villager.Identity.Identity.GetVillagerById(marriedCoupleId).Family.MarriedCouple.CoupleAffection.TryIncreaseAffection(
                affectionGained);
        }

        #endregion

        #region Tooltip

        /// <summary>
        /// Tooltip builders return null when no couple is set.
        /// </summary>
        public bool CanDisplayTooltip()
        {
            return Couple != null;
        }

        public GenericTooltipSystem.TooltipClientInterfaces.ImportanceString[] GetComputationDetailsTooltipTexts()
        {
            if (!CanDisplayTooltip())
            {
                return null;
            }

            // Day counts are divided by 30 and rounded for display, e.g. 90 gives 3; the maximum
            // loss is negated so it shows as a negative bonus.
            return new[]
            {
                new GenericTooltipSystem.TooltipClientInterfaces.ImportanceString(
                    Localizer.Format(
                        "MarriedCouple_AffectionGaugeTooltip_Computation",
                        UnityEngine.Mathf.RoundToInt(TownManager.Instance.DatingOwner.CoupleHistorySettings.CoupleEventDelay /
                                         30f),
                        (-TownManager.Instance.DatingOwner.CoupleHistorySettings.CoupleEventMaximumAffectionLost)
                        .ShowAsBonusPercentage(),
                        TownManager.Instance.DatingOwner.CoupleHistorySettings.CoupleEventMaximumAffectionEarned
                            .ShowAsBonusPercentage()))
            };
        }

        /// <summary>
        /// The tooltip total is the raw affection shown as a percentage.
        /// </summary>
        public string GetTotalValueTooltipText()
        {
            return this.GetAffection().ShowAsPercentage();
        }

        public GenericTooltipSystem.TooltipClientInterfaces.EffectsTooltipData[] GetEffectsTooltipTexts()
        {
            if (!CanDisplayTooltip())
            {
                return null;
            }

            return new[]
            {
                new GenericTooltipSystem.TooltipClientInterfaces.EffectsTooltipData(
                    Localizer.Format(
                        "MarriedCouple_AffectionGaugeTooltip_Effect",
                        UnityEngine.Mathf.RoundToInt(CoupleAffectionSettings.DaysCountToProduceResources / 30f),
                        this.GetEarnedResourcesString(),
                        CoupleExpectBabyCalculation.GetCoupleLoveBonus(Couple).ShowAsBonusPercentage()))
            };
        }

        public GenericTooltipSystem.TooltipClientInterfaces.StringCanDisplayTrait GetDescriptionTooltipText()
        {
            return Localizer.Get("MarriedCouple_AffectionGaugeTooltip_Description");
        }

        public string GetTitleTooltipText()
        {
            return Localizer.Get("MarriedCouple_AffectionGaugeTooltip_Title");
        }

        public event Action OnRefreshTooltip = () => { };

        /// <summary>
        /// Runs after every affection change through the constructor's subscription, so open
        /// tooltips show the new value.
        /// </summary>
        public void TriggerRefreshTooltip()
        {
            this.OnRefreshTooltip.Invoke();
        }

        #endregion

        #region Serialization

        public void Deserialize(ISerializedData serializedData)
        {
            // Restores the fields without raising OnAffectionChanged, so production rates are not
            // recomputed by loading alone.
            CoupleAffectionSerialized coupleAffectionSerialized = serializedData as CoupleAffectionSerialized;
            daysRemaining = coupleAffectionSerialized.DaysRemaining;
            currentValue = coupleAffectionSerialized.Value;
        }

        public ISerializedData Serialize()
        {
            // Only the countdown and value are saved; the couple link and the last production
            // category are not.
            return new CoupleAffectionSerialized
            {
                DaysRemaining = this.daysRemaining,
                Value = this.currentValue
            };
        }

        public class CoupleAffectionSerialized : ISerializedData
        {
            public int DaysRemaining { get; set; }
            public float Value { get; set; }
        }

        #endregion
    }
}
