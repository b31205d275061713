/*
 * Defines data-driven tooltip lines for building effects. Each line interpreter is serialized with
 * an importance (its indent depth), flags for when it behaves differently, an optional forced
 * formula result, a hide flag, a required trait and an ordered list of sentence sections. Concrete
 * subclasses implement Interpret to build the real text for a worker slot. A SentenceSection is
 * one piece of such a sentence and may carry a formula, which GetFinalAmount fills through
 * FormulaManager and then evaluates. GetRawPreview renders the sections with fixed sample values
 * for inspector previews, and the ScriptableObject at the end holds a list of interpreters and
 * previews them all together.
 */
using Kingdom.Application.Formula;
using Kingdom.Run.Building.BuildingProduction;
using Kingdom.Run.Stat;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Identity.Portrait;
using Kingdom.Run.Villager.Trait;
using Kingdom.Application.Localisation;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using System.Text;
using TPLib;
using TPLib.Localization;
using UnityEngine;
using UnityEngine.Serialization;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;

namespace Kingdom.Run.Building.BuildingPopup.Tooltip {
    [System.Serializable]
    public abstract class TooltipComputationLineInterpreter {
        /// <summary>
        /// A flags enum, so sources combine bitwise: ConditionsNotMet | HasTrait is 5.
        /// </summary>
        [System.Flags]
        public enum EDifferentBehaviourSource {
            None = 0,
            ConditionsNotMet = 1 << 0, //for a reason
            NoWorker = 1 << 1, // for no one
            HasTrait = 1 << 2 // for trait
        }

        /// <summary>
        /// In both previews this sets how many arrows indent the line.
        /// </summary>
        [SerializeField] private int importance;

        [SerializeField] private EDifferentBehaviourSource differentBehaviourSource;
        [SerializeField] private int forceFormulaResult = 0;
        [SerializeField] private bool hideLine = false;
        [SerializeField] private Trait requiredTrait;

        [SerializeField] private SentenceSection[] sentenceSections = null;

        public int Importance {
            get => importance;
        }

        protected SentenceSection[] SentenceSections {
            get => sentenceSections;
        }

        public EDifferentBehaviourSource DifferentBehaviourSource {
            get => differentBehaviourSource;
        }

        public int ForceFormulaResult {
            get => forceFormulaResult;
        }

        public bool HideLine {
            get => hideLine;
        }

        public Trait RequiredTrait {
            get => requiredTrait;
        }

        /// <summary>
        /// Concrete lines build the displayed text from the slot, the bonus range, the base amount
        /// and whether conditions were met; the stat and icon id are optional.
        /// </summary>
        public abstract ImportanceString Interpret(WorkerSlot workerSlot, Vector2 bonusRange, int baseAmount, bool conditionsHaveBeenMet, Kingdom.Run.Stat.Stat stat = null, string iconId = null);

        /// <summary>
        /// Returns a placeholder when there are no sections. Otherwise, at importance 2, the result
        /// starts "Preview : → → " and is followed by the raw preview.
        /// </summary>
        private string GetPreview() {
            if(sentenceSections == null || sentenceSections.Length == 0) {
                return "Nothing will be displayed !";
            }

            StringBuilder sb = new StringBuilder("Preview : ");

            for (int i = 0; i < Importance; i++) {
                sb.Append("→").AppendSpace();
            }

            GetRawPreview(sb);

            return sb.ToString();
        }

