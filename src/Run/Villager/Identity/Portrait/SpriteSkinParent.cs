/*
 * After each identity refresh, points every active SpriteSkin under the body part at the root bone
 * and bone transforms of a reference SpriteSkin, so the swapped parts deform with one shared
 * skeleton. OnEnable repeats this when the first skin has no root bone.
 */
using UnityEngine.U2D.Animation;
using UnityEngine;


namespace Kingdom.Run.Villager.Identity.Portrait
{
    public class SpriteSkinParent : BodyPartParent
    {
        [SerializeField] private SpriteSkin refSpriteSkin;

        private SpriteSkin[] spriteSkins;

        protected override void Refresh(Identity newIdentity)
        {
            base.Refresh(newIdentity);

            // The skins are re-read from the current BodyPart on every refresh.
            spriteSkins = BodyPart.GetComponentsInChildren<SpriteSkin>();

            if (spriteSkins != null && spriteSkins.Length != 0)
            {
                SetBones();
            }
        }

        private void OnEnable()
        {
            if (Identity != null && spriteSkins != null && spriteSkins.Length != 0 && spriteSkins[0].rootBone == null)
            {
                SetBones();
            }
        }

        private void SetBones()
        {
            for (int i = 0; i < spriteSkins.Length; i++)
            {
                // Inactive skins are skipped here; the OnEnable retry tests only the first skin's
                // root bone.
                if (spriteSkins[i].gameObject.activeInHierarchy)
                {
                    var debugGameObj = spriteSkins[i];

                    // Both properties are set by reflection, looked up by name on the skin's
                    // runtime type, with values copied from refSpriteSkin.
                    var properties = debugGameObj.GetType().GetProperty("rootBone");
                    properties.SetValue(debugGameObj, refSpriteSkin.rootBone);

                    properties = debugGameObj.GetType().GetProperty("boneTransforms");
                    properties.SetValue(debugGameObj, refSpriteSkin.boneTransforms);
                }
            }
        }
    }
}
