/*
 * Drives one portrait age slot. It picks a female or male animator controller for the villager
 * shown, keeps the animator running only while that villager is alive, and passes identity changes
 * on to the child body-part components. Refresh is the entry point: it moves the death
 * subscription from the old identity to the new one before raising OnVillagerChanged. Skin-disable
 * toggles from VillagersOwner also switch the animator, through a static event subscribed in Awake
 * and released in OnDestroy.
 */
using System;
using UnityEngine;

namespace Kingdom.Run.Villager.Identity.Portrait
{
    public class AgeStepParent : MonoBehaviour
    {
        #region Members
        [SerializeField] Animator portraitAnimator = null;
        [SerializeField] RuntimeAnimatorController femaleController = null;
        [SerializeField] RuntimeAnimatorController maleController = null;
        /// <summary>
        /// Age stage this slot draws; child BodyPartParent components read it to choose parts from
        /// the matching age step.
        /// </summary>
        [SerializeField] AgeStepId ageStepId = AgeStepId.Adult;

        private Identity villagerIdentity = null;
        #endregion

        #region Event
        /// <summary>
        /// The empty default delegate lets Refresh raise the event without a null check.
        /// </summary>
        public event Action<Identity> OnVillagerChanged = delegate (Identity a) { };
        #endregion

        #region Properties
        public AgeStepId AgeStepId { get { return this.ageStepId; } }
        #endregion

        #region Main methods
        /// <summary>
        /// A null argument keeps the current identity and raises the event again with it. The
        /// controller is swapped only for the first identity or when the sex differs, so refreshing
        /// the same villager again does not reset the animator.
        /// </summary>
        public void Refresh(Identity newVillagerIdentity = null)
        {
            if (newVillagerIdentity != null)
            {
                if (villagerIdentity == null || newVillagerIdentity.PhysicalIdentity.Female != villagerIdentity.PhysicalIdentity.Female)
                {
                    portraitAnimator.runtimeAnimatorController =
                        newVillagerIdentity.PhysicalIdentity.Female ? this.femaleController : this.maleController;
                }
            }

            if (newVillagerIdentity != villagerIdentity)
            {
                if (villagerIdentity != null)
                {
                    villagerIdentity.Villager.OnDied -= this.StopAnimation;
                }
                if (newVillagerIdentity != null)
                {
                    newVillagerIdentity.Villager.OnDied += this.StopAnimation;
                    villagerIdentity = newVillagerIdentity;
                }
            }

            this.EnableAnimations(villagerIdentity != null && !villagerIdentity.Villager.IsDead);
            this.OnVillagerChanged(villagerIdentity);
        }
        #endregion

        #region Utils
        private void EnableAnimations(bool enable)
        {
            if (portraitAnimator == null || enable == this.portraitAnimator.enabled)
            {
                return;
            }

            this.portraitAnimator.enabled = enable;
        }
        #endregion

        #region Unity events
        private void Awake()
        {
            VillagersOwner.OnDisableSkinsChanged += this.CheckDisableOnSkinsChanged;
        }

        private void OnDestroy()
        {
            if (villagerIdentity != null)
            {
                villagerIdentity.Villager.OnDied -= this.StopAnimation;
            }

            // The event is static, so without this removal the destroyed component would stay
            // referenced by VillagersOwner.
            VillagersOwner.OnDisableSkinsChanged -= this.CheckDisableOnSkinsChanged;
        }

        private void CheckDisableOnSkinsChanged()
        {
            this.EnableAnimations(!VillagersOwner.SkinDisabled);
        }

        private void StopAnimation()
        {
            this.EnableAnimations(false);
        }
        #endregion
    }
}
