/*
 * Template dating scene whose Copy deep-copies every step, so pooled runtime instances never share
 * step objects with the asset. Init draws a location from the shared pool, builds two topic
 * answers and links the steps. Init must run before any step plays. Steps then read the location,
 * the answers and the player's answer back through LinkedDatingScene.
 */
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Pool;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Topic;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Couple.DatingScene
{
    [CreateAssetMenu(fileName = "Dating Scene 01", menuName = "Kingdom/Couple/Dating Scene", order = 0)]
    public class DatingScene : SerializedScriptableObject, IPooledData
    {
        [SerializeField]
        private string id;

        [SerializeField]
        private DatingSceneStep[] steps;

        public DatingLocation DatingLocation { get; protected set; }

        /// <summary>
        /// After Init this holds exactly two answers in shuffled order, and exactly one of them is
        /// good.
        /// </summary>
        public List<DatingSceneTopicAnswer> Answers { get; protected set; } = new List<DatingSceneTopicAnswer>();
        public DatingSceneTopicAnswer PlayerAnswer { get; protected set; }
        /// <summary>
        /// Stays false until a step with an answer choice completes with a non-null answer.
        /// </summary>
        public bool IsPlayerAnswerCorrect => PlayerAnswer != null && PlayerAnswer.IsGoodAnswer;

        public DatingSceneStep[] Steps => steps;

        public string Id => id;
        /// <summary>
        /// Set by Use and cleared by Release, so the pool can tell whether this instance is in use.
        /// </summary>
        public bool CurrentlyUsed { get; protected set; } = false;

        /// <summary>
        /// Stays null after Init until a background effect sets it.
        /// </summary>
        public Sprite CurrentBackground { get; protected set; } = null;

        // Functions

        public virtual void Copy(DatingScene datingSceneToCopy)
        {
            // Location, answers and player answer are not copied, because Init rebuilds them each
            // time the instance is used.
            id = datingSceneToCopy.id;
            steps = new DatingSceneStep[datingSceneToCopy.steps.Length];

            for (int i = 0; i < steps.Length; i++)
            {
                DatingSceneStep newStep = datingSceneToCopy.steps[i].CreateInstance();
                newStep.Copy(datingSceneToCopy.steps[i]);

                steps[i] = newStep;
            }
        }

        public virtual DatingScene CreateInstance()
        {
            // This builds the base DatingScene type, so a subclass has to override it to get
            // instances of its own type.
            return CreateInstance<DatingScene>();
        }

        public virtual void ChangeCurrentBackground(string newBackgroundId)
        {
            // An unknown id is ignored, and no change is reported.
            if (DatingLocation.Backgrounds.ContainsKey(newBackgroundId))
            {
                CurrentBackground = DatingLocation.Backgrounds[newBackgroundId];
                // Listeners are told only when the background has actually changed.
                DatingScenesPlayer.Instance.TriggerOnSceneBackgroundChanged();
            }
        }

        /// <summary>
        /// The topic lists are passed by ref and shrink as topics are used, so scenes initialised
        /// one after another do not reuse a topic. availableTopics must not be empty.
        /// </summary>
        public virtual void Init(ref List<string> availableTopics, ref List<string> neutralTopics)
        {
            // This consumes one location from the pool, which changes the pool's saved state.
            DatingLocation = TownManager.Instance.DatingOwner.DatingSpace.DatingLocationPool.GetRandomLocation();

            InitAnswers(ref availableTopics, ref neutralTopics);

            // Clears the results left by the instance's previous use.
            PlayerAnswer = null;
            CurrentBackground = null;

            // Steps are linked last, after the location and the answers exist.
            for (int i = 0; i < steps.Length; i++)
            {
                steps[i].Init(this);
            }
        }

        public void Release()
        {
            CurrentlyUsed = false;
        }

        public void SetPlayerAnswer(DatingSceneTopicAnswer selectedAnswer)
        {
            PlayerAnswer = selectedAnswer;
        }

        public void Use()
        {
            CurrentlyUsed = true;
        }

        protected virtual void InitAnswers(ref List<string> availableTopics, ref List<string> neutralTopics)
        {
            Answers.Clear();

            string firstTopicId = availableTopics[Random.Range(0, availableTopics.Count)];
            availableTopics.Remove(firstTopicId);

            Topic firstTopic = DatingSpace.Instance.PotentialCouple.Partner.TopicsOwner.Topics[firstTopicId];
            // The equality test makes a chance of 1 always pass, because the float Range can
            // return exactly 1, and 1 < 1 is false.
            bool firstAnswerIsLiking = Random.Range(0f, 1f) < DatingSpace.Instance.OptionAIsLikingTopicChance || DatingSpace.Instance.OptionAIsLikingTopicChance == 1f;
            // The answer is good when its liking matches the partner's: a liking answer on a topic
            // the partner likes is good.
            bool firstAnswerIsGood = firstAnswerIsLiking == firstTopic.IsLiked;

            Answers.Add(new DatingSceneTopicAnswer(firstTopic, firstAnswerIsLiking, firstAnswerIsGood));

            // The second topic can be a non-neutral one only if the roll passes and an available
            // topic is left.
            bool secondAnswerIsNotNeutral = (Random.Range(0f, 1f) < DatingSpace.Instance.SecondTopicIsNotNeutralChance || DatingSpace.Instance.SecondTopicIsNotNeutralChance == 1f) && availableTopics.Count > 0;

            // With no neutral topics left, the second answer is forced onto an available topic.
            if (neutralTopics.Count == 0 && secondAnswerIsNotNeutral == false)
            {
                secondAnswerIsNotNeutral = true;
            }

            if (secondAnswerIsNotNeutral)
            {
                string secondTopicId = availableTopics[Random.Range(0, availableTopics.Count)];
                availableTopics.Remove(secondTopicId);

                Topic secondTopic = DatingSpace.Instance.PotentialCouple.Partner.TopicsOwner.Topics[secondTopicId];

                // The second answer's good flag is the opposite of the first one's. If the first
                // is good and the partner likes this topic, the answer claims dislike and so is
                // wrong.
                Answers.Add(new DatingSceneTopicAnswer(secondTopic, firstAnswerIsGood ? !secondTopic.IsLiked : secondTopic.IsLiked, !firstAnswerIsGood));
            }
            else
            {
                string neutralTopicId = neutralTopics[Random.Range(0, neutralTopics.Count)];
                neutralTopics.Remove(neutralTopicId);

                // Neutral topics come from the global topic items, not from the partner's own
                // topics.
                Topic neutralTopic = TPSingleton<SettingsLinker>.Instance.TopicGlobalSettings.AllTopicItems.GetItem(neutralTopicId);
                bool secondAnswerIsLiking = Random.Range(0f, 1f) < DatingSpace.Instance.OptionBIsLikingTopicChance || DatingSpace.Instance.OptionBIsLikingTopicChance == 1f;

                // The liking is random here, but the goodness is simply the opposite of the first
                // answer's.
                Answers.Add(new DatingSceneTopicAnswer(neutralTopic, secondAnswerIsLiking, !firstAnswerIsGood));
            }

            // Shuffled so that the good answer's position gives nothing away.
            TPHelpers.Shuffle(Answers);
        }
    }
}
