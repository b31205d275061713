/*
 * Base for widgets bound to one citizen. ChangeCitizen unsubscribes from the old citizen before
 * the swap and subscribes to the new one after it, and OnDestroy drops the last subscription.
 * Subclasses supply Subscribe, Unsubscribe and Refresh.
 */
using UnityEngine;

namespace Kingdom.Run.Villager.Citizen.Display
{
    public abstract class CitizenDisplay : MonoBehaviour
	{
		#region Fields/Properties
        protected Citizen Citizen { get; set; }
        #endregion Fields/Properties

        public virtual void ChangeCitizen(Citizen newCitizen)
        {
            // Rebinding the same citizen returns early, so its handlers are never added twice.
            if(newCitizen == Citizen)
			{
                return;
			}

            if(Citizen != null)
			{
                Unsubscribe();
			}

            Citizen = newCitizen;

            if(Citizen != null)
			{
                Subscribe();
            }
        }

        /// <summary>
        /// Unsubscribes from the current citizen when the widget is destroyed.
        /// </summary>
        protected virtual void OnDestroy()
        {
            if(Citizen != null)
            {
                Unsubscribe();
            }
        }

        public abstract void Refresh();

        #region Internal
        protected abstract void Subscribe();
        protected abstract void Unsubscribe();
        #endregion Internal
    }
}
