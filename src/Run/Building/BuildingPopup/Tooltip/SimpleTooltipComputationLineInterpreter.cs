/*
 * Builds one rich-text tooltip line by walking the configured sentence sections in order, each
 * appending localized text, a styled number, an icon or a villager or stat readout, every piece
 * followed by a space. Before any text is built, the different-behaviour flags and the required
 * trait decide whether the line is dropped (null) or shown with formula evaluation suppressed. A
 * single running amount, seeded from ForceFormulaResult, is shared across sections, so a number
 * set by one section drives the sign suffix of a later icon. The finished text is wrapped as an
 * ImportanceString carrying this interpreter's Importance.
 */
using System.Linq;
using System.Text;
using Framework;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Application.Localisation;
using Kingdom.Run.Building.BuildingProduction;
using Kingdom.Run.Building.Mentoring;
using Kingdom.Run.Stat;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Work;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Building.BuildingPopup.Tooltip
{
    [System.Serializable]
    public class SimpleTooltipComputationLineInterpreter : TooltipComputationLineInterpreter
    {
        /// <summary>
        /// Returns null to hide the line. Both a null workerSlot and a slot without a villager
        /// count as "no worker", and every section reading villager data skips itself in that case
        /// instead of failing.
        /// </summary>
        public override ImportanceString Interpret(WorkerSlot workerSlot, Vector2 bonusRange, int baseAmount, bool conditionsHaveBeenMet, Stat.Stat stat = null, string iconId = null)
        {
            bool remove = false;
            StringBuilder stringBuilder = new StringBuilder();
            
            // && binds tighter than ||, so this fires for either the NoWorker flag with an empty
            // or null slot, or the ConditionsNotMet flag with unmet conditions.
            if (this.DifferentBehaviourSource.HasFlag(EDifferentBehaviourSource.NoWorker) && workerSlot?.Villager == null
             || this.DifferentBehaviourSource.HasFlag(EDifferentBehaviourSource.ConditionsNotMet) && !conditionsHaveBeenMet)
            {
                if (this.HideLine)
                {
                    return null;
                }
                else
                {
                    // The line is kept but InterpretedValue sections stop evaluating their formula
                    // and print the carried amount instead, which is ForceFormulaResult unless an
                    // earlier relation section overwrote it.
                    remove = true;
                }
            }
            
            //§ TRAIT
            if (this.DifferentBehaviourSource.HasFlag(EDifferentBehaviourSource.HasTrait))
            {
                // With no villager the trait test is skipped entirely, so the line goes on
                // whatever HideLine says.
                if (workerSlot?.Villager != null)
                {
                    // HideLine flips the meaning of the trait test: when set, a worker with the
                    // trait hides the line; when clear, the line shows only for workers that have
                    // the trait.
                    if (workerSlot.Villager.TraitsOwner.GetTrait(this.RequiredTrait.Id) != null)
                    {
                        if (this.HideLine)
                        {
                            return null;
                        }
                    }
                    else
                    {
                        if (!this.HideLine)
                        {
                            return null;
                        }
                    }
                }
            }

            // Running amount shared by all sections; it is only replaced by InterpretedValue (when
            // not suppressed) and the two relation sections.
            float amountTreated = this.ForceFormulaResult;

            for (int i = 0; i < this.SentenceSections.Length; i++)
            {
                SentenceSection section = this.SentenceSections[i];
                switch (section.ContentType)
                {
                    case SentenceSection.ContentTypeEnum.LocalizationKey:
                        stringBuilder.Append(TPLib.Localization.Localizer.Get(section.LocalizationKey)).AppendSpace();
                        break;

                    case SentenceSection.ContentTypeEnum.BuildingSkill1Name:
                        if (stat == null)
                        {
                            // Inside the switch, continue moves to the next section, so a section
                            // without the data it needs appends nothing, not even a space.
                            continue;
                        }
                        stringBuilder.Append(stat.StylizedSmallLocalizedName).AppendSpace();
                        break;

                    case SentenceSection.ContentTypeEnum.InterpretedValue:
                        if (!remove)
                        {
                            // The formula is initialised each time before it is evaluated.
                            section.AmountProducedFormula.Init();
                            if (section.ResultIsPercentage)
                            {
                                amountTreated = section.AmountProducedFormula.GetResult(section.GetSentenceFormulaArgument(workerSlot, baseAmount, bonusRange, stat));
                                // The formula result is read as a fraction of baseAmount: with
                                // baseAmount 10 and a result of 0.3 the shown amount is 10 + 3 =
                                // 13, and with RoundToInt a result of 0.26 gives 12.6, shown as
                                // 13.
                                amountTreated = baseAmount + baseAmount * amountTreated;

                                if (section.RoundToInt)
                                {
                                    amountTreated = Mathf.RoundToInt(amountTreated);
                                }
                            }
                            else
                            {
                                amountTreated = section.GetFinalAmount(workerSlot, bonusRange, baseAmount, section.RoundToInt, stat);
                            }
                        }

                        // Inversion also applies to the carried amount when evaluation was
                        // suppressed.
                        if (section.InvertOriginalSign)
                        {
                            amountTreated *= -1;
                        }

                        // Only "+" is added; negative numbers already get their "-" from ToString,
                        // and zero shows as "+0".
                        string sign = section.ShowSignIfNeeded ? (amountTreated >= 0 ? "+" : string.Empty) : string.Empty;
                        string value = string.Format("<style=\"Number\">{0}{1}</style>", sign, amountTreated.ToString(section.InterpretedValueFormatting));
                        
                        if (section.DisplayBetweenParenthesis)
                        {
                            stringBuilder.Append("(");
                        }
                        
                        // With a formatting key, the styled number is substituted into the
                        // localized format string rather than appended alone.
                        if (string.IsNullOrEmpty(section.FormattingLocalizationKey))
                        {
                            stringBuilder.Append(value)
                                         .AppendSpace();
                        }
                        else
                        {
                            stringBuilder.AppendFormatLocalised(section.FormattingLocalizationKey, value)
                                         .AppendSpace();
                        }

                        if (section.DisplayBetweenParenthesis)
                        {
                            stringBuilder.Append(")");
                        }
                        break;

                    case SentenceSection.ContentTypeEnum.Icon:
                        if (section.AddSuffixSwitchValue)
                        {
                            // This changes the iconId parameter itself, so a second suffixed Icon
                            // section in the same call appends another suffix to the already
                            // suffixed id.
                            iconId += " " + (amountTreated >= 0 ? "Positive" : "Negative");
                        }
                        stringBuilder.AppendFormat("<size={0}%><sprite name=\"{1}\"></size>", section.IconSize, iconId);
                        break;

                    case SentenceSection.ContentTypeEnum.BuildingSkill1Value:
                        if (stat == null)
                        {
                            continue;
                        }
                        // For noble buildings the percentage is averaged over every building slot,
                        // counting empty slots as 0: slots at 0.6 and empty give 0.3, shown as
                        // "(30 %)". Otherwise the passed stat's own percentage is used.
                        float percentage = (workerSlot != null && NobleBuilding.NobleIds.Contains(workerSlot.Building.Id)) ? workerSlot.Building.BuildingSlots.Average(slot => slot.Villager != null ? slot.Villager.StatsOwner.GetStatById(stat.Id).GetCurrentPercentage() : 0) : stat.GetCurrentPercentage();
                        stringBuilder.Append("(")
                                     .AppendFormat("<style=\"Number\">{0}{1}</style>", string.Empty, Mathf.RoundToInt(percentage * 100))
                                     .AppendSpace()
                                     .Append("%)")
                                     .AppendSpace();
                        break;

                    case SentenceSection.ContentTypeEnum.RelationPositiveValue:
                        // Rounded skill bonus of all current workers, or 0 without a slot; it also
                        // becomes the carried amount, so a following icon picks its suffix from
                        // it.
                        amountTreated = Mathf.RoundToInt(workerSlot != null ? workerSlot.Building.BuildingProfile.GetSkillBonus(workerSlot.Building.GetWorkers(), bonusRange) : 0);
                        stringBuilder.Append(amountTreated).AppendSpace();
                        break;

                    case SentenceSection.ContentTypeEnum.RelationNegativeValue:
                        // Shows what remains of the base after the rounded bonus: baseAmount 10
                        // with a bonus of 3.6 gives 10 - 4 = 6.
                        amountTreated = baseAmount - Mathf.RoundToInt(workerSlot != null ? workerSlot.Building.BuildingProfile.GetSkillBonus(workerSlot.Building.GetWorkers(), bonusRange) : 0);
                        stringBuilder.Append(amountTreated).AppendSpace();
                        break;

                    case SentenceSection.ContentTypeEnum.Colon:
                        stringBuilder.Append(":").AppendSpace();
                        break;

                    case SentenceSection.ContentTypeEnum.MentorStat:
                        // Mentor, student and mentoring sections apply only when the slot is a
                        // StudentSlot; for any other slot they append nothing.
                        StudentSlot studentSlot = workerSlot as StudentSlot;
                        if (studentSlot == null)
                        {
                            continue;
                        }

                        Run.Villager.Villager mentorVillager = studentSlot.LinkedMentorSlot?.Villager;
                        if (mentorVillager == null)
                        {
                            continue;
                        }
                        
                        // Written as the mentor stat's stylized name followed by its final value
                        // in parentheses.
                        Stat.Stat mentorBonus = mentorVillager.StatsOwner.GetStatById(section.TargetMentorStat.Id);
                        StringBuilder toReturnMentor = new StringBuilder();
                        toReturnMentor.Append(mentorBonus.StylizedLocalizedName).AppendSpace();
                        toReturnMentor.OpenParenthesis()
                            .AppendFormat("<style=\"Number\">{0}{1}</style>", string.Empty, mentorBonus.GetFinalValue())
                            .CloseParenthesis()
                            .AppendSpace();
                        stringBuilder.Append(toReturnMentor.ToString());
                        break;
                    
                    case SentenceSection.ContentTypeEnum.StudentStat:
                        StudentSlot studentSlotTemp = workerSlot as StudentSlot;
                        if (studentSlotTemp == null)
                        {
                            continue;
                        }
                        
                        Run.Villager.Villager studentVillager = studentSlotTemp?.Villager;
                        if (studentVillager == null)
                        {
                            continue;
                        }
                        
                        // Same layout as the mentor stat, but read from the student's own stats.
                        Stat.Stat studentBonus = studentVillager.StatsOwner.GetStatById(section.TargetStudentStat.Id);
                        StringBuilder toReturnStudent = new StringBuilder();
                        toReturnStudent.Append(studentBonus.StylizedLocalizedName).AppendSpace();
                        toReturnStudent.OpenParenthesis()
                            .AppendFormat("<style=\"Number\">{0}{1}</style>", string.Empty, studentBonus.GetFinalValue())
                            .CloseParenthesis()
                            .AppendSpace();
                        stringBuilder.Append(toReturnStudent.ToString());
                        break;
                        
                    case SentenceSection.ContentTypeEnum.MentoringBonus:
                        StudentSlot student = workerSlot as StudentSlot;
                        if (student == null)
                        {
                            continue;
                        }
                        
                        // The number format comes from the section's MentoringBonusFormatting.
                        stringBuilder.AppendFormat("<style=\"Number\">{0}{1}</style>", string.Empty, student.AspirationEvolChancesBonus.ToString(section.MentoringBonusFormatting));
                        break;
                    
                    case SentenceSection.ContentTypeEnum.MentorWorkAbility:
                        StudentSlot studentSlot2 = workerSlot as StudentSlot;
                        if (studentSlot2 == null)
                        {
                            continue;
                        }

                        if (studentSlot2.LinkedMentorSlot?.Villager == null)
                        {
                            continue;
                        }

                        // Ability is scaled by 5 to a star rating and
                        // rounded by RoundToLowestMid; with "#.#" a rating of 0 prints as an empty
                        // string.
                        float mentorAbility = Run.Villager.Work.Work.GetVillagerWorkAbility(workerSlot.Building, studentSlot2.LinkedMentorSlot.Villager);
                        // The title names the mentor's linked work, formatted for the mentor
                        // villager, and is followed by the star rating and a Stars sprite inside
                        // parentheses.
                        stringBuilder.AppendFormatLocalised("WorkAbilityTooltip_Title", TPSingleton<TextFormattingManager>.Instance.Format(studentSlot2.LinkedMentorSlot.LinkedWork.GetLocalizedWorkName(), studentSlot2.LinkedMentorSlot.Villager))
                                        .Append(" (")
                                        .AppendFormat("<style=\"Number\">{0}{1}</style>", string.Empty, (mentorAbility * 5).RoundToLowestMid().ToString("#.#"))
                                        .AppendSpace()
                                        .AppendFormat("<sprite name=\"{0}\">", "Stars")
                                        .AppendSpace()
                                        .Append(") ");
                        break;
                    
                    case SentenceSection.ContentTypeEnum.LocalizedTrait:
                        if (this.RequiredTrait == null)
                        {
                            // A missing RequiredTrait drops the whole line, discarding anything
                            // already built.
                            return null;
                        }

                        stringBuilder.AppendLocalised(this.RequiredTrait.NameLocaKey).AppendSpace();
                        break;
                    
                    case SentenceSection.ContentTypeEnum.MoraleBonusName:
                        // Without a villager in the slot, the section writes nothing.
                        if (workerSlot?.Villager == null)
                        {
                            continue;
                        }
                        // Uses the worker's own morale stat, not the stat passed in.
                        Stat.Stat morale = workerSlot.Villager.StatsOwner.GetStatById(Kingdom.Run.Town.TownManager.MoraleStat.Id);
                        stringBuilder.Append(morale.StylizedLocalizedName).AppendSpace();
                        break;
                    
                    case SentenceSection.ContentTypeEnum.MoraleBonusValue:
                        if (stat == null)
                        {
                            continue;
                        }

                        // In the non-noble case the villager's own morale is read; without an
                        // occupied slot the section writes nothing. Noble buildings average over
                        // all slots, counting empty slots as 0.
                        if (workerSlot == null || workerSlot.Villager == null && !NobleBuilding.NobleIds.Contains(workerSlot.Building.Id))
                        {
                            continue;
                        }
                        // Noble example: slots with morale 10 and 5 average to 7.5, printed as
                        // "(7.5)" because "#0.##" keeps at most two decimals and always at least
                        // one integer digit.
                        float moraleValue = (workerSlot != null && NobleBuilding.NobleIds.Contains(workerSlot.Building.Id)) ? workerSlot.Building.BuildingSlots.Average(slot => slot.Villager != null ? slot.Villager.StatsOwner.GetStatById(TownManager.MoraleStat.Id).GetFinalValue() : 0) : workerSlot.Villager.StatsOwner.GetStatById(TownManager.MoraleStat.Id).GetFinalValue();

                        stringBuilder.OpenParenthesis()
                                     .AppendFormat("<style=\"Number\">{0}{1}</style>", string.Empty, moraleValue.ToString("#0.##"))
                                     .CloseParenthesis()
                                     .AppendSpace();
                        break;
                        
                    case SentenceSection.ContentTypeEnum.BuildingCaracName:
                        // Same output as BuildingSkill1Name.
                        if (stat == null)
                        {
                            continue;
                        }
                        stringBuilder.Append(stat.StylizedSmallLocalizedName).AppendSpace();
                        break;
                        
                    case SentenceSection.ContentTypeEnum.BuildingCaracValue:
                        if (stat == null)
                        {
                            continue;
                        }

                        // Final values are averaged the same way as the noble percentage, then
                        // rounded to an integer for display.
                        float fullValue = (workerSlot != null && NobleBuilding.NobleIds.Contains(workerSlot.Building.Id)) ? workerSlot.Building.BuildingSlots.Average(slot => slot.Villager != null ? slot.Villager.StatsOwner.GetStatById(stat.Id).GetFinalValue() : 0) : stat.GetFinalValue();
                        
                        stringBuilder.Append("(")
                                     .AppendFormat("<style=\"Number\">{0}{1}</style>", string.Empty, Mathf.RoundToInt(fullValue))
                                     .AppendSpace()
                                     .Append(")")
                                     .AppendSpace();
                        break;
                }
            }

            // Trailing spaces from the last section stay in the returned text.
            return stringBuilder.ToImportanceString(this.Importance);
        }
    }
}
