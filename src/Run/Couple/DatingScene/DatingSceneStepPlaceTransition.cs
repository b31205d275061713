/*
 * Step that narrates arriving at the scene's location, choosing right- or wrong-answer transition
 * text from the previous scene's result. It is skipped for the first scene played.
 */
using Kingdom.Application.Localisation;
using Kingdom.Run.Town;
using TPLib;
using TPLib.Localization;
using UnityEngine;
using TextFormatting = Kingdom.Application.Localisation.TextFormatting;

namespace Kingdom.Run.Couple.DatingScene
{
    public class DatingSceneStepPlaceTransition : DatingSceneStep
    {
        /// <summary>
        /// The first scene in the player's list has no earlier answer to react to, so this step is
        /// skipped there.
        /// </summary>
        public override bool MustBeSkipped => DatingScenesPlayer.Instance.DatingScenes.IndexOf(LinkedDatingScene) == 0;

        public override DatingSceneStep CreateInstance()
        {
            return new DatingSceneStepPlaceTransition();
        }

        public override string GetTextContent()
        {
            DatingScene previousScene = DatingScenesPlayer.Instance.PreviousDatingScene;

            // Without a previous scene it logs a warning and returns an empty string.
            if (previousScene != null)
            {
                string textKey = previousScene.IsPlayerAnswerCorrect ? LinkedDatingScene.DatingLocation.RightTransitionLocaKey : LinkedDatingScene.DatingLocation.WrongTransitionLocaKey;

                // The couple's owner and partner are passed as the actors, in that order.
                return TPSingleton<TextFormattingManager>.Instance.Format(Localizer.Get(textKey), new TextFormatting.ITextActor[] { DatingSpace.Instance.PotentialCouple.Owner, DatingSpace.Instance.PotentialCouple.Partner });
            }
            else
            {
                TownManager.Instance.DatingOwner.LogWarning("Place transtion can't have empty text !");
                return string.Empty;
            }
        }

        public override void DebugDisplayStep()
        {
            base.DebugDisplayStep();
        }
    }
}
