/*
 * Drives the learning-time gauge of a student slot in a building popup, adding mentor awareness on
 * top of the worker gauge. ChangeBuildingSlot moves four subscriptions from the old slot to the
 * new one: gauge time, gauge completion, villager change, and the linked mentor slot's villager
 * change. It then refreshes right away. RefreshGaugeState sets Warning when the building has
 * mentoring, a student is seated and the mentor seat is empty. The tooltip methods build the
 * learning-time breakdown and total from the building's mentoring effects. The direct StudentSlot
 * casts require every slot passed in to be a StudentSlot with a linked mentor slot.
 */
namespace Kingdom.Run.Building.BuildingPopup {
    using Run.Building.Mentoring;
    using Tooltip;
    using Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
    using TPLib.Localization;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    public class BuildingPopupStudentGauge : BuildingPopupWorkerGauge, ITooltipEmphasisClient {
        public override void ChangeBuildingSlot(BuildingSlot newSlot) {
            // Reassigning the same slot returns early, so handlers are never subscribed twice to
            // one slot.
            if (newSlot == BuildingSlot) {
                return;
            }

            // Detach from the outgoing slot and its mentor slot first, so their later events stop
            // refreshing this gauge.
            if (BuildingSlot != null) {
                BuildingSlot.OnGaugeTimeChanged -= RefreshGaugeCompletion;
                BuildingSlot.OnGaugeCompleted -= RefreshOnGaugeCompleted;
                BuildingSlot.OnVillagerChanged -= RefreshOnVillagerChanged;
                (BuildingSlot as StudentSlot).LinkedMentorSlot.OnVillagerChanged -= RefreshOnMentorChanged;
            }
            if (newSlot != null) {
                newSlot.OnGaugeTimeChanged += RefreshGaugeCompletion;
                newSlot.OnGaugeCompleted += RefreshOnGaugeCompleted;
                newSlot.OnVillagerChanged += RefreshOnVillagerChanged;
                (newSlot as StudentSlot).LinkedMentorSlot.OnVillagerChanged += RefreshOnMentorChanged;
            }
            BuildingSlot = newSlot;

            // Events only report future changes, so the new slot's current gauge time and mentor
            // state are pulled in immediately.
            if (BuildingSlot != null) {
                RefreshGaugeCompletion(BuildingSlot.CurrentGaugeTime);
                RefreshGaugeState();
            }
        }

        protected override void OnDestroy() {
            // Only the mentor-slot handler is removed here, before deferring to the base
            // OnDestroy.
            if (BuildingSlot != null) {
                (BuildingSlot as StudentSlot).LinkedMentorSlot.OnVillagerChanged -= RefreshOnMentorChanged;
            }

            base.OnDestroy();
        }

        public override void RefreshGaugeState() {
            ProductionGaugeState crtGaugeState = CurrentGaugeState;
            // For example, a seated student with an empty mentor seat in a mentoring building
            // gives Warning, and filling the mentor seat gives Legal again.
            if (BuildingSlot.Building.HasMentoring && BuildingSlot.Villager != null && (BuildingSlot as StudentSlot).LinkedMentorSlot.Villager == null){
                CurrentGaugeState = ProductionGaugeState.Warning;
            } else {
                CurrentGaugeState = ProductionGaugeState.Legal;
            }

            // The colour is refreshed only when the state actually flips, not on every call.
            if (CurrentGaugeState != crtGaugeState) {
                RefreshGaugeColor();
            }
        }

        /// <summary>
        /// The new mentor villager is ignored; the state is re-derived from the slot. The null
        /// guard covers mentor events arriving while no slot is shown.
        /// </summary>
        protected void RefreshOnMentorChanged(Villager.Villager newVillager) {
            if (BuildingSlot == null) {
                return;
            }

            RefreshGaugeState();
        }

        /// <summary>
        /// Returns null when the slot is not a student slot or no interpreters are configured.
        /// Otherwise it returns one line per interpreter that yields a non-null string.
        /// </summary>
        public override ImportanceString[] GetComputationDetailsTooltipTexts(){
            StudentSlot studentSlot = BuildingSlot as StudentSlot;
            if(studentSlot == null){
                return null;
            }
            List<ImportanceString> result = new List<ImportanceString>();

            TooltipComputationLineInterpreter[] lineInterpreters = studentSlot?.Building?.BuildingEffects?.MentoringEffects?.TooltipComputationLinesInterpreter?.TooltipComputationLineInterpreters;
            if(lineInterpreters==null) return null;
            // The breakdown is shown as active only when the building is built and the slot has a
            // gauge, is unlocked and is occupied, while mentoring is enabled and a mentor villager
            // is seated.
            bool canBeApplied = studentSlot.Building.IsBuilt
                && studentSlot.HasGauge && !studentSlot.IsLocked && studentSlot.Villager != null
                && studentSlot.Building.HasMentoring && studentSlot.LinkedMentorSlot != null
                && studentSlot.LinkedMentorSlot.Villager != null;
            BuildingMentoringEffects mentoringEffects = studentSlot.Building.BuildingEffects.MentoringEffects;
            
            for(int i = 0; i<lineInterpreters.Length; i++){
                // Each line receives the mentoring stat range bonus, a base amount of 0, and the
                // linked stat range bonus for the mentor side.
                ImportanceString currentString = lineInterpreters[i].Interpret(
                    studentSlot,
                    mentoringEffects.StatRangeBonus,
                    0,
                    canBeApplied,
                    mentoringEffects.LinkedStatRangeBonus
                );

                if(currentString != null) {
                    result.Add(currentString);
                }
            }

            return result.ToArray();
        }

        public override string GetTotalValueTooltipText() {
            StringBuilder stringBuilder = new StringBuilder();
            Run.Building.BuildingProduction.WorkerSlot workerSlot = BuildingSlot as Run.Building.BuildingProduction.WorkerSlot;
            if(workerSlot != null) {
                // The final learning time comes from the mentoring effects rather than production
                // effects, and it is wrapped in the Number text style.
                float gaugeDuration = workerSlot.Building.BuildingEffects.MentoringEffects.GetFinalTimeToProduce(workerSlot);
                stringBuilder.Append(Localizer.Format("WorkerSlot_GaugeDuration", string.Format("<style=\"Number\">{0}{1}</style>", string.Empty, gaugeDuration)));
            } else {
                // A slot that is not a WorkerSlot yields the literal "ERROR".
                stringBuilder.Append("ERROR");
            }
            
            return stringBuilder.ToString();
        }

        public override string GetTitleTooltipText() {
            return Localizer.Get("StudentSlot_Tooltip_LearningTimeTitle");
        }

        public string GetEmphasisTooltipText() {
            StudentSlot studentSlot = BuildingSlot as StudentSlot;
            if(studentSlot == null) {
                return null;
            }

            // The null-conditional treats a missing linked mentor slot the same as an empty mentor
            // seat, so both show the no-mentor emphasis.
            if(studentSlot.LinkedMentorSlot?.Villager == null) {
                return Localizer.Get("StudentSlot_Tooltip_NoMentor_Emphasis");
            }
            return null;
        }

        /// <summary>
        /// This gauge never supplies an emphasis icon.
        /// </summary>
        public ScaledSprite GetEmphasisTooltipIcon() {
            return null;
        }
    }
}
