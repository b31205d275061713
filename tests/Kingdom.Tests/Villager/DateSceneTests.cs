/*
 * Plays a whole date through the dating scenes player. A helper sets up the topics and the debug
 * and text managers the scenes use, the affection earned per good answer, and two scenes of three
 * steps each. Two singles are then seated in the dating slots, matched, and every step is
 * completed in turn. The test listens to the static ready-to-marry and date-stopped events and
 * unsubscribes in finally, so later tests do not receive them. Good answers must end in a marriage
 * offer and bad ones in a failed date, and both profiles must record the date either way.
 */
using Kingdom.Application.Generic;
using Kingdom.Application.Localisation;
using Kingdom.Run.Couple;
using Kingdom.Run.Couple.DatingScene;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Topic;
using TPLib.Debugging;
using UnityEngine;
using Xunit;

using Sex = Kingdom.Run.Villager.Identity.PhysicalIdentity.Sex;

namespace Kingdom.Tests.Villager
{
    public class DateSceneTests : WorldTest
    {
        /// <summary>
        /// Creates a step of type T and sets whether it waits for a topic answer. Only steps built
        /// with true get an answer passed to SetCurrentStepComplete in the test loop.
        /// </summary>
        private static T Step<T>(bool hasAnswers = false) where T : DatingSceneStep, new() => World.Set(new T(), "hasTopicAnswersChoice", hasAnswers);

        /// <summary>
        /// Builds a scene asset with its id and its steps in playing order.
        /// </summary>
        private static DatingScene Scene(string id, params DatingSceneStep[] steps) => World.Set(World.Set(ScriptableObject.CreateInstance<DatingScene>(), "id", id), "steps", steps);

        /// <summary>
        /// The town's topics (SettingsLinker.Init), and a date of two scenes (a place transition, a
        /// topic question and its answer): each good answer earns 0.3 affection, 0.5 makes a match.
        /// </summary>
        private static DatingOwner Dating(TownManager town)
        {
            // Neither manager is kept; they only need to exist while the scenes play.
            new GameObject("Debug").AddComponent<DebugManager>();
            World.Set(new GameObject("Text").AddComponent<TextFormattingManager>(), "textFormatter", ScriptableObject.CreateInstance<Kingdom.Application.Localisation.TextFormatting.TextFormatter>());
            Topic[] topics = new[] { "Fishing", "Music", "Dance", "Cooking", "Hunting" }.Select(id => World.Set(World.Set(World.Set(
                ScriptableObject.CreateInstance<Topic>(), "id", id), "likedInterest", new TopicInterest()), "dislikedInterest", new TopicInterest())).ToArray();
            TopicGlobalSettings topicSettings = World.Set(ScriptableObject.CreateInstance<TopicGlobalSettings>(), "allTopicItems", World.Set(ScriptableObject.CreateInstance<ScriptableObjectsTopicItems>(), "items", topics));
            topicSettings.AllTopicItems.Init();
            World.Set(new GameObject("Settings").AddComponent<SettingsLinker>(), "topicGlobalSettings", topicSettings);
            // Affection earned by the count of good answers: 0 gives 0, 1 gives 0.3 and 2 give
            // 0.6. Two good answers therefore pass the 0.5 match threshold set below.
            World.Set(town.DatingOwner.CoupleAffectionSettings, "goodAnswersAffectionEarned", new[] { 0f, 0.3f, 0.6f });
            DatingOwner dating = Folk.Dating();
            World.Set(dating.DatingSpace, "minimumAffectionToMatch", 0.5f);
            // Each scene plays a place transition, then a topic question that takes an answer,
            // then the answer's result.
            DatingScene Questions(string id) => Scene(id, Step<DatingSceneStepPlaceTransition>(), Step<DatingSceneStepTopicAnswerChoice>(true), Step<DatingSceneStepTopicAnswerResult>());
            // Both scenes are registered under the key 3 and are expected to play First, then
            // Second.
            World.Set(dating.DatingSpace.DatingScenesPlayer, "refDicoScenesAnswersNb", new Dictionary<int, DatingScene[]> { { 3, new[] { Questions("First"), Questions("Second") } } });
            return dating;
        }

