/*
 * Defines one castle tax level for a villager class: a set of formula-driven resource amounts plus
 * a morale change. Init stores the class and tax index and hooks each formula to a callback that
 * passes this level's class to the formula manager. GetResourceAmount feeds the tooltip texts.
 * TriggerEffects adds the evaluated resources to the town, raises OnTaxesTriggered for each entry
 * and shifts every living villager's morale. The tooltip methods read VillagerClass without a null
 * check, so they expect Init to have received a class.
 */
using Framework.Expression;
using Kingdom.Application.Formula;
using Kingdom.Run.Resource;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Class;
using System.Collections.Generic;
using System;
using System.Text;
using TPLib;
using TPLib.Localization;
using UnityEngine;
using Kingdom.Application.Generic;
using TPLib.UI.Tooltips;
using TooltipClassInterface = TPLib.UI.Tooltips.TooltipClassInterface;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions;

namespace Kingdom.Run.Building.Castle
{
    [System.Serializable]
    public class CastleTaxLevel : IResourceProducer, TooltipClassInterface.ITooltipTitleClient, TooltipClassInterface.ITooltipClient, ITooltipDescriptionClient, ITooltipValueClient, ITooltipComputationClient
    {
        /// <summary>
        /// Each entry is evaluated on demand through its formula rather than stored as a fixed
        /// number.
        /// </summary>
        [SerializeField] private ResourceFormulaAmount[] resourceEarned;

        /// <summary>
        /// Signed value: TriggerEffects raises morale when it is positive, lowers it when it is
        /// negative and does nothing when it is zero.
        /// </summary>
        [SerializeField, Range(-200, 200)] private float moraleChangeValue;

        /// <summary>
        /// Used only to build the level-name localization key in GetTitleTooltipText.
        /// </summary>
        private int taxIndex = 0;

        public ResourceFormulaAmount[] ResourceEarned => resourceEarned;

        public UniqueIdentifier UniqueId { get; set; }

        public Class VillagerClass { get; protected set; }

        /// <summary>
        /// Triggered when taxes applies on resources
        /// </summary>
        public static event Action<ResourceAmount> OnTaxesTriggered = aResourceAmount => { };

        public event Action OnRefreshTooltip = () => { };

        public void CreateUniqueIdentifier(int index)
        {
            // The null-conditional plus string concatenation means a missing class yields the
            // prefix "Tax" alone, with the index kept as a separate part.
            UniqueId = new UniqueIdentifier("Tax" + VillagerClass?.Id, index);
        }

        /// <summary>
        /// Installs the formula callback on every entry; the callback reads VillagerClass when it
        /// runs, so it sees the class assigned here.
        /// </summary>
        public void Init(Class newVillagerClass = null, int newTaxIndex = 0)
        {
            taxIndex = newTaxIndex;
            VillagerClass = newVillagerClass;

            if (resourceEarned != null)
            {
                for (int i = 0; i < resourceEarned.Length; i++)
                {
                    resourceEarned[i].Init(ParseTaxAmountFormula);
                }
            }
        }

        /// <summary>
        /// Sums the evaluated amounts of all entries but reports the Resource of the last entry
        /// only, so entries of gold 5 and gold 3 return 8 and gold. With no entries it returns 0
        /// and a null resource, which the tooltips handle by printing no name or icon.
        /// </summary>
        public int GetResourceAmount(out Resource.Resource resource)
        {
            int totalAmount = 0;
            resource = null;

            if (resourceEarned != null)
            {
                for (int i = 0; i < resourceEarned.Length; i++)
                {
                    var amount = resourceEarned[i].EvaluateResourceAmount();

                    resource = resourceEarned[i].Resource;
                    totalAmount += amount;
                }
            }

            return totalAmount;
        }

        public float GetMoraleLostAmount()
        {
            return moraleChangeValue;
        }

        /// <summary>
        /// Each entry is evaluated once, and that single value is used for the log, the resource
        /// increase and the OnTaxesTriggered payload, so all three agree.
        /// </summary>
        public void TriggerEffects()
        {
            if (resourceEarned != null)
            {
                for (int i = 0; i < resourceEarned.Length; i++)
                {
                    var resourceAmount = resourceEarned[i].EvaluateResourceAmount();

                    TPSingleton<TownManager>.Instance.BuildingOwner.Log($"Castle taxed {resourceAmount} {resourceEarned[i].Resource.Id}.", TPLib.Log.CLogLevel.Log);
                    TPSingleton<TownManager>.Instance.ResourcesOwner.IncreaseResource(resourceEarned[i].Resource.Id, resourceAmount);
                    OnTaxesTriggered((new ResourceAmount(resourceEarned[i].Resource, resourceAmount)));
                }
            }

            TPSingleton<TownManager>.Instance.BuildingOwner.Log($"Castle taxes change the villagers morale by {moraleChangeValue}.", TPLib.Log.CLogLevel.Log);
            // Morale is applied to every living villager, not just the taxed class: -15 calls
            // DecreaseStat with 15, +10 calls IncreaseStat with 10, and 0 calls neither.
            for (int i = 0; i < TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers.Count; i++)
            {
                if (moraleChangeValue > 0)
                {
                    TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers[i].StatsOwner.IncreaseStat(TownManager.MoraleStat.Id, moraleChangeValue);
                }
                else if (moraleChangeValue < 0) 
                {
                    TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers[i].StatsOwner.DecreaseStat(TownManager.MoraleStat.Id, Mathf.Abs(moraleChangeValue));
                }
            }
        }