        /// <summary>
        /// Appends to the caller's builder and leaves it untouched when there are no sections. It
        /// shows fixed sample numbers, because no worker slot or formula is evaluated here.
        /// </summary>
        public void GetRawPreview(StringBuilder strBldr) {
            if(SentenceSections == null || SentenceSections.Length == 0) {
                return;
            }

            SentenceSection tmpSentenceSection = default;
            string tmpDisplayedText;
            for (int i = 0; i < SentenceSections.Length; ++i) {
                tmpSentenceSection = SentenceSections[i];

                // Content types without a case below, such as BuildingCaracName and
                // BuildingCaracValue, add nothing to the preview.
                switch (tmpSentenceSection.ContentType) {
                    case SentenceSection.ContentTypeEnum.LocalizationKey:
                        tmpDisplayedText = Localizer.Get(tmpSentenceSection.LocalizationKey);
                        if (!string.IsNullOrEmpty(tmpDisplayedText)) {
                            // Size tags are removed from the localized text, so preview sections
                            // render at a uniform size.
                            tmpDisplayedText = tmpDisplayedText.Replace("<size=80%>", "");
                            tmpDisplayedText = tmpDisplayedText.Replace("</size>", "");
                        }
                        strBldr.Append(tmpDisplayedText).AppendSpace();

                        break;

                    case SentenceSection.ContentTypeEnum.BuildingSkill1Name:
                        strBldr.Append("<size=15>◈</size> Charisma").AppendSpace();
                        break;

                    case SentenceSection.ContentTypeEnum.InterpretedValue:
                        // The preview uses 1 as its sample value. With ShowSignIfNeeded and no
                        // inversion it prints "+1"; when inverted it prints "-1", since the sign
                        // comes from ToString.
                        int finalAmountInt = 1;
                        if (tmpSentenceSection.InvertOriginalSign) {
                            finalAmountInt *= -1;
                        }

                        string tmpRes = (tmpSentenceSection.ShowSignIfNeeded ? (finalAmountInt >= 0 ? "+" : string.Empty) : string.Empty) + finalAmountInt.ToString(tmpSentenceSection.InterpretedValueFormatting);

                        // The parentheses wrap the value together with its trailing space, for
                        // example "(+1 )".
                        if(tmpSentenceSection.DisplayBetweenParenthesis) {
                            strBldr.Append("(");
                        }

                        // A formatting key places the value inside a localized template; without
                        // one, the bare value is appended.
                        if (!string.IsNullOrEmpty(tmpSentenceSection.FormattingLocalizationKey)) {
                            strBldr.AppendFormatLocalised(tmpSentenceSection.FormattingLocalizationKey, tmpRes).AppendSpace();
                        } else {
                            strBldr.Append(tmpRes).AppendSpace();
                        }

                        if (tmpSentenceSection.DisplayBetweenParenthesis) {
                            strBldr.Append(")");
                        }

                        break;

                    case SentenceSection.ContentTypeEnum.Icon:
                        strBldr.Append("<size=15>▣</size>");
                        break;

                    case SentenceSection.ContentTypeEnum.BuildingSkill1Value:
                        strBldr.Append("(50%)").AppendSpace();
                        break;

                    case SentenceSection.ContentTypeEnum.RelationPositiveValue:
                        strBldr.Append("5").AppendSpace();
                        break;

                    case SentenceSection.ContentTypeEnum.RelationNegativeValue:
                        strBldr.Append("5").AppendSpace();
                        break;

                    case SentenceSection.ContentTypeEnum.Colon:
                        strBldr.Append(":").AppendSpace();
                        break;

                    case SentenceSection.ContentTypeEnum.MentorStat:
                        // A section with no target stat is skipped silently.
                        if(tmpSentenceSection.TargetMentorStat == null) {
                            break;
                        }

                        StringBuilder statText = new StringBuilder();

                        statText.AppendLocalised(tmpSentenceSection.TargetMentorStat.NameLocaKey).AppendSpace();
                        statText.OpenParenthesis().Append(5).CloseParenthesis().AppendSpace();
                        statText.Append("<size=15>◈</size>");

                        strBldr.Append(statText);

                        break;

                    case SentenceSection.ContentTypeEnum.StudentStat:
                        if (tmpSentenceSection.TargetStudentStat == null) {
                            break;
                        }

                        StringBuilder studentStatText = new StringBuilder();

                        studentStatText.AppendLocalised(tmpSentenceSection.TargetStudentStat.NameLocaKey).AppendSpace();
                        studentStatText.OpenParenthesis().Append(5).CloseParenthesis().AppendSpace();
                        studentStatText.Append("<size=15>◈</size>");

                        strBldr.Append(studentStatText);

                        break;

                    case SentenceSection.ContentTypeEnum.MentoringBonus:
                        // The sample 0.05 goes through the section's own format string; with
                        // "0.00" this prints 0.05.
                        strBldr.Append(0.05f.ToString(tmpSentenceSection.MentoringBonusFormatting));

                        break;

                    // The raw label is appended with no trailing space, unlike most other cases.
                    case SentenceSection.ContentTypeEnum.RawText_EDITORONLY:
                        strBldr.Append(tmpSentenceSection.RawLabel);
                        break;

                    case SentenceSection.ContentTypeEnum.MentorWorkAbility:
                        strBldr.AppendFormatLocalised("WorkAbilityTooltip_Title", "Bûcheron");

                        strBldr.Append($" (3,5<size=15>⁎</size>) ");

                        break;

                    case SentenceSection.ContentTypeEnum.LocalizedTrait:
                        // This reads the line's RequiredTrait rather than a section field, and
                        // nothing is added when it is unset.
                        if (RequiredTrait == null) {
                            break;
                        }

                        strBldr.AppendLocalised(RequiredTrait.NameLocaKey);
                        break;

                    case SentenceSection.ContentTypeEnum.MoraleBonusName:
                        strBldr.Append("<size=15>◈</size> Morale").AppendSpace();
                        break;

                    case SentenceSection.ContentTypeEnum.MoraleBonusValue:
                        strBldr.Append("(50.00)").AppendSpace();
                        break;
                }
            }
        }
    }

