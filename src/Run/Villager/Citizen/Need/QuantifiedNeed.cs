/*
 * Pairs a Need with the amount of its resource a citizen must receive, and checks that amount
 * against the town stock on each UpdateNeed. The base amount comes from the configured
 * amountNeeded, optionally passed through a difficulty modifier. FinalAmountNeeded adds the
 * owner's per-resource bonus and clamps at zero. A satisfied check spends the stock and fires the
 * satisfied effects and events. In both branches OnNeedUpdated then re-registers the negative
 * final amount as this need's production on the resource, and the tooltip methods build their
 * texts from the same amounts.
 */
using Framework.Save;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Application.RunSettings;
using Kingdom.Run.Resource;
using static Kingdom.Run.Resource.ResourceProduction;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Citizen.Need.NeedEffect;
using Kingdom.Run.Villager.Trait;
using System;
using System.Text;
using TPLib;
using TPLib.Localization;
using TPLib.UI.Tooltips.TooltipClassInterface;
using UnityEngine;

namespace Kingdom.Run.Villager.Citizen.Need {

    [Serializable]
    //Class qui permet de stocker les besoins d'un citizen et si il y est satisfait
    public class QuantifiedNeed : ISerializable, IResourceProducer, ITooltipTitleClient, ITooltipClient, ITooltipDescriptionClient, ITooltipEmphasisClient, ITooltipValueClient, ITooltipComputationClient {
        /// <summary>
        /// Static, so listeners hear the satisfied needs of every citizen; the instance events
        /// below serve a single need.
        /// </summary>
        public static event Action<QuantifiedNeed> OnSatisfiedNeed = delegate { };
        public event Action OnNeedUpdated = delegate { };
        public event Action OnSatisfiedEffectTriggered = delegate { };
        public event Action OnUnsatisfiedEffectTriggered = delegate { };
        public event Action OnRefreshTooltip = delegate { };

        /// <summary>
        /// Configured template amount; NeedOwner.AddNeed copies it, and Init turns it into
        /// BaseAmountNeeded.
        /// </summary>
        [SerializeField, Range(1, 100)] private int amountNeeded = 1;
        [SerializeField] private RunGlobalOrLocalDifficultyModifier difficultyModifier;
        [SerializeField] private Need need;

        /// <summary>
        /// Clamped at zero: a modified amount of 5 with a bonus of -7 gives 0. Reads
        /// LinkedCitizen.NeedOwner, so it fails before LinkedCitizen is set.
        /// </summary>
        public int FinalAmountNeeded => Mathf.Max(0, AmountNeededWithModifier + (LinkedCitizen.NeedOwner.NeedsBonus.ContainsKey(need.ResourceNeeded.Id) ? LinkedCitizen.NeedOwner.NeedsBonus[need.ResourceNeeded.Id].AmountBonus : 0));
        public int AmountNeeded => amountNeeded;
        public int BaseAmountNeeded { get; protected set; }
        public int AmountNeededWithModifier { get; protected set; }
        public Need Need { get { return need; } }
        public Citizen LinkedCitizen { get; set; }
        public int RemainingDays { get; private set; }
        
        // Permet de cacher ou d'afficher l'icone de rencontre
        public bool SatisfiedThisMonth { get; private set; }

        public void ChangeBaseAmountNeeded(int newAmount) {
            // Set new reference value
            BaseAmountNeeded = newAmount;
            // Without a modifier the two amounts are equal; with one, the modified float is
            // rounded to the nearest integer.
            AmountNeededWithModifier = BaseAmountNeeded;
            if (difficultyModifier != null) {
                AmountNeededWithModifier = Mathf.RoundToInt(
                    difficultyModifier.GetModifiedValue(BaseAmountNeeded, GetGlobalDifficultyModifierFormula()));
            }
        }

        public void Copy(QuantifiedNeed quantifiedNeedToCopy) {
            // Only the three serialized fields are copied; events, LinkedCitizen and computed
            // amounts stay unset until Init and the owner's assignment.
            amountNeeded = quantifiedNeedToCopy.amountNeeded;
            difficultyModifier = quantifiedNeedToCopy.difficultyModifier;
            need = quantifiedNeedToCopy.need;
        }

        public UniqueIdentifier UniqueId { get; set; }

