/*
 * Step whose text depends on whether the whole date succeeded, using one of two localisation keys
 * set on the asset. Both keys are formatted with the couple's owner and partner as actors.
 */
using Kingdom.Application.Localisation;
using Kingdom.Run.Town;
using TPLib;
using TPLib.Localization;
using UnityEngine;
using TextFormatting = Kingdom.Application.Localisation.TextFormatting;

namespace Kingdom.Run.Couple.DatingScene
{
    public class DatingSceneStepTextAccordingToDateResult : DatingSceneStep
    {
        [SerializeField]
        private string dateSuccessfulTextKey;

        [SerializeField]
        private string dateFailureTextKey;

        public override void Copy(DatingSceneStep stepToCopy)
        {
            base.Copy(stepToCopy);

            // If the source is another step type, only the base fields are copied and both keys
            // stay as they were.
            DatingSceneStepTextAccordingToDateResult otherCopy = stepToCopy as DatingSceneStepTextAccordingToDateResult;

            if (otherCopy != null)
            {
                dateSuccessfulTextKey = otherCopy.dateSuccessfulTextKey;
                dateFailureTextKey = otherCopy.dateFailureTextKey;
            }
        }

        public override DatingSceneStep CreateInstance()
        {
            return new DatingSceneStepTextAccordingToDateResult();
        }

        public override string GetTextContent()
        {
            string bundle;

            // Success is read at the moment the text is requested, not when the step is
            // initialised.
            if (DatingSpace.Instance.PotentialCouple.IsSuccessful)
            {
                bundle = dateSuccessfulTextKey;
            }
            else
            {
                bundle = dateFailureTextKey;
            }

            return TPSingleton<TextFormattingManager>.Instance.Format(Localizer.Get(bundle), new TextFormatting.ITextActor[] { DatingSpace.Instance.PotentialCouple.Owner, DatingSpace.Instance.PotentialCouple.Partner });
        }

        public override void DebugDisplayStep()
        {
            base.DebugDisplayStep();
        }
    }
}