        /// <summary>A single whose topics are copies of the town's, as TopicsOwner.Init picks them.</summary>
        private static Run.Villager.Villager Single(string id, bool female, params (string id, bool liked)[] topics)
        {
            Run.Villager.Villager villager = Folk.Single(id, 30, female, Sex.Both);
            villager.DatingProfile = ScriptableObject.CreateInstance<DatingProfile>();
            // The profile is filled from an empty template before Init, the same copy-then-Init
            // order the profile helper in DatingTests uses.
            villager.DatingProfile.Copy(ScriptableObject.CreateInstance<DatingProfile>());
            villager.DatingProfile.Init();
            foreach ((string topicId, bool liked) in topics)
            {
                // Each topic is a copy of the town's asset with that id, set up as liked or
                // disliked before it is added to the villager.
                Topic topic = villager.TopicsOwner.CreateNewTopicCopy(SettingsLinker.Instance.TopicGlobalSettings.AllTopicItems.GetItem(topicId));
                topic.Init(liked);
                villager.TopicsOwner.AddTopic(topic);
            }
            return villager;
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void A_date_plays_its_scenes_step_by_step_and_good_answers_make_a_match(bool answersWell)
        {
            Folk.Clock();
            TownManager town = Folk.Kingdom();
            DatingOwner dating = Dating(town);
            Run.Villager.Villager bob = Single("Bob", false);
            // Only Ann is given topics, two liked and two disliked, so the scenes' questions are
            // about her.
            Run.Villager.Villager ann = Single("Ann", true, ("Fishing", true), ("Music", false), ("Dance", true), ("Cooking", false));
            dating.DatingSpace.SingleVillagerSlot.ChangeVillager(bob);
            dating.DatingSpace.DatingProfileVillagerSlot.ChangeVillager(ann);
            List<string> events = new List<string>();
            Action<Run.Villager.Villager, Run.Villager.Villager> ready = (owner, partner) => events.Add($"marry {owner.Id} {partner.Id}");
            Action<Run.Villager.Villager, Run.Villager.Villager, DatingStopReason> stopped = (_, _, reason) => events.Add(reason.ToString());
            PotentialCouple.OnReadyToMarry += ready;
            DatingSpace.OnVillagersDateStopped += stopped;
            try
            {
                // Matching starts the date, and the loop below runs for as long as the player
                // reports scenes playing.
                dating.MeetingSpace.MatchVillagers();
                DatingScenesPlayer player = dating.DatingSpace.DatingScenesPlayer;
                List<string> steps = new List<string>();
                // Each pass records the current scene and step, then completes the step. A step
                // that takes an answer gets the first answer whose IsGoodAnswer matches
                // answersWell.
                while (player.AreScenesPlaying)
                {
                    steps.Add($"{player.CurrentScene.Id} {player.CurrentSceneStep.GetType().Name}");
                    if (player.CurrentSceneStep.HasTopicAnswers)
                        player.SetCurrentStepComplete(player.CurrentScene.Answers.First(answer => answer.IsGoodAnswer == answersWell));
                    else
                        player.SetCurrentStepComplete();
                }

                // No place transition is recorded for the First scene, so that step must be
                // finished before the loop first reads the player.
                Assert.Equal(new[] { "First DatingSceneStepTopicAnswerChoice", "First DatingSceneStepTopicAnswerResult",
                    "Second DatingSceneStepPlaceTransition", "Second DatingSceneStepTopicAnswerChoice", "Second DatingSceneStepTopicAnswerResult" }, steps);
                // When no potential couple remains the value falls back to 0. Two good answers
                // give the 0.6 of the settings table.
                Assert.Equal(answersWell ? 0.6f : 0f, dating.DatingSpace.PotentialCouple?.CoupleAffection.GetAffection(false) ?? 0f, 3);
                // Exactly one event fires: either a marriage offer with Bob as owner and Ann as
                // partner, or a stop with the DateFailed reason.
                Assert.Equal(new[] { answersWell ? "marry Bob Ann" : nameof(DatingStopReason.DateFailed) }, events);
                Assert.True(bob.DatingProfile.HasAlreadyDated(ann) && ann.DatingProfile.HasAlreadyDated(bob));
            }
            finally
            {
                // The events are static, so the handlers are removed even when an assertion above
                // fails.
                PotentialCouple.OnReadyToMarry -= ready;
                DatingSpace.OnVillagersDateStopped -= stopped;
            }
        }
    }
}
