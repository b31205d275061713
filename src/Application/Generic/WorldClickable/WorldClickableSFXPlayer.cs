/*
 * Passes a sibling WorldClickable's enter and press events on to two UnityEvents set in the
 * inspector. PlayUISFX gives those events a method that hands an FMOD StudioEventEmitter to the
 * SoundManager's UI SFX player. It subscribes in Start and unsubscribes in OnDestroy.
 */
using UnityEngine.Events;
using FMODUnity;
using Kingdom.Application.Generic.Sound;
using UnityEngine;
using UnityEngine.Serialization;

namespace Kingdom.Application.Generic.WorldClickable
{
    /// <summary>
    /// Unity requires a WorldClickable on the same object, which GetComponent in Start relies on.
    /// </summary>
    [RequireComponent(typeof(WorldClickable))]
    public class WorldClickableSFXPlayer : MonoBehaviour
    {
        [SerializeField] UnityEvent onPointerEnter = new UnityEvent();
        [SerializeField] UnityEvent onPointerClick = new UnityEvent();

        protected WorldClickable LinkedWorldClickable { get; private set; }

        public virtual void PlayUISFX(StudioEventEmitter uiSFXEmitter)
        {
            SoundManager.Instance.UISFXPlayer.PlayUISFX(uiSFXEmitter);
        }

        protected virtual void OnPointerClick()
        {
            // The null-conditional only guards a null event object. The serialized fields start
            // out assigned.
            onPointerClick?.Invoke();
        }

        protected virtual void OnPointerEnter()
        {
            onPointerEnter?.Invoke();
        }

        protected virtual void OnDestroy()
        {
            // The guard covers destruction before Start has run, when LinkedWorldClickable is
            // still null.
            if (LinkedWorldClickable != null)
            {
                LinkedWorldClickable.OnEnter -= OnPointerEnter;
                LinkedWorldClickable.OnDown -= OnPointerClick;
            }
        }

        protected virtual void Start()
        {
            LinkedWorldClickable = this.GetComponent<WorldClickable>();
            LinkedWorldClickable.OnEnter += OnPointerEnter;
            LinkedWorldClickable.OnDown += OnPointerClick;
        }
    }
}