    [System.Serializable]
    public struct SentenceSection {
        [System.Serializable]
        public enum ContentTypeEnum {
            LocalizationKey,
            BuildingSkill1Name,
            // Charisma
            InterpretedValue,
            Icon,
            BuildingSkill1Value,
            // (50%)
            RelationPositiveValue,
            RelationNegativeValue,
            Colon,
            MentorStat,
            MentoringBonus,
            RawText_EDITORONLY,
            StudentStat,
            MentorWorkAbility,
            LocalizedTrait,
            MoraleBonusName,
            MoraleBonusValue,
            BuildingCaracName,
            BuildingCaracValue,
        }

        /// <summary>
        /// FormerlySerializedAs lets assets saved under the name "contentType" still load into this
        /// field.
        /// </summary>
        [SerializeField]
        [FormerlySerializedAs("contentType")] private ContentTypeEnum contentTypeEnum;

        [SerializeField] private string localizationKey;

        /// <summary>
        /// The formula evaluated by GetFinalAmount; its expression's variables are overwritten on
        /// each call.
        /// </summary>
        [SerializeField] private Formula amountProducedFormula;
        [SerializeField] private bool showSignIfNeeded;
        [SerializeField] private bool invertOriginalSign;
        [SerializeField] private bool roundToInt;
        [SerializeField] private bool resultIsPercentage;
        [SerializeField] [FormerlySerializedAs("formatting")] private string interpretedValueFormatting;
        [SerializeField] private string formattingLocalizationKey;
        [SerializeField] private bool displayBetweenParenthesis;
        [SerializeField] private int iconSize;
        [SerializeField] private bool addSuffixSwitchValue;
        [SerializeField] private int skillNameIconSize;
        [FormerlySerializedAs("targetStat")] [SerializeField] private Kingdom.Run.Stat.Stat targetMentorStat;
        [SerializeField] private string mentoringBonusFormatting;
        [SerializeField] private string rawLabel;
        [SerializeField] private Kingdom.Run.Stat.Stat targetStudentStat;

        public ContentTypeEnum ContentType => contentTypeEnum;
        public string LocalizationKey => localizationKey;

        public Formula AmountProducedFormula => amountProducedFormula;
        public bool ShowSignIfNeeded => showSignIfNeeded;
        public bool InvertOriginalSign => invertOriginalSign;
        public int IconSize => iconSize;
        public int SkillNameIconSize => skillNameIconSize;
        public bool AddSuffixSwitchValue => addSuffixSwitchValue;
        public bool RoundToInt => roundToInt;
        public bool ResultIsPercentage => resultIsPercentage;
        public string InterpretedValueFormatting => interpretedValueFormatting;
        public Kingdom.Run.Stat.Stat TargetMentorStat => targetMentorStat;
        public Kingdom.Run.Stat.Stat TargetStudentStat => targetStudentStat;
        public string MentoringBonusFormatting => mentoringBonusFormatting;
        public string RawLabel => rawLabel;
        public string FormattingLocalizationKey => formattingLocalizationKey;
        public bool DisplayBetweenParenthesis => displayBetweenParenthesis;

