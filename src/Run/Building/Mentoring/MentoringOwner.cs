/*
 * Scriptable owner for mentoring: tuning settings plus two effect lists, one applied to mentors
 * and one to students. Copy sets up an instance from a template owner; it shares the template's
 * settings and effect objects by reference and gives itself a unique name. Init sets up both
 * effect lists, then builds MentorTooltipEffects from the students' LearnTraitFromMentorEffect
 * entries followed by every mentor effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Framework;
using TPLib;
using TPLib.Debugging.Console;
using UnityEngine;
using UnityEngine.Serialization;

namespace Kingdom.Run.Building.Mentoring
{
    [Serializable]
    [CreateAssetMenu(fileName = "Mentoring Owner", menuName = "Kingdom/Building/New MentoringOwner", order = 2)]
    public class MentoringOwner : Owner
    {
        [SerializeField] private MentoringSettings settings;
        [SerializeField] private MentoringEffects mentorEffects;
        [SerializeField] private MentoringEffects studentEffects;

        public MentoringSettings Settings
        {
            get { return settings; }
        }

        public MentoringEffects MentorEffects
        {
            get { return mentorEffects; }
        }

        public Run.Building.Mentoring.BuildingMentoringEffect[] MentorTooltipEffects { get; protected set; }

        public MentoringEffects StudentEffects
        {
            get { return studentEffects; }
        }

        /// <summary>
        /// The property is static and exposed as a dev console command, so toggling it affects
        /// every owner.
        /// </summary>
        [DevConsoleCommand("DoubleAspirationEvolChances")]
        public static bool DoubleAspirationEvolChances { get; set; } = false;

        public override void Copy(Owner ownerToCopy)
        {
            base.Copy(ownerToCopy);

            MentoringOwner refMentoringOwner = (MentoringOwner)ownerToCopy;

            // Appending the instance ID keeps copies from one template apart, for example template
            // name plus an ID.
            name = refMentoringOwner.name + GetInstanceID();

            // These are reference assignments, so the copy and the template share the same
            // settings and effect objects; changing one changes the other.
            settings = refMentoringOwner.Settings;
            mentorEffects = refMentoringOwner.MentorEffects;
            studentEffects = refMentoringOwner.StudentEffects;
        }

        public void Init()
        {
            MentorEffects.Init();
            StudentEffects.Init();
            // The tooltip list is built after both effect lists have been initialised.
            InitMentorTooltipEffects();
        }

        protected void InitMentorTooltipEffects()
        {
            List<BuildingMentoringEffect> mentorTooltipEffects = new List<BuildingMentoringEffect>();

            int i = 0;

            if (studentEffects.HasMentoringEffects)
            {
                for (; i < studentEffects.Effects.Length; i++)
                {
                    // The type test is false for null entries, so empty student positions are left
                    // out.
                    if(studentEffects.Effects[i] is LearnTraitFromMentorEffect)
                        mentorTooltipEffects.Add(studentEffects.Effects[i]);
                }
            }

            if (mentorEffects.HasMentoringEffects)
            {
                // Mentor effects follow the student entries, keeping their own order.
                mentorTooltipEffects.AddRange(mentorEffects.Effects);
            }

            MentorTooltipEffects = mentorTooltipEffects.ToArray();
        }
    }
}
