/*
 * Step that reacts to the chosen answer, taking text from the topic's liked or disliked interest
 * and its right- or wrong-answer key.
 */
using Kingdom.Application.Localisation;
using Kingdom.Run.Villager.Topic;
using TPLib;
using TPLib.Localization;
using UnityEngine;
using TextFormatting = Kingdom.Application.Localisation.TextFormatting;

namespace Kingdom.Run.Couple.DatingScene
{
    public class DatingSceneStepTopicAnswerResult : DatingSceneStep
    {
        public override DatingSceneStep CreateInstance()
        {
            return new DatingSceneStepTopicAnswerResult();
        }

        public override string GetTextContent()
        {
            // Needs PlayerAnswer already set by an earlier choice step. For example, a wrong
            // answer that dislikes the topic uses DislikedInterest.DatingSceneWrongAnswerLocaKey.
            TopicInterest interest = LinkedDatingScene.PlayerAnswer.IsAnswerLikingTopic ? LinkedDatingScene.PlayerAnswer.Topic.LikedInterest : LinkedDatingScene.PlayerAnswer.Topic.DislikedInterest;
            string bundle = LinkedDatingScene.PlayerAnswer.IsGoodAnswer ? interest.DatingSceneRightAnswerLocaKey : interest.DatingSceneWrongAnswerLocaKey;

            return TPSingleton<TextFormattingManager>.Instance.Format(Localizer.Get(bundle), new TextFormatting.ITextActor[] { DatingSpace.Instance.PotentialCouple.Owner, DatingSpace.Instance.PotentialCouple.Partner });
        }

        public override void DebugDisplayStep()
        {
            base.DebugDisplayStep();
        }
    }
}
