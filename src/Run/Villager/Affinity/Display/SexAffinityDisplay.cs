/*
 * Positions one sex affinity icon. Refresh sets its anchored position to one of two serialized
 * positions, depending on whether its group shows two icons or one, and does nothing when no rect
 * transform is assigned.
 */
namespace Kingdom.Run.Villager.Affinity.Display
{
    using UnityEngine;
    using Kingdom.Run.Villager.Identity;

    /// <summary>
    /// Detail an affinity of a villager about a specific sex.
    /// </summary>
    public class SexAffinityDisplay : MonoBehaviour
    {
        [SerializeField]
        private RectTransform sexAffinityRectTransform;

        [SerializeField]
        private Vector2 twoAffinitiesPosition;

        [SerializeField]
        private Vector2 oneAffinitiesPosition;


        public void Refresh(bool hasTwoAffinities)
        {
            if (sexAffinityRectTransform != null)
            {
                sexAffinityRectTransform.anchoredPosition = hasTwoAffinities ? twoAffinitiesPosition : oneAffinitiesPosition;
            }
        }
    }
}