        /// <summary>
        /// Rescales a per-period tax amount: the amount is divided by the castle's tax period,
        /// multiplied by 30 and rounded up, so 60 with a 45-day period gives 60/45*30 = 40.
        /// int.MinValue is passed through unscaled as a sentinel.
        /// </summary>
        public int GetResourceProduction(int baseVal)
        {
            if (baseVal == int.MinValue)
            {
                return baseVal;
            }

            return Mathf.CeilToInt((float)baseVal / TPSingleton<TownManager>.Instance.BuildingOwner.Castle.CastleTaxer.TaxTimerDuration * 30);
        }

        /// <summary>
        /// Callback handed to every formula in Init; it passes the expression and this level's
        /// class to FormulaManager.FindVillagersNbByClass.
        /// </summary>
        private void ParseTaxAmountFormula(Expression expression)
        {
            FormulaManager.FindVillagersNbByClass(expression, VillagerClass);
        }

        //TOOLTIP -----------------------------------------------------------------------------------------
        public bool CanDisplayTooltip() { return true; }

        public ImportanceString[] GetComputationDetailsTooltipTexts()
        {
            var computLines = new List<ImportanceString>();

            // The title line shows the tax period length taken from the castle's taxer, wrapped in
            // the Number style.
            var computationStringBuilder = new StringBuilder(Localizer.Format("Taxes_Tooltip_Computation_Title", string.Format("<style=\"Number\">{0}{1}</style>", string.Empty, TPSingleton<TownManager>.Instance.BuildingOwner.Castle.CastleTaxer.TaxTimerDuration)));
            computLines.Add(computationStringBuilder.ToImportanceString());

            var goldTotalAmount = this.GetResourceAmount(out Resource.Resource goldResource);
            // When no resource is found, both the name and the sprite parts collapse to empty
            // strings, leaving only a space.
            var computationStringBuilder2 = new StringBuilder(Localizer.Format("Taxes_Tooltip_Computation_Gold", string.Format("<style=\"Number\">{0}{1}</style>", string.Empty, goldTotalAmount), (goldResource != null ? Localizer.Get(goldResource.NameLocaKey) : string.Empty) + " " + (goldResource != null ? string.Format("<sprite name=\"{0}\">", goldResource.Id) : string.Empty)));
            computLines.Add(computationStringBuilder2.ToImportanceString(1));

            var moraleAmount = this.GetMoraleLostAmount();
            // Zero and negative morale both show the MoraleBad sprite; only a positive value shows
            // MoraleGood.
            var computationStringBuilder3 = new StringBuilder(Localizer.Format("Taxes_Tooltip_Computation_Morale",
                string.Format("<style=\"Number\">{0}{1}</style>", string.Empty, moraleAmount),
                Localizer.Get("Stat_Name_Morale") + " " + string.Format("<sprite name=\"{0}\">", moraleAmount > 0 ? "MoraleGood" : "MoraleBad"),
                Localizer.Get(VillagerClass.NameLocaKey)));
            computLines.Add(computationStringBuilder3.ToImportanceString(1));

            return computLines.ToArray();
        }

        public string GetTotalValueTooltipText()
        {
            // Same total as the computation lines; the icon id is empty when there are no entries.
            var goldTotalAmount = this.GetResourceAmount(out Resource.Resource goldResource);
            return TextUtils.FormatIconNumber(goldTotalAmount, string.Empty, goldResource != null ? goldResource.Id : string.Empty);
        }

        public StringCanDisplayTrait GetDescriptionTooltipText()
        {
            return Localizer.Format("Taxes_Tooltip_Description", Localizer.Get(VillagerClass.NameLocaKey));
        }

        public string GetTitleTooltipText()
        {
            // The level-name key is built from taxIndex, so index 2 reads
            // "CastlePopupTaxes_LevelName_2".
            return Localizer.Format("Taxes_Tooltip_Title", Localizer.Get(VillagerClass.NameLocaKey), Localizer.Get("CastlePopupTaxes_LevelName_" + taxIndex)); ;
        }
    }
}
