/*
 * Owns one body-part instance under a portrait age slot and rebuilds it whenever the parent
 * AgeStepParent raises OnVillagerChanged. Awake adopts any BodyPart already under it and
 * subscribes. Refresh looks up the part for the slot's age step and this id, replaces the instance
 * when the identity or looked-up part differs from what is held, then pushes the villager's
 * physical identity into it.
 */
using Framework;
using UnityEngine;

namespace Kingdom.Run.Villager.Identity.Portrait
{
    public class BodyPartParent : MonoBehaviour
    {
        #region Members
        /// <summary>
        /// Body part key passed to PortraitIdentity.GetBodyPart together with the slot's age step.
        /// </summary>
        [SerializeField] string id = null;

        private AgeStepParent ageStepParent = null;
        #endregion

        #region Properties
        protected BodyPart BodyPart { get; set; }
        protected Identity Identity { get; set; }
        #endregion

        #region Main methods
        protected virtual void Refresh(Identity newIdentity)
        {
            if (newIdentity != this.Identity || newIdentity.PhysicalIdentity.PortraitIdentity.GetBodyPart(this.ageStepParent.AgeStepId, this.id) != BodyPart)
            {
                if (BodyPart != null)
                {
                    // Unity defers Destroy to the end of the frame, so the old object briefly
                    // coexists with the new instance.
                    Destroy(this.BodyPart.gameObject);
                }

                this.BodyPart = Instantiate(newIdentity.PhysicalIdentity.PortraitIdentity.GetBodyPart(this.ageStepParent.AgeStepId, this.id), this.transform);
            }

            this.BodyPart.AgeStepParent = this.ageStepParent;
            this.BodyPart.Refresh(newIdentity.PhysicalIdentity);
            this.Identity = newIdentity;
        }
        #endregion

        #region Unity events
        protected virtual void Awake()
        {
            this.BodyPart = GetComponentInChildren<BodyPart>();
            this.ageStepParent = GetComponentInParent<AgeStepParent>();

            if (this.ageStepParent != null)
            {
                this.ageStepParent.OnVillagerChanged += this.Refresh;
            }
        }

        private void OnDestroy()
        {
            if (this.ageStepParent != null)
            {
                this.ageStepParent.OnVillagerChanged -= this.Refresh;
            }
        }
        #endregion
    }
}
