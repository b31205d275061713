/*
 * Holds one kind of town resource as an editor-configured asset. It keeps the start value, the cap
 * and an optional upgradable stock, along with the live value and a per-source production ledger.
 * Init must run first: it builds the ResourceProduction and applies difficulty formulas to the
 * start stock and the stock multiplier. After that, ChangeValue and ChangeMaxStock keep the live
 * numbers and raise the events that listeners and groups use. ChangeProduction routes producer
 * updates into the ledger, and GetProductionStatus compares the ledger total with the current
 * value. Saving keeps only the value and max stock, and the tooltip methods build localized text
 * from the same state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Framework.Expression;
using Framework.Save;
using Kingdom.Application.Formula;
using Kingdom.Application.RunSettings;
using Kingdom.Run.Building;
using Kingdom.Run.Town;
using TPLib;
using TPLib.Localization;
using TPLib.UI.Tooltips;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions;
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem;

namespace Kingdom.Run.Resource
{
    /// <summary>
    /// ResourceGroup derives from this class and replaces its own value with the sum of its
    /// members' values.
    /// </summary>
    [CreateAssetMenu(menuName = "Kingdom/Resource/New Resource", fileName = "Resource 01")]
    public class Resource : SerializedScriptableObject, ISerializable, TPLib.UI.Tooltips.TooltipClassInterface.ITooltipTitleClient, TPLib.UI.Tooltips.TooltipClassInterface.ITooltipClient, ITooltipValueClient, ITooltipDescriptionClient, ITooltipComputationClient, ITooltipEmphasisClient, ITooltipSingleWordClient
    {
        #region Events
        /// <summary>
        /// Every event starts with an empty delegate, so raising it needs no null check even when
        /// nothing has subscribed.
        /// </summary>
        public event Action<bool> OnProducedChanged = delegate { };
        public event Action OnProductionChanged = delegate { };
        /// <summary>
        /// Unlike the others, this is a public static field, not an event. It is one delegate
        /// shared by all resources and receives the resource whose ledger changed, and any code can
        /// reassign it.
        /// </summary>
        public static Action<Resource> OnDetailedProductionChanged = delegate { };
        public event Action<ResourceProduction.ResourceProductionType> OnProductionTypeChanged = delegate { };
        /// <summary>
        /// ChangeValue raises this with the id and the number of units clamped off above a stocked
        /// cap.
        /// </summary>
        public event Action<string, int> OnProductionWasted = delegate { };
        public event Action OnResourceChanged = delegate { };
        public event Action<int> OnValueChanged = delegate { };
        public event Action<int> OnMaxStockChanged = delegate { };
        public event Action OnRefreshTooltip = delegate { };
        #endregion

        #region Enum
        /// <summary>
        /// The underlying ints 0 to 4 are appended to localization keys in GetTotalValueTooltipText
        /// and GetEmphasisTooltipText, and the member names select tooltip sprites. Reordering or
        /// renaming members changes which text and icon appear.
        /// </summary>
        public enum EnumStatus
        {
            NotProduced,
            Insufficient,
            Pending,
            Balanced,
            Sufficient
        }
        #endregion

        #region Fields
        [SerializeField, Tooltip("Is the resource produced by default? Resources are considered produced when an associated building is built.")] private bool refProduced = default;
        [SerializeField, Range(0, 10000)] private int startValue;
        [SerializeField] private bool isLimited = default;
        /// <summary>
        /// ChangeValue uses this cap only when isLimited is set and hasStock is not; a stock takes
        /// precedence.
        /// </summary>
        [SerializeField] private int maxValue;
        [SerializeField] private bool hasStock = default;
        /// <summary>
        /// This is the base for StartMaxStock; Init may scale it by the start-stock difficulty
        /// formula.
        /// </summary>
        [SerializeField] private int startMaxStock;
        [SerializeField] private RunDifficultyModifier startMaxStockDifficultyModifier = default;
        [SerializeField] private ResourceIncreaseStockCost resourceIncreaseStockCost;
        [SerializeField] private RunDifficultyModifier increaseStockMultiplierDifficultyModifier = default;
        /// <summary>
        /// Each entry yields one indented line in the computation tooltip, summing that production
        /// type minus its ignored subtypes.
        /// </summary>
        [SerializeField] private ResourceProductionTypeDisplayData[] tooltipDisplayableTypes = default;
        [SerializeField] private string id = string.Empty;
        /// <summary>
        /// IncreaseMaxStock applies this factor. Init copies it into IncreaseStockMultiplier and
        /// may change it there through the difficulty modifier.
        /// </summary>
        [SerializeField] private float increaseStockMultiplier = 1.25f;
        [SerializeField] private RunDifficultyModifier consumptionDifficultyModifier = default;
        public RunDifficultyModifier ConsumptionDifficultyModifier => consumptionDifficultyModifier;
        [SerializeField] private RunDifficultyModifier productionDifficultyModifier = default;

        private ModifierFormulaCalculation increaseStockMultiplierCalculation = default;
        private ModifierFormulaCalculation startingStockFormulaCalculation = default;
        private Dictionary<string, float> dicoFormulaParameters = new Dictionary<string, float>();
        #endregion

        #region Properties
        /// <summary>
        /// The protected setter lets ResourceGroup overwrite this with the sum of its members.
        /// </summary>
        public int CurrentValue { get; protected set; }
        public int CurrentMaxStock { get; private set; }
        /// <summary>
        /// Both localization keys are built from id, so changing id changes which texts are found.
        /// </summary>
        public string DescriptionLocaKey => "Resource_Description_" + id;
        public bool HasStock => hasStock;
        public string Id => id;
        public float IncreaseStockMultiplier { get; private set; }
        public bool IsLimited => isLimited;
        public int MaxValue => maxValue;
        public string NameLocaKey => "Resource_Name_" + id;
        /// <summary>
        /// Init sets this from refProduced, and afterwards only ChangeProduced changes it.
        /// </summary>
        public bool IsProduced { get; private set; }
        public RunDifficultyModifier ProductionDifficultyModifier => productionDifficultyModifier;
        public ResourceIncreaseStockCost ResourceIncreaseStockCost => resourceIncreaseStockCost;
        /// <summary>
        /// This stays null until Init creates it, so the production and tooltip methods need Init
        /// to have run.
        /// </summary>
        public ResourceProduction ResourceProduction { get; private set; }
        public int StartMaxStock { get; private set; }
        #endregion

        #region Methods
        /// <summary>
        /// A call with the same state returns early, so listeners and the log only see real
        /// changes.
        /// </summary>
        public void ChangeProduced(bool produced)
        {
            if (produced == IsProduced)
                return;

            IsProduced = produced;
            TPSingleton<TownManager>.Instance.ResourcesOwner.Log($"Change {Id} produced state => {IsProduced}.");

            OnProducedChanged(IsProduced);
            OnRefreshTooltip();
        }

        /// <summary>
        /// Producers without a usable UniqueId are silently ignored. Building production or
        /// consumption from a producer whose first complement is "Castle" is recorded under the
        /// castle types instead. Events fire only when TryUpdateProduction reports a change, and
        /// OnProductionTypeChanged receives the type after remapping.
        /// </summary>
        public void ChangeProduction(IResourceProducer resourceProducer, ResourceProduction.ResourceProductionType type, int amount)
        {
            if (resourceProducer.UniqueId == null || String.IsNullOrEmpty(resourceProducer.UniqueId.ToString())) return;

            if (type == ResourceProduction.ResourceProductionType.BuildingProduction || type == ResourceProduction.ResourceProductionType.BuildingConsumption)
            {
                if (resourceProducer.UniqueId.GetComplement(0) == "Castle")
                    type = (type == ResourceProduction.ResourceProductionType.BuildingProduction) ? ResourceProduction.ResourceProductionType.CastleProd : ResourceProduction.ResourceProductionType.CastleConso;
            }

            if (ResourceProduction.TryUpdateProduction(resourceProducer.UniqueId, amount, type))
            {
                OnProductionChanged();
                OnDetailedProductionChanged(this);
                    
                OnProductionTypeChanged(type);
                OnRefreshTooltip();
            }
        }

        /// <summary>
        /// Adds value (negative to spend) and clamps the result between 0 and the cap. The cap is
        /// CurrentMaxStock when stocked, maxValue when limited, and Int32.MaxValue otherwise. It
        /// returns the change actually applied. Example: with value 8 and stock 10, adding 5 gives
        /// 10, reports 3 wasted and returns 2. Waste is reported only for positive changes on
        /// stocked resources.
        /// </summary>
        public int ChangeValue(int value)
        {
            int previousValue = CurrentValue;
            int maxValue = hasStock ? CurrentMaxStock : isLimited ? this.maxValue : Int32.MaxValue;
            CurrentValue = Mathf.Clamp(CurrentValue + value, 0, maxValue);

            if (value > 0 && hasStock && previousValue + value > maxValue)
            {
                int numberOfLost = (previousValue + value) - maxValue;
                if (numberOfLost > 0) OnProductionWasted(id, numberOfLost);
            }

            OnValueChanged(CurrentValue); 
            OnResourceChanged();
            OnRefreshTooltip();

            return CurrentValue - previousValue;
        }

        /// <summary>
        /// Rounds the float to the nearest int and stores it without clamping CurrentValue. A
        /// lowered stock can therefore leave the value above it until the next ChangeValue. Returns
        /// the rounded difference.
        /// </summary>
        public int ChangeMaxStock(float maxStock)
        {
            int previousMaxStock = CurrentMaxStock;
            CurrentMaxStock = Mathf.RoundToInt(maxStock);
            OnMaxStockChanged(CurrentMaxStock);
            OnResourceChanged();
            OnRefreshTooltip();

            return CurrentMaxStock - previousMaxStock;
        }

        /// <summary>
        /// When paying, the cost is checked before it is taken, so an unaffordable upgrade changes
        /// nothing. The new stock is the old one times IncreaseStockMultiplier, rounded: 20 × 1.25
        /// gives 25. Passing false grows the stock without any payment.
        /// </summary>
        public void IncreaseMaxStock(bool shouldPay = true)
        {
            if (shouldPay && !resourceIncreaseStockCost.IsPayable()) return;
            if (shouldPay) resourceIncreaseStockCost.Pay();
            ChangeMaxStock(CurrentMaxStock * IncreaseStockMultiplier);
        }

        /// <summary>
        /// A positive ledger total is Sufficient and zero is Balanced. A negative total is Pending
        /// while the current value covers one such total (value 5, total -3 leaves 2) and
        /// Insufficient otherwise (value 2, total -3). Having no production entries at all gives
        /// NotProduced.
        /// </summary>
        public EnumStatus GetProductionStatus()
        {
            if (!ResourceProduction.HasProduction()) return EnumStatus.NotProduced;

            if (ResourceProduction.GetTotalProduction() > 0)
                return EnumStatus.Sufficient;
            if (ResourceProduction.GetTotalProduction() == 0)
                return EnumStatus.Balanced;
            if (ResourceProduction.GetTotalProduction() < 0 && CurrentValue + ResourceProduction.GetTotalProduction() >= 0)
                return EnumStatus.Pending;
            if (ResourceProduction.GetTotalProduction() < 0 && CurrentValue + ResourceProduction.GetTotalProduction() < 0)
                return EnumStatus.Insufficient;

            return EnumStatus.NotProduced;
        }

        /// <summary>
        /// Recreates the production ledger, discarding any earlier entries. When serializedData is
        /// given, the value and stock are left untouched for Deserialize to set. The stock
        /// multiplier and stock cost are prepared only for stocked resources.
        /// </summary>
        public virtual void Init(ISerializedData serializedData = null)
        {
            StartMaxStock = startMaxStock;

            if (hasStock)
            {
                // The start stock is rescaled and rounded only when a modifier is active and
                // yields a formula.
                if (startMaxStockDifficultyModifier != null && startMaxStockDifficultyModifier.HasActiveModifier)
                {
                    RunDifficultyModifierFormula formula = startMaxStockDifficultyModifier.GetDifficultyModifierFormula();
                    if (formula != null)
                    {
                        startingStockFormulaCalculation = new ModifierFormulaCalculation(formula, startMaxStock);
                        StartMaxStock = Mathf.RoundToInt((float)startingStockFormulaCalculation.GetModifiedValue());
                    }
                }
            }

            if (serializedData == null)
            {
                // The stock is set before the value, so on a stocked good the start value is
                // clamped against the start stock.
                ChangeMaxStock(StartMaxStock);
                ChangeValue(startValue);
            }

            IsProduced = refProduced;
            ResourceProduction = new ResourceProduction();

            if (hasStock)
            {
                IncreaseStockMultiplier = increaseStockMultiplier;
                if (increaseStockMultiplierDifficultyModifier != null && increaseStockMultiplierDifficultyModifier.HasActiveModifier)
                {
                    increaseStockMultiplierCalculation = new ModifierFormulaCalculation(increaseStockMultiplierDifficultyModifier.GetDifficultyModifierFormula(), increaseStockMultiplier);
                    IncreaseStockMultiplier = increaseStockMultiplierCalculation.GetModifiedValue();
                }
                // Hands this resource to the stock cost for its own setup.
                resourceIncreaseStockCost.Init(this);
            }
        }

        /// <summary>
        /// Copies configuration only. The live value, stock, production ledger and produced flag
        /// are not copied, so the copy still needs Init. The display data array is shared with the
        /// source rather than duplicated.
        /// </summary>
        public virtual void Copy(Resource resourceToCopy)
        {
            name = resourceToCopy.name + " - Copy";
            id = resourceToCopy.id;
            startValue = resourceToCopy.startValue;
            isLimited = resourceToCopy.isLimited;
            maxValue = resourceToCopy.maxValue;
            refProduced = resourceToCopy.refProduced;
            hasStock = resourceToCopy.hasStock;
            startMaxStock = resourceToCopy.startMaxStock;
            resourceIncreaseStockCost = resourceToCopy.resourceIncreaseStockCost;
            increaseStockMultiplier = resourceToCopy.increaseStockMultiplier;
            tooltipDisplayableTypes = resourceToCopy.tooltipDisplayableTypes;
            consumptionDifficultyModifier = resourceToCopy.consumptionDifficultyModifier;
            productionDifficultyModifier = resourceToCopy.productionDifficultyModifier;
            startMaxStockDifficultyModifier = resourceToCopy.startMaxStockDifficultyModifier;
            increaseStockMultiplierDifficultyModifier = resourceToCopy.increaseStockMultiplierDifficultyModifier;
        }

        /// <summary>
        /// Lets subclasses raise OnResourceChanged, which C# allows only inside the declaring
        /// class. ResourceGroup subscribes this method to its members.
        /// </summary>
        protected virtual void ResourceChanged()
        {
            OnResourceChanged();
        }
        #endregion

        #region ISerializable
        /// <summary>
        /// Data of any other type is ignored. Stock is restored before value so the saved value is
        /// clamped against the saved stock. ChangeValue adds rather than sets, so the restored
        /// value equals the saved one only when CurrentValue starts at zero.
        /// </summary>
        public void Deserialize(ISerializedData serializedData)
        {
            if (!(serializedData is ResourceSerialized resourceSerialized))
                return;
            
            ChangeMaxStock(resourceSerialized.MaxStock);
            ChangeValue(resourceSerialized.Value);
        }

        /// <summary>
        /// Only the value and max stock are saved; Init rebuilds the production ledger, the
        /// produced flag and the multiplier.
        /// </summary>
        public ISerializedData Serialize()
        {
            return new ResourceSerialized()
            {
                Value = CurrentValue,
                MaxStock = CurrentMaxStock
            };
        }

        public class ResourceSerialized : ISerializedData
        {
            public int Value { get; set; }
            public int MaxStock { get; set; }
        }
        #endregion

        #region ITooltip
        public bool CanDisplayTooltip()
        {
            return true;
        }

        public string GetTitleTooltipText()
        {
            return NameLocaKey.Get();
        }

        /// <summary>
        /// When no description exists for this id and the resource has a stock, this falls back to
        /// the stock description, formatted with the current max stock.
        /// </summary>
        public StringCanDisplayTrait GetDescriptionTooltipText()
        {
            if (!DescriptionLocaKey.TryGet(out string textLine)
                && HasStock)
            {
                textLine = "Resource_Tooltip_Stock_Description".Format(CurrentMaxStock);
            }
            return textLine;
        }

        /// <summary>
        /// Returns text only for stocked resources that have production entries, choosing the key
        /// by the status's int value.
        /// </summary>
        public string GetTotalValueTooltipText()
        {
            if (HasStock)
            {
                if (!ResourceProduction.HasProduction()) return string.Empty;
                return ("Resource_Tooltip_Status_Title_" + ((int)GetProductionStatus())).Get(); ;
            }
            return string.Empty;
        }

        /// <summary>
        /// Builds the tooltip body: a per-year total line, then one indented line per configured
        /// display type with a nonzero sum, then one line naming the buildings behind illicit
        /// consumption. With no production entries it returns an empty array.
        /// </summary>
        public ImportanceString[] GetComputationDetailsTooltipTexts()
        {
            List<ImportanceString> lines = new List<ImportanceString>();

            // empty
            if (!ResourceProduction.HasProduction()) return lines.ToArray();

            // Production & consumption
            if (ResourceProduction.HasProduction())
            {
                StringBuilder line = new StringBuilder();
                line.AppendLocalised("Resource_Tooltip_PerYear").AppendSpace();

                // Total value
                line.Append(TextUtils.FormatColoredNumber(ResourceProduction.GetTotalProduction()));
                lines.Add(line.ToImportanceString());

                // Production & consumption
                for (int i = 0; i < tooltipDisplayableTypes.Length; i++)
                {
                    FormatProductionLine(tooltipDisplayableTypes[i].ProductionType, ResourceProduction.Productions.GetTypeProduction(tooltipDisplayableTypes[i].ProductionType, tooltipDisplayableTypes[i].IgnoredSubTypes), ref lines);
                }
            }

            // Illicit consumption
            if (ResourceProduction.Productions.ContainsKey(ResourceProduction.ResourceProductionType.IllicitBuildingConsumption))
            {
                if (ResourceProduction.Productions.GetTypeProduction(ResourceProduction.ResourceProductionType.IllicitBuildingConsumption) != 0)
                {
                    StringBuilder line = new StringBuilder();

                    line.AppendLocalised("Resource_Tooltip_PotentialBuildingConsumption").AppendSpace();

                    // Each source's first complement is used as a building id, so several sources
                    // from one building collapse into one name.
                    ResourceSourcesDictionary.ResourceSources illicitSources = ResourceProduction.Productions[ResourceProduction.ResourceProductionType.IllicitBuildingConsumption];

                    List<Building.Building> illicitBuildings = new List<Building.Building>();
                    for (int i = 0; i < illicitSources.Count; i++)
                    {
                        Building.Building currentBuilding = TPSingleton<TownManager>.Instance.BuildingOwner.GetBuildingById(illicitSources[i].GetSource().GetComplement(0));
                        if (!illicitBuildings.Contains(currentBuilding)) illicitBuildings.Add(currentBuilding);
                    }

                    for (int i = 0; i < illicitBuildings.Count; i++)
                    {
                        // The separator goes before every name except the first.
                        if (i != 0) line.Append(",").AppendSpace();

                        Building.Building building = illicitBuildings[i];
                        line.AppendFormat("<b>{0}</b>", building.NameLocaKey.Get());
                    }

                    if (illicitBuildings.Count > 0)
                        lines.Add(line.ToImportanceString());
                }
            }

            return lines.ToArray();
        }

        private void FormatProductionLine(ResourceProduction.ResourceProductionType productionType, int value, ref List<ImportanceString> lines)
        {
            // Zero sums are left out, so the tooltip lists only active types.
            if (value == 0) return;

            StringBuilder newLine = new StringBuilder($"Attic_ProductionLabel_{productionType}".Get()).AppendSpace();
            // Positive values get an explicit plus sign; negative values already carry their
            // minus.
            newLine.AppendFormat("<style=\"Number\">{0}{1}</style>", ((value > 0) ? "+" : String.Empty), value);
            // These lines get importance 1, while the total line above uses the default.
            lines.Add(newLine.ToImportanceString(1));
        }

        /// <summary>
        /// This uses the same gating as the icon below: a stocked resource whose status is not
        /// NotProduced.
        /// </summary>
        public string GetEmphasisTooltipText()
        {
            if (HasStock && GetProductionStatus() != EnumStatus.NotProduced)
            {
                return new StringBuilder().AppendLocalised("Resource_Tooltip_Status_Description_" + ((int)GetProductionStatus()).ToString()).ToString();
            }
            return string.Empty;
        }

        public ScaledSprite GetEmphasisTooltipIcon()
        {
            if (HasStock && GetProductionStatus() != EnumStatus.NotProduced)
            {
                // The sprite is looked up by the status name, such as Pending.
                return new ScaledSprite(TPSingleton<TooltipManager>.Instance.GetSprite(GetProductionStatus().ToString()) as Sprite, 1f);
            }
            return null;
        }

        /// <summary>
        /// Inserts the localized name and the colored yearly total into a shared format key.
        /// </summary>
        public string GetWord()
        {
            return "Resource_Tooltip_MultipleBar".Format(NameLocaKey.Get(), TextUtils.FormatColoredNumber(ResourceProduction.GetTotalProduction()));
        }
        #endregion

        /// <summary>
        /// One editor-configured row of the computation tooltip.
        /// </summary>
        [Serializable]
        public class ResourceProductionTypeDisplayData
        {
            [SerializeField] private ResourceProduction.ResourceProductionType productionType = default;
            /// <summary>
            /// The attribute keeps values that were saved under the former field name.
            /// </summary>
            [UnityEngine.Serialization.FormerlySerializedAs("countedSubTypes"), SerializeField] private ResourceProduction.ResourceProductionType[] ignoredSubTypes = default;

            public ResourceProduction.ResourceProductionType ProductionType => productionType;
            public ResourceProduction.ResourceProductionType[] IgnoredSubTypes => ignoredSubTypes;

            /// <summary>
            /// Returns the production types that IsSubCategoryOf places under productionType.
            /// </summary>
            public IEnumerable<ResourceProduction.ResourceProductionType>   FindSubTypes()
            {
                List<ResourceProduction.ResourceProductionType> subTypes = new List<ResourceProduction.ResourceProductionType>();
                Array values = Enum.GetValues(typeof(ResourceProduction.ResourceProductionType));
                for (int i = 0; i < values.Length; i++)
                {
                    if (((ResourceProduction.ResourceProductionType)i).IsSubCategoryOf(productionType))
                    {
                        subTypes.Add((ResourceProduction.ResourceProductionType)i);
                    }
                }
                return subTypes;
            }
        }
    }
}
