/*
 * Composite display that binds itself and then each child display to the same couple, so every
 * child keeps its own subscriptions.
 */
using UnityEngine;

namespace Kingdom.Run.Couple.Affection
{
    public class AffectionGroupDisplay : AffectionDisplay
    {
        [SerializeField] private AffectionDisplay[] affectionDisplays;
        
        public override void ChangeCouple(Couple newCouple)
        {
            base.ChangeCouple(newCouple);
            
            for (int i = 0; i < affectionDisplays.Length; i++) {
                affectionDisplays[i].ChangeCouple(newCouple);
            }
        }

        /// <summary>
        /// Has no visuals of its own; redrawing only asks each child to refresh.
        /// </summary>
        public override void Refresh()
        {
            for (int i = 0; i < affectionDisplays.Length; i++) {
                affectionDisplays[i].Refresh();
            }
        }
    }
}
