/*
 * Base for UI widgets that show one couple's affection. ChangeCouple hooks the couple's
 * marital-situation event, and AddCoupleEvent hooks the subclass's Refresh to the couple's current
 * CoupleAffection. A marital change rebuilds that affection binding from the same couple and
 * redraws. OnDestroy removes both subscriptions.
 */
using UnityEngine;

namespace Kingdom.Run.Couple.Affection
{
    public abstract class AffectionDisplay : MonoBehaviour
    {
        [SerializeField] private TPLib.UI.Tooltips.TPGenericTooltipDisplayer affectionTooltipDisplayer;
        
        public CoupleAffection LinkedAffection { get; private set; }
        public Couple LinkedCouple { get; private set; }
        public abstract void Refresh();

        /// <summary>
        /// Binding alone does not redraw; Refresh runs only when the affection or marital situation
        /// changes, or when a caller invokes it.
        /// </summary>
        public virtual void ChangeCouple(Couple newCouple)
        {
            // Returning early for the same couple keeps handlers from being added twice.
            if (newCouple == LinkedCouple) {
                return;
            }

            if (LinkedCouple != null) {
                LinkedCouple.OnMaritalSituationChanged -= ChangeEventAndRefresh;
            }
            if (newCouple != null) {
                newCouple.OnMaritalSituationChanged += ChangeEventAndRefresh;
            }
            
            AddCoupleEvent(newCouple);
            LinkedCouple = newCouple;
            
            // Uses the affection bound just above, so it passes null when the new couple has no
            // CoupleAffection.
            affectionTooltipDisplayer?.SetTooltipClient(LinkedAffection);
        }

        protected virtual void AddCoupleEvent(Couple newCouple)
        {
            if (LinkedAffection != null) {
                LinkedAffection.OnAffectionChanged -= Refresh;
            }
            if (newCouple is { CoupleAffection: not null }) {
                newCouple.CoupleAffection.OnAffectionChanged += Refresh;
            }
            
            LinkedAffection = newCouple?.CoupleAffection;
        }

        /// <summary>
        /// The couple's CoupleAffection may differ after a marital change, so the handler moves to
        /// the current one before redrawing.
        /// </summary>
        private void ChangeEventAndRefresh()
        {
            AddCoupleEvent(LinkedCouple);
            Refresh();
        }

        protected virtual void OnDestroy()
        {
            if (LinkedCouple != null) {
                LinkedCouple.OnMaritalSituationChanged -= ChangeEventAndRefresh;
            }
            if (LinkedAffection != null) {
                LinkedAffection.OnAffectionChanged -= Refresh;
            }
        }
    }
}