        /// <summary>
        /// Each FormulaManager.Find call fills the expression's variables from one source: slot,
        /// building, town, stats, mentoring, ambiance and stat range. The expression is evaluated
        /// after all of them. workerSlot must not be null, though its villager may be, in which
        /// case null stats are passed.
        /// </summary>
        public float GetFinalAmount(WorkerSlot workerSlot, Vector2 skillBonusRange, int baseAmount, bool roundToInt = true, Kingdom.Run.Stat.Stat stat = null) {
            FormulaManager.FindBuildingSkillBonus(amountProducedFormula.Expression, workerSlot, skillBonusRange);
            FormulaManager.FindBuildingDatas(amountProducedFormula.Expression, workerSlot);
            FormulaManager.FindGenericTownParameters(amountProducedFormula.Expression);
            FormulaManager.FindBuildingBaseProduction(amountProducedFormula.Expression, baseAmount);
            FormulaManager.FindBuildingUpgradeDatas(amountProducedFormula.Expression, workerSlot);
            FormulaManager.FindStats(amountProducedFormula.Expression, workerSlot.Villager?.StatsOwner);
            FormulaManager.FindGeneralData(amountProducedFormula.Expression, "BaseVillager", baseAmount);
            FormulaManager.FindMentoringData(amountProducedFormula.Expression);
            FormulaManager.FindMentorEffect(amountProducedFormula.Expression, workerSlot);
            FormulaManager.FindStudentSkillEffect(amountProducedFormula.Expression, workerSlot);
            FormulaManager.FindAmbianceData(amountProducedFormula.Expression, workerSlot?.Building);
            FormulaManager.FindStatRangeBonus(amountProducedFormula.Expression, workerSlot?.Villager?.StatsOwner, stat, skillBonusRange);

            // When rounding is on, a value of 3.6 comes back as 4.0, still typed as float.
            return roundToInt ? Mathf.RoundToInt((float)amountProducedFormula.Expression.Value) : (float)(amountProducedFormula.Expression.Value);
        }

        /// <summary>
        /// Fills the formula's variables as GetFinalAmount does and gives back the filled expression
        /// for the formula to evaluate, unrounded.
        /// </summary>
        public Framework.Expression.Expression GetSentenceFormulaArgument(WorkerSlot workerSlot, int baseAmount, Vector2 skillBonusRange, Kingdom.Run.Stat.Stat stat = null) {
            // The returned amount is discarded; the call is made only to fill the formula's
            // variables. Note that baseAmount and skillBonusRange are passed here in the opposite
            // order to this method's own parameters.
            GetFinalAmount(workerSlot, skillBonusRange, baseAmount, false, stat);
            return amountProducedFormula.Expression;
        }
    }

    /// <summary>
    /// Creates an asset that holds the ordered set of line interpreters used by a building tooltip.
    /// </summary>
    [CreateAssetMenu(menuName = "Kingdom/Building/Tooltip/EffectComputationInterpreter", fileName = "Effect Computation Interpreter")]
    public class TooltipComputationLinesInterpreter : SerializedScriptableObject {
        /// <summary>
        /// The element type is abstract, so the array relies on the Odin serializer of
        /// SerializedScriptableObject to keep each concrete subclass.
        /// </summary>
        [SerializeField] private TooltipComputationLineInterpreter[] tooltipComputationLineInterpreters;

        public TooltipComputationLineInterpreter[] TooltipComputationLineInterpreters => tooltipComputationLineInterpreters;

        /// <summary>
        /// Starts with a header line and then a blank line before each interpreter. Arrows are
        /// added without spaces, so importance 2 gives "→→" ahead of that line's raw preview.
        /// </summary>
        private string GetPreview() {
            if(tooltipComputationLineInterpreters == null || tooltipComputationLineInterpreters.Length == 0) {
                return "Nothing will be displayed !";
            }

            StringBuilder sb = new StringBuilder("Preview : ").AppendLine();

            for (int i = 0; i < tooltipComputationLineInterpreters.Length; i++) {
                sb.AppendLine();
                for (int j = 0; j < tooltipComputationLineInterpreters[i].Importance; j++) {
                    sb.Append("→");
                }
                tooltipComputationLineInterpreters[i].GetRawPreview(sb);
            }

            return sb.ToString();
        }
    }
}
