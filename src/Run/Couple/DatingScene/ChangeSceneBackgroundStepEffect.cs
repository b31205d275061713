/*
 * Fired as a step effect, it switches the owning dating scene's background to the sprite stored
 * under backgroundId in the scene's current location.
 */
using UnityEngine;

namespace Kingdom.Run.Couple.DatingScene
{
    public class ChangeSceneBackgroundStepEffect : DatingSceneStepEffect
    {
        [SerializeField]
        private string backgroundId;

        public override void Copy(DatingSceneStepEffect effectToCopy)
        {
            ChangeSceneBackgroundStepEffect otherCopy = effectToCopy as ChangeSceneBackgroundStepEffect;
            // Only the background id is carried over; LinkedStep is assigned later by the owning
            // step's Init.
            backgroundId = otherCopy.backgroundId;
        }

        public override DatingSceneStepEffect CreateInstance()
        {
            return new ChangeSceneBackgroundStepEffect();
        }

        public override void Init()
        {

        }

        public override void TriggerEffect()
        {
            // LinkedStep must already be set, and the scene's Init must already have picked a
            // DatingLocation.
            LinkedStep.LinkedDatingScene.ChangeCurrentBackground(backgroundId);
        }
    }
}
