/*
 * Step shown while the player picks an answer. Its text is the location's description key,
 * formatted with the couple's owner and partner. Its debug output also lists every answer of the
 * scene.
 */
using Kingdom.Application.Localisation;
using TPLib;
using TPLib.Debugging;
using TPLib.Localization;
using UnityEngine;
using TextFormatting = Kingdom.Application.Localisation.TextFormatting;

namespace Kingdom.Run.Couple.DatingScene
{
    public class DatingSceneStepTopicAnswerChoice : DatingSceneStep
    {
        public override DatingSceneStep CreateInstance()
        {
            return new DatingSceneStepTopicAnswerChoice();
        }

        public override string GetTextContent()
        {
            // DatingLocation is set only after the scene's Init, so this must not run earlier.
            return TPSingleton<TextFormattingManager>.Instance.Format(Localizer.Get(LinkedDatingScene.DatingLocation.DescriptionLocaKey), new TextFormatting.ITextActor[] { DatingSpace.Instance.PotentialCouple.Owner, DatingSpace.Instance.PotentialCouple.Partner });
        }

        public override void DebugDisplayStep()
        {
            TPSingleton<DebugManager>.Instance.LogDevConsole("<<<<<<<<<<< Description ________________________________________");
            // The ?? turns a null result into empty text before logging.
            TPSingleton<DebugManager>.Instance.LogDevConsole(GetTextContent() ?? string.Empty);

            for (int i = 0; i < LinkedDatingScene.Answers.Count; i++)
            {
                // For each answer it logs the index, topic, whether the answer likes the topic,
                // its label key and whether it is the good answer.
                TPSingleton<DebugManager>.Instance.LogDevConsole(string.Format("Answer {0}, topic: {1}, treated as like: {2} text: {3}, is good answer: {4}", i, LinkedDatingScene.Answers[i].Topic, LinkedDatingScene.Answers[i].IsAnswerLikingTopic, LinkedDatingScene.Answers[i].NameLocaKey, LinkedDatingScene.Answers[i].IsGoodAnswer));
            }
        }
    }
}
