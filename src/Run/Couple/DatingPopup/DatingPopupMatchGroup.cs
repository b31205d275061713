/*
 * Animates and fills one result panel that pairs two villagers. On Start, the left match slot is
 * bound to the dating space's single villager slot and the right one to its dating-profile slot,
 * and each is refreshed once. Show replays a punch-scale on the title, and Hide only hides the two
 * slots.
 */
using DG.Tweening;
using TPLib.Log;
using UnityEngine;

namespace Kingdom.Run.Couple.DatingPopup
{
    public class DatingPopupMatchGroup : MonoBehaviour
    {
        [SerializeField] private DatingPopupMatchSlot datingPopupMatchSlotLeft = default;
        [SerializeField] private DatingPopupMatchSlot datingPopupMatchSlotRight = default;
        [SerializeField, Range(0, 5)] private float titleTweenDuration = 1f;
        [SerializeField, Range(0, 5)] private float titlePunchStrengh = 0.2f;
        [SerializeField, Range(0, 5)] private float titlePunchDelay = 0.2f;
        [SerializeField] private RectTransform titleRectTransform = default;

        private Tween titlePunchTween;

        public void Hide()
        {
            datingPopupMatchSlotLeft.Hide();
            datingPopupMatchSlotRight.Hide();
        }

        public void Show()
        {
            // Killing the previous punch and resetting the scale to one keeps repeated Show calls
            // from stacking: with strength 0.2 the title swells toward 1.2 and settles back at 1.
            titlePunchTween?.Kill();

            titleRectTransform.localScale = Vector3.one;
            titlePunchTween = titleRectTransform.DOPunchScale(Vector3.one * titlePunchStrengh, titleTweenDuration, 0, 0.2f)
                                                .SetDelay(titlePunchDelay);
        }

        private void Start()
        {
            datingPopupMatchSlotLeft.ChangeVillagerSlot(DatingSpace.Instance.SingleVillagerSlot);
            datingPopupMatchSlotLeft.Refresh();

            datingPopupMatchSlotRight.ChangeVillagerSlot(DatingSpace.Instance.DatingProfileVillagerSlot);
            datingPopupMatchSlotRight.Refresh();
        }
    }
}
