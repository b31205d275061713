/*
 * Tests mentoring in a school asset: a student's skill rises toward the mentor's only while a
 * mentor is seated, the mentor formulas and tooltips still work while the mentor slot is empty,
 * and a hindering trait scales down skill learning. School() builds a town with tickets, a
 * mentoring owner, a farming stat and a school with one worker slot and one student slot. It
 * returns the run's copy of the school from the building owner.
 */
using Kingdom.Application.Formula;
using Kingdom.Application.Generic;
using Kingdom.Run.Building;
using Kingdom.Run.Building.BuildingPopup.Tooltip;
using Kingdom.Run.Building.Mentoring;
using Kingdom.Run.Resource;
using Kingdom.Run.Stat;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Trait;
using Kingdom.Run.Villager.Trait.TraitEffect;
using UnityEngine;
using Xunit;
using BuildingAsset = Kingdom.Run.Building.Building;

namespace Kingdom.Tests.Building
{
    public class MentoringTests : WorldTest
    {
        /// <summary>A run's school teaching farming, one mentor slot and one student slot, with these mentoring effects.</summary>
        private static BuildingAsset School(out Stat farming, params BuildingMentoringEffect[] effects)
        {
            // Fixture.Town, Fixture.Resources and Fixture.Buildings set up the town's managers and
            // owners, the same way SceneLoader.Awake and TownManager.Init do.
            TownManager town = Fixture.Town();
            Resource tickets = Fixture.Resource("Tickets", 0);
            Fixture.Resources(town, tickets);
            MentoringOwner mentoring = ScriptableObject.CreateInstance<MentoringOwner>();
            mentoring.Copy(World.Set(World.Set(World.Set(ScriptableObject.CreateInstance<MentoringOwner>(), "settings", new MentoringSettings()), "mentorEffects", new MentoringEffects()), "studentEffects", new MentoringEffects()));
            mentoring.Init();
            World.Set(town, "<MentoringOwner>k__BackingField", mentoring);
            farming = Fixture.Stat<FloatStat>("Farming", new Vector2(0, 10));
            BuildingAsset school = Fixture.Building<BuildingAsset>("School", null, Fixture.Slot());
            World.Set(school, "buildingProfile", World.Set(new BuildingProfile(), "buildingPrimarySkill", farming));
            // One student slot per mentor, so the school's single worker slot gives one student
            // group of one slot.
            World.Set(school, "studentSlotsPerMentor", new[] { new StudentSlot(null) });
            var mentoringEffects = Fixture.Formula(new BuildingMentoringEffects(), "timeToProduceFormula", "BaseTime");
            World.Set(school.BuildingEffects, "buildingMentoringEffects", World.Set(mentoringEffects, "mentoringEffects", effects));
            Builder builder = Fixture.Builder(tickets, 0.1f);
            // A timeline start level of 2 builds the builder and the school at start, and the
            // run's school is looked up by id.
            return Fixture.Buildings(town, new[] { builder, school }, Fixture.Timeline(2, builder, school)).GetBuildingById("School");
        }

        [Fact]
        public void Student_LearnsTheSkillFromHisMentor_EveryGauge_NeverAboveTheMentor()
        {
            // Each completed gauge raises the student's primary skill by 3.
            BuildingAsset runSchool = School(out Stat farming, Fixture.Formula(new IncreaseStudentSkillsEffect(), "primarySkillAmount", "3"));
            StudentSlot studentSlot = runSchool.StudentSlotsGroups[0].StudentSlots[0];
            var mentor = Fixture.Worker("Ann", Fixture.Start(farming, 9));
            var student = Fixture.Worker("Bob", Fixture.Start(farming, 5));

            studentSlot.ChangeVillager(student);
            Assert.True(runSchool.HasMissingMentor());
            // With no mentor seated, 30 days leave the student's farming at 5.
            Fixture.PassDays(30);
            Assert.Equal(5, student.StatsOwner.GetStatById("Farming").GetFinalValue());

            runSchool.BuildingSlots[0].ChangeVillager(mentor);
            Assert.False(runSchool.HasMissingMentor());
            Assert.True(runSchool.CheckMentoringSituation(student, mentor));
            Fixture.PassDays(30);
            // With the mentor at 9, one 30-day gauge takes the student from 5 to 8. The next gauge
            // would give 11, but the result is capped at the mentor's 9.
            Assert.Equal(8, student.StatsOwner.GetStatById("Farming").GetFinalValue());
            Fixture.PassDays(30);
            Assert.Equal(9, student.StatsOwner.GetStatById("Farming").GetFinalValue());
        }

        [Fact]
        public void A_student_waiting_for_a_mentor_uses_his_own_charisma_in_the_mentor_formulas()
        {
            Fixture.Town();
            Stat charisma = Fixture.Stat<FloatStat>("Charisma", new Vector2(0, 10));
            // The student slot gets Bob directly through its backing field, and its mentor slot is
            // an empty worker slot.
            StudentSlot studentSlot = World.Set(new StudentSlot(null), "<Villager>k__BackingField", Fixture.Worker("Bob", Fixture.Start(charisma, 4)));
            studentSlot.SetMentorSlot(Fixture.Slot());
            var expression = FormulaManager.Parser.EvaluateExpression("CharismaMentor * 2");

            // With no mentor seated, CharismaMentor falls back to the student's own charisma of 4,
            // so 4 * 2 evaluates to 8.
            FormulaManager.FindMentorEffect(expression, studentSlot);

            Assert.Equal(8, expression.Value);
        }

        [Fact]
        public void MentorWorkAbilityTooltipLine_IsBuilt_ForAStudentWaitingForAMentor()
        {
            BuildingAsset runSchool = School(out Stat farming);
            StudentSlot studentSlot = runSchool.StudentSlotsGroups[0].StudentSlots[0];
            studentSlot.ChangeVillager(Fixture.Worker("Bob", Fixture.Start(farming, 5)));
            // A tooltip line with one MentorWorkAbility section, interpreted for a student whose
            // mentor slot is empty.
            var section = (SentenceSection)World.Set<object>(new SentenceSection(), "contentTypeEnum", SentenceSection.ContentTypeEnum.MentorWorkAbility);
            var line = World.Set(new SimpleTooltipComputationLineInterpreter(), "sentenceSections", new[] { section });

            Assert.NotNull(line.Interpret(studentSlot, Vector2.zero, 0, true));
        }

        [Fact]
        public void A_hindering_trait_slows_skill_learning_more_at_each_level()
        {
            // Trait level modifiers of 1, 1.5 and 2 for levels 1 to 3.
            World.Set(new GameObject("Settings").AddComponent<SettingsLinker>(), "traitsSettings",
                World.Set(ScriptableObject.CreateInstance<TraitsSettings>(), "upgradableTraitLvlMod", new[] { 1f, 1.5f, 2f }));
            FloatStat farming = Fixture.Stat<FloatStat>("Farming", new Vector2(0, 10));
            MentoringHinderSkillLearningEffect hinder = World.Set(new MentoringHinderSkillLearningEffect(), "skills", new[] { farming });
            hinder.Trait = ScriptableObject.CreateInstance<Trait>();

            // A fresh trait gives a modifier of 0.5; at level 3, whose entry is 2, it halves to
            // 0.25.
            Assert.Equal(0.5f, hinder.GetXpGainModifier(farming));
            hinder.Trait.Level = 3;
            Assert.Equal(0.25f, hinder.GetXpGainModifier(farming));
        }
    }
}
