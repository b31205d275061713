/*
 * Tooltip for a student slot that shows the student's primary skill and the experience the student
 * gains from mentoring. It keeps listeners on up to four stats: the student stat named by the
 * xp-gain effect and, while a mentor sits in the linked slot, the mentor's primary skill, the
 * building's main characteristic and the effect's mentor stat. SetContent and the villager-change
 * handlers remove the old listeners before resolving the stats again and adding new ones, and any
 * change to a tracked stat redraws the content.
 */
namespace Kingdom.Run.Building.BuildingPopup.Mentoring.Display {
    using Kingdom.Run.Building.Mentoring;
    using Kingdom.Run.Stat;
    using Kingdom.Run.Stat.Display;
    using System;
    using TMPro;
    using TPLib;
    using TPLib.Localization;
    using TPLib.UI;
    using UnityEngine;

    public class StudentEffectsTooltip : MentoringEffectsTooltip {
        [SerializeField] private StatDisplay primarySkillDisplay;
        [SerializeField] private TextMeshProUGUI primarySkillXpGainText;

        /// <summary>
        /// Stats currently listened to; the Change...LinkedStats methods resolve them, and a field
        /// holds null when its stat does not apply.
        /// </summary>
        private Stat linkedStudentMainStat;
        private Stat linkedMentorMainStat;
        private Stat linkedMentorAbilityCaracStat;
        private Stat linkedMentorAbilitySkillStat;
        protected StudentSlot StudentSlot => BuildingSlot as StudentSlot;

        public override void SetContent(Kingdom.Run.Building.Mentoring.BuildingMentoringEffect[] newEffects, BuildingSlot newBuildingSlot) {
            // Listeners are removed while the fields still name the old stats, since AddListeners
            // below overwrites them.
            this.RemoveListeners();
            // Villager-change handlers are detached from the old slot and its linked mentor slot
            // before the new slot is stored, then attached to the new ones.
            if (this.BuildingSlot != null) {
                this.BuildingSlot.OnVillagerChanged -= this.RefreshOnVillagerChanged;
                if (this.StudentSlot != null && this.StudentSlot.LinkedMentorSlot != null)
                    this.StudentSlot.LinkedMentorSlot.OnVillagerChanged -= this.RefreshOnMentorChanged;
            }
            this.Effects = newEffects;
            this.BuildingSlot = newBuildingSlot;
            if (newBuildingSlot != null) {
                newBuildingSlot.OnVillagerChanged += this.RefreshOnVillagerChanged;
                if (this.StudentSlot != null && this.StudentSlot.LinkedMentorSlot != null)
                    this.StudentSlot.LinkedMentorSlot.OnVillagerChanged += this.RefreshOnMentorChanged;
            }
            this.AddListeners();
        }

        protected override void RefreshEffects() {
            IncreaseStudentSkillsEffect xpGainSkillEfect = null;
            if (Effects != null && this.BuildingSlot != null && this.BuildingSlot.Villager != null) {
                for (int i = 0; i < Effects.Length; i++) {
                    // Every matching effect redraws the same fields, so with several such effects
                    // the last one decides what is shown.
                    if (Effects[i] is IncreaseStudentSkillsEffect) {
                        xpGainSkillEfect = Effects[i] as IncreaseStudentSkillsEffect;
                        this.primarySkillDisplay.ChangeLinkedStat(this.BuildingSlot.Villager.StatsOwner.GetStatById(this.BuildingSlot.Building.BuildingProfile.BuildingPrimarySkill.Id));
                        this.primarySkillDisplay.Refresh();
                        if (this.BuildingSlot is StudentSlot && ((StudentSlot)this.BuildingSlot).LinkedMentorSlot.Villager != null) {
                            xpGainSkillEfect.ComputeFormulas(StudentSlot);
                            // The gain is computed for the slot and rounded to two decimals, so
                            // 3.14159 is shown as 3.14; without a mentor villager the text shows
                            // 0.
                            this.primarySkillXpGainText.text = Localizer.Format(Constants.XpGainTextId, Math.Round(xpGainSkillEfect.GetPrimarySkillGainValue(), 2));
                        }
                        else {
                            this.primarySkillXpGainText.text = Localizer.Format(Constants.XpGainTextId, 0f);
                        }
                    }
                }
            }
           
        }

        /// <summary>
        /// Returns the first IncreaseStudentSkillsEffect, or null when there are no effects, no
        /// slot, or no such effect.
        /// </summary>
        protected IncreaseStudentSkillsEffect GetXpGainSkillEfect() {
            if (Effects != null && this.BuildingSlot != null) {
                for (int i = 0; i < Effects.Length; i++) {
                    if (Effects[i] is IncreaseStudentSkillsEffect) {
                        return Effects[i] as IncreaseStudentSkillsEffect;
                    }
                }
            }
            return null;
        }

        protected void AddListeners() {
            this.AddMentorListeners();
            this.AddStudentListeners();
        }

