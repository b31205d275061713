/*
 * Base for notification widgets. Subclasses implement RefreshNotification and may call Punch,
 * which kills any running punch tween before starting a new one.
 */
using DG.Tweening;
using TPLib.UI.Tooltips;
using UnityEngine;

public abstract class NotificationDisplay : MonoBehaviour
{
    [SerializeField]
    private Transform notifTransform;
    [SerializeField]
    private TPGenericTooltipDisplayer tooltipDisplayer;

    [SerializeField, Range(0.1f, 0.8f)]
    private float punchDuration = 0.3f;
    [SerializeField, Range(0.1f, 1.0f)]
    private float punchIntensity = 0.4f;

    private Tween punchNotifTween;

    protected TPGenericTooltipDisplayer TooltipDisplayer => tooltipDisplayer;

    protected abstract void RefreshNotification();

    protected virtual void Punch()
    {
        punchNotifTween?.Kill();
        // Resetting the scale first keeps an interrupted punch from leaving the transform
        // enlarged, so repeated punches do not stack.
        notifTransform.localScale = Vector3.one;
        punchNotifTween = notifTransform.DOPunchScale(Vector3.one * punchIntensity, punchDuration);
    }
}
