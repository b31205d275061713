/*
 * Base class for one step of a dating scene. A step supplies display text and may carry an answer
 * choice, plus effects fired when it starts and when it completes. Copy deep-copies the effects,
 * and Init links the step and its effects to the owning scene. The player then calls
 * SetStepStarted and SetStepComplete, which need Init done first, because effects reach the scene
 * through LinkedStep.
 */
using Kingdom.Application.Localisation;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Topic;
using TPLib;
using TPLib.Localization;
using UnityEngine;

namespace Kingdom.Run.Couple.DatingScene
{
    public abstract class DatingSceneStep
    {
        // Members

        [SerializeField]
        private bool hasTopicAnswersChoice;

        [SerializeField]
        private string choiceButtonTextKey;

        [SerializeField]
        [Tooltip("Triggered when starting the step")]
        private DatingSceneStepEffect[] stepStartedEffects;

        [SerializeField]
        [Tooltip("Triggered before going to the next step")]
        private DatingSceneStepEffect[] stepCompleteEffects;

        // Read Only

        public abstract DatingSceneStep CreateInstance();

        public abstract string GetTextContent();

        public DatingScene LinkedDatingScene { get; protected set; } = null;

        public bool HasTopicAnswers => hasTopicAnswersChoice;
        public string ChoiceButtonTextKey => choiceButtonTextKey;

        // Override Functions

        public virtual bool MustBeSkipped => false;

        public virtual void Copy(DatingSceneStep stepToCopy)
        {
            hasTopicAnswersChoice = stepToCopy.hasTopicAnswersChoice;
            choiceButtonTextKey = stepToCopy.choiceButtonTextKey;

            // A null or empty source list leaves this step's list as it was, which is null for a
            // new instance.
            if (stepToCopy.stepStartedEffects != null && stepToCopy.stepStartedEffects.Length != 0)
            {
                stepStartedEffects = new DatingSceneStepEffect[stepToCopy.stepStartedEffects.Length];

                for (int i = 0; i < stepStartedEffects.Length; i++)
                {
                    // CreateInstance yields the matching effect subtype, and Copy then fills in
                    // its fields.
                    DatingSceneStepEffect newEffect = stepToCopy.stepStartedEffects[i].CreateInstance();
                    newEffect.Copy(stepToCopy.stepStartedEffects[i]);

                    stepStartedEffects[i] = newEffect;
                }
            }

            if (stepToCopy.stepCompleteEffects != null && stepToCopy.stepCompleteEffects.Length != 0)
            {
                stepCompleteEffects = new DatingSceneStepEffect[stepToCopy.stepCompleteEffects.Length];

                for (int i = 0; i < stepCompleteEffects.Length; i++)
                {
                    DatingSceneStepEffect newEffect = stepToCopy.stepCompleteEffects[i].CreateInstance();
                    newEffect.Copy(stepToCopy.stepCompleteEffects[i]);

                    stepCompleteEffects[i] = newEffect;
                }
            }
        }

        public virtual void Init(DatingScene datingScene)
        {
            LinkedDatingScene = datingScene;

            if (stepStartedEffects != null && stepStartedEffects.Length != 0)
            {
                for (int i = 0; i < stepStartedEffects.Length; i++)
                {
                    // LinkedStep is set before the effect's Init, so Init can already reach the
                    // step.
                    stepStartedEffects[i].LinkedStep = this;
                    stepStartedEffects[i].Init();
                }
            }

            if (stepCompleteEffects != null && stepCompleteEffects.Length != 0)
            {
                for (int i = 0; i < stepCompleteEffects.Length; i++)
                {
                    stepCompleteEffects[i].LinkedStep = this;
                    stepCompleteEffects[i].Init();
                }
            }
        }

        public void SetStepStarted()
        {
            if (stepStartedEffects != null && stepStartedEffects.Length != 0)
            {
                for (int i = 0; i < stepStartedEffects.Length; i++)
                {
                    stepStartedEffects[i].TriggerEffect();
                }
            }
        }

        /// <summary>
        /// The answer is ignored unless the step has a choice.
        /// </summary>
        public void SetStepComplete(DatingSceneTopicAnswer answer = null)
        {
            if (HasTopicAnswers)
            {
                // Recorded before the complete effects fire, so they see the answer. A null answer
                // clears it, which makes IsPlayerAnswerCorrect false.
                LinkedDatingScene.SetPlayerAnswer(answer);
            }

            if (stepCompleteEffects != null && stepCompleteEffects.Length != 0)
            {
                for (int i = 0; i < stepCompleteEffects.Length; i++)
                {
                    stepCompleteEffects[i].TriggerEffect();
                }
            }
        }

        /// <summary>
        /// Does nothing by default; subclasses log their own details.
        /// </summary>
        public virtual void DebugDisplayStep()
        {

        }
    }
}