        protected void AddMentorListeners() {
            // The stats are resolved again before subscribing, so the listeners follow the current
            // mentor.
            this.ChangeMentorLinkedStats();
            if (linkedMentorMainStat != null)
                this.linkedMentorMainStat.OnStatChanged += this.StatValueChanged;
            if (linkedMentorAbilityCaracStat != null)
                this.linkedMentorAbilityCaracStat.OnStatChanged += this.StatValueChanged;
            if (linkedMentorAbilitySkillStat != null)
                this.linkedMentorAbilitySkillStat.OnStatChanged += this.StatValueChanged;
        }

        protected void AddStudentListeners() {
            this.ChangeStudentLinkedStats();
            if (linkedStudentMainStat != null)
                this.linkedStudentMainStat.OnStatChanged += this.StatValueChanged;
        }

        protected void ChangeMentorLinkedStats() {
            StudentSlot studentSlot = this.StudentSlot;
            IncreaseStudentSkillsEffect xpGainSkillEfect = this.GetXpGainSkillEfect();
            // All three fields are cleared first, so nothing is tracked without a student slot, a
            // mentor villager or the effect.
            this.linkedMentorAbilityCaracStat = null;
            this.linkedMentorAbilitySkillStat = null;
            this.linkedMentorMainStat = null;
            if (studentSlot != null && studentSlot.LinkedMentorSlot.Villager != null && xpGainSkillEfect != null) {
                this.linkedMentorAbilitySkillStat = studentSlot.LinkedMentorSlot.Villager.StatsOwner.GetStatById(studentSlot.Building.BuildingProfile.BuildingPrimarySkill.Id);
                // With no main characteristic, only the mentor's primary skill is tracked.
                if (studentSlot.Building.BuildingProfile.BuildingMainCarac != null) {
                    // When the main characteristic is the effect's mentor stat, that stat is
                    // stored only once, so it is not listened to through two fields.
                    if (studentSlot.Building.BuildingProfile.BuildingMainCarac.Id != xpGainSkillEfect.MentorStat.Id) {
                        this.linkedMentorAbilityCaracStat = studentSlot.LinkedMentorSlot.Villager.StatsOwner.GetStatById(studentSlot.Building.BuildingProfile.BuildingMainCarac.Id);
                        this.linkedMentorMainStat = studentSlot.LinkedMentorSlot.Villager.StatsOwner.GetStatById(xpGainSkillEfect.MentorStat.Id);
                    }
                    else
                        this.linkedMentorMainStat = studentSlot.LinkedMentorSlot.Villager.StatsOwner.GetStatById(xpGainSkillEfect.MentorStat.Id);
                }
            }
        }

        protected void ChangeStudentLinkedStats() {
            StudentSlot studentSlot = this.StudentSlot;
            IncreaseStudentSkillsEffect xpGainSkillEfect = this.GetXpGainSkillEfect();
            this.linkedStudentMainStat = null;
            if (studentSlot != null && studentSlot.Villager != null && xpGainSkillEfect != null) {
                // The student's tracked stat is the one the effect names, not the building's
                // primary skill.
                this.linkedStudentMainStat = studentSlot.Villager.StatsOwner.GetStatById(xpGainSkillEfect.StudentStat.Id);
            }
        }

        protected void RemoveListeners() {
            this.RemoveMentorListeners();
            this.RemoveStudentListeners();
        }

        protected void RemoveMentorListeners() {
            if (linkedMentorMainStat != null)
                this.linkedMentorMainStat.OnStatChanged -= this.StatValueChanged;
            if (linkedMentorAbilityCaracStat != null)
                this.linkedMentorAbilityCaracStat.OnStatChanged -= this.StatValueChanged;
            if (linkedMentorAbilitySkillStat != null)
                this.linkedMentorAbilitySkillStat.OnStatChanged -= this.StatValueChanged;
        }

        protected void RemoveStudentListeners() {
            if (linkedStudentMainStat != null)
                this.linkedStudentMainStat.OnStatChanged -= this.StatValueChanged;
        }

        /// <summary>
        /// A change to any tracked stat redraws the whole tooltip content.
        /// </summary>
        protected void StatValueChanged() {
            this.RefreshContent();
        }

        protected void RefreshOnMentorChanged(Villager.Villager newVillager) {
            this.RemoveMentorListeners();
            // Mentor listeners are restored only when a mentor now sits in the linked slot; the
            // content is redrawn either way.
            if (this.StudentSlot.LinkedMentorSlot.Villager != null) {
                this.ChangeMentorLinkedStats();
                this.AddMentorListeners();
            }
            this.RefreshContent();
        }

        protected override void RefreshOnVillagerChanged(Villager.Villager newVillager) {
            base.RefreshOnVillagerChanged(newVillager);
            // A new student means new stats, so every listener is rebuilt after the base refresh.
            this.RemoveListeners();
            this.AddListeners();
        }

        public static class Constants {
            /// <summary>
            /// Localization key formatted with the rounded gain as its single argument.
            /// </summary>
            public const string XpGainTextId = "StudentSlot_MentoringEffectsTooltip_XpGain";
        }
    }
}
