/*
 * Plays a scale animation on a slot's rect whenever the parent slot display reports a villager
 * change. It pops the slot larger and eases back down when a villager arrives, and gives a
 * shrinking punch when the slot is emptied. The rest scale is read once at Start and used as the
 * baseline for both animations.
 */
using DG.Tweening;
using TPLib;
using UnityEngine;
using UnityEngine.Serialization;

namespace Kingdom.Run.Villager.Slot
{
	public class VillagerSlotAnimationFeedback : MonoBehaviour
	{
		[SerializeField] RectTransform rectToAnimate = null;
		[SerializeField, Range(0f, 2f)] float scaleUpNewVillager = .2f;
		[SerializeField, Range(0f, 2f)] float insertScaleDuration = .5f;
		[SerializeField] Ease insertScaleEasing = Ease.InBack;
		[SerializeField, Range(0f, 2f)] float scaleDownRemoveVillager = .2f;
		[SerializeField, Range(0f, 2f)] float removeScaleDuration = .5f;
		[SerializeField, Range(0f, 100f)] int removeScaleVibrato = 1;
		[SerializeField, Range(0f, 10f)] float removeScaleElasticity = .2f;
		float scaleInit = 0f;
		Tween scaleTween = null;

		void AnimateSlot(Villager villager)
		{
			// Killing the previous tween first keeps quick successive changes from stacking scale
			// tweens on the same rect.
			scaleTween?.Kill();

			// With a rest scale of 1 and a scale-up of 0.2, an arriving villager snaps the slot to
			// 1.2, then tweens back to 1 over insertScaleDuration.
			rectToAnimate.localScale = Vector3.one * ((villager != null) ? scaleInit + scaleUpNewVillager : scaleInit);
			if (villager != null)
			{
				scaleTween = rectToAnimate.DOScale(scaleInit, insertScaleDuration)
					.SetEase(insertScaleEasing);

				return;
			}

			// On removal the scale is reset to the rest value, then punched inward by
			// scaleDownRemoveVillager and back.
			scaleTween = rectToAnimate.DOPunchScale(Vector3.one * -scaleDownRemoveVillager, removeScaleDuration, removeScaleVibrato, removeScaleElasticity);
		}

		void Start()
		{
			VillagerSlotDisplay slotDisplay = GetComponentInParent<VillagerSlotDisplay>();
			if (slotDisplay != null)
			{
				slotDisplay.OnVillagerChanged += AnimateSlot;
			}

			// Only the x component is stored and applied uniformly, so the rect is assumed to rest
			// at a uniform scale.
			scaleInit = rectToAnimate.localScale.x;
		}
	}
}
