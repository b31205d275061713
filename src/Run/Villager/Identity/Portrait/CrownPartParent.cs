/*
 * Shows the rebuilt body part only when a villager is set and matches the crownedProfile
 * characteristic, and hides it otherwise.
 */
using Kingdom.Run.Villager.Profiling;
using UnityEngine;

namespace Kingdom.Run.Villager.Identity.Portrait
{
    public class CrownPartParent : BodyPartParent
    {
        #region Members
        [SerializeField] PresetProfiling crownedProfile = null;
        #endregion

        #region Main methods
        protected override void Refresh(Identity newIdentity)
        {
            base.Refresh(newIdentity);
            BodyPart.gameObject.SetActive(newIdentity != null && this.crownedProfile.HasCharacteristic(newIdentity.Villager));
        }
        #endregion
    }
}