        public void CreateUniqueIdentifier(int index) {
            // Requires LinkedCitizen and need to be set; the index is the entry's position in the
            // owner's list.
            UniqueId = new UniqueIdentifier("Need", index, LinkedCitizen.Villager.Id, need.ResourceNeeded.Id);
        }

        public int GetResourceProduction(int baseVal) {
            // Returns its argument unchanged, so the registered production is exactly
            // -FinalAmountNeeded.
            return baseVal;
        }

        //INIT
        public void Init() {
            // Base amounts must be computed first, because FinalAmountNeeded depends on
            // AmountNeededWithModifier.
            ChangeBaseAmountNeeded(amountNeeded);
            // Ties each UpdateNeed to a production refresh through OnNeedUpdated.
            OnNeedUpdated += RefreshOnNeedUpdated;
            // Any change to the needed resource raises OnRefreshTooltip, so open tooltips redraw.
            TownManager.Instance.ResourcesOwner.GetResourceById(need.ResourceNeeded.Id).OnResourceChanged +=
                () => OnRefreshTooltip?.Invoke();
        }

        // Méthode permettant d'updater l'état du besoin
        public void UpdateNeed() {
            // A stock equal to the amount counts as met: a stock of 3 for a need of 3 is satisfied
            // and drops to 0. A final amount of 0 is always met and spends nothing.
            if (TownManager.Instance.ResourcesOwner.GetResourceById(need.ResourceNeeded.Id).CurrentValue >= FinalAmountNeeded) {
                // satisfied
                if (FinalAmountNeeded > 0) TownManager.Instance.ResourcesOwner.UseResource(need.ResourceNeeded.Id, FinalAmountNeeded);
                SatisfiedThisMonth = true;

                // The Need's own effects run before OnSatisfiedEffectTriggered, so bubble
                // displayers react after the effects have been applied.
                this.Need.TriggerSatisfiedEffects(this.LinkedCitizen.Villager, this);
                OnSatisfiedEffectTriggered.Invoke();
                OnSatisfiedNeed.Invoke(this);

                // if it is a vital need, fill the vitalNeedTimelineRatio linked with the decree
                if (Need.Category == Need.NeedCategory.Vital) {
                    // Vital needs report their amount with true when met and false when missed,
                    // which feeds the decree's vital-need ratio.
                    TownManager.Instance.DecreeOwner.AddToVitalNeedRatio(FinalAmountNeeded, true);
                }

            } else {
                // unsatisfied
                SatisfiedThisMonth = false;

                // A missed need spends nothing; only the unsatisfied effects and events fire.
                this.Need.TriggerUnsatisfiedEffects(this.LinkedCitizen.Villager, this);
                OnUnsatisfiedEffectTriggered.Invoke();

                // if it is a vital need, fill the vitalNeedTimelineRatio linked with the decree
                if (Need.Category == Need.NeedCategory.Vital) {
                    TownManager.Instance.DecreeOwner.AddToVitalNeedRatio(FinalAmountNeeded, false);
                }
            }

            // Runs in both branches, so production and tooltip refresh after every check.
            OnNeedUpdated.Invoke();
        }

        private void RefreshOnNeedUpdated() {
            // Il faut donc update la production du besoin pour les différents buildings
            TownManager.Instance.ResourcesOwner.GetResourceById(this.Need.ResourceNeeded.Id).
            ChangeProduction(this, ResourceProductionType.Needs, GetResourceProduction(-FinalAmountNeeded));

            OnRefreshTooltip?.Invoke();
        }

        private RunDifficultyModifierFormula GetGlobalDifficultyModifierFormula() {
            RunDifficultyModifier resourceConsumptionModifier = null;

            if (need != null && need.ResourceNeeded != null) {
                resourceConsumptionModifier = need.ResourceNeeded.ConsumptionDifficultyModifier;
            }

            // Dereferences difficultyModifier, which ChangeBaseAmountNeeded checks for null before
            // calling. A formula is returned only when the modifier allows the global one and the
            // resource's consumption modifier is active; otherwise the result is null.
            if (!difficultyModifier.DontApplyGlobalDifficultyModifier &&
                resourceConsumptionModifier != null &&
                resourceConsumptionModifier.HasActiveModifier) {
                return resourceConsumptionModifier.GetDifficultyModifierFormula();
            }

            return null;
        }

        public class QuantifiedNeedSerialized : ISerializedData {
            /// <summary>
            /// Only the need's identity is saved; amounts are rebuilt from the template on load.
            /// </summary>
            public string NeedResourceId { get; set; }
        }

        public void Deserialize(ISerializedData serializedData) {
            
        }

        public ISerializedData Serialize() {
            QuantifiedNeedSerialized serializedQuantifiedNeed = new QuantifiedNeedSerialized() {
                NeedResourceId = this.Need.ResourceNeeded.Id
            };
            return serializedQuantifiedNeed;
        }

        public bool CanDisplayTooltip() {
            return true;
        }

        public ImportanceString[] GetComputationDetailsTooltipTexts() {
            int baseValue = AmountNeededWithModifier;
            // The bonus is the difference after clamping: a base of 3 with a bonus of -5 gives a
            // final of 0 and shows -3. Positive bonuses get a "+", while negative ones keep their
            // own minus sign.
            int bonusValue = FinalAmountNeeded - baseValue;

            string baseValueString = "<style=\"Number\">" + baseValue.ToString() + "</style>";
            string bonusValueString = "<style=\"Number\">" + bonusValue.ToString() + "</style>";

            StringBuilder baseStringBuilder = new StringBuilder();
            baseStringBuilder.AppendFormatLocalised("VillagerPopup_Needs_BaseQuantity", string.Format("<color=#{0}>", "603E2C") + baseValueString + "</color>");

            StringBuilder bonusStringBuilder = new StringBuilder();
            bonusStringBuilder.AppendFormatLocalised("VillagerPopup_Needs_TraitQuantity", string.Format("<color=#{0}>", "603E2C") + (bonusValue > 0 ? "+" : string.Empty) + bonusValueString + "</color>");

            return new[] {
                baseStringBuilder.ToImportanceString(0),
                bonusStringBuilder.ToImportanceString(1)
            };
        }

        public string GetTotalValueTooltipText() {
            return Localizer.Format("VillagerPopup_Needs_TooltipValue", new string[] { "<style=\"Number\">" + FinalAmountNeeded.ToString() + "</style>" });
        }

        public StringCanDisplayTrait GetDescriptionTooltipText() {
            Resource.Resource resource = TownManager.Instance.ResourcesOwner.GetResourceById(need.ResourceNeeded.Id);
            // The colour depends on whether total production is above zero; zero or a negative
            // total uses the second colour.
            int resourceProduction = resource.ResourceProduction.GetTotalProduction();
            // Counts the entries registered under the Needs production type on this resource.
            int buildingCount = resource.ResourceProduction.Productions[ResourceProductionType.Needs].Count;

            StringBuilder stringBuilder = new StringBuilder();

            stringBuilder.AppendFormat("<color=#{0}>", resourceProduction > 0 ? "C2A65E" : "EE6150");
            stringBuilder.Append($"<style=\"Number\">{resourceProduction}</style>");
            stringBuilder.Append("</color>").AppendSpace();
            stringBuilder.AppendFormat("<sprite name=\"{0}\">", resource.Id).AppendSpace();
            stringBuilder.AppendLocalised(resource.NameLocaKey);

            StringCanDisplayTrait needDescriptionString = Localizer.Format(
                "VillagerPopup_Needs_Tooltip_NeedDescription",
                stringBuilder.ToString(),
                "<style=\"Number\">" + buildingCount.ToString() + "</style>");
            return needDescriptionString;
        }

        public string GetTitleTooltipText() {
            return Localizer.Format("VillagerPopup_Needs_Tooltip_NeedTitle", Localizer.Get(this.Need.ResourceNeeded.NameLocaKey));
        }

        /// <summary>
        /// Returns null when the current stock covers the final amount, so no warning shows.
        /// Otherwise vital needs get the vital message and every other category gets the general
        /// one.
        /// </summary>
        public string GetEmphasisTooltipText() {
            // We does not show the Warning If the Need is satisfied
            if (TownManager.Instance.ResourcesOwner.GetResourceById(need.ResourceNeeded.Id).CurrentValue >= FinalAmountNeeded)
                return null;

            // If the Need is not a Vital Need => Warming is accessory
            if (Need.Category != Need.NeedCategory.Vital) {
                return Localizer.Get("VillagerPopup_Needs_Tooltip_Emphasis_Others");
            }

            // If the Need is a Vital Need => Warming is critical
            return Localizer.Get("VillagerPopup_Needs_Tooltip_Emphasis_Vital");
        }

        public ScaledSprite GetEmphasisTooltipIcon() {
            return null;
        }
    }
}
