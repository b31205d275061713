using FMODUnity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Kingdom.Application.Generic.Sound {
  [RequireComponent(typeof(Selectable))]
  public class SelectableUISFXPlayer : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler {
    //-----------------------------------------------------------------------------------------------------------------
    // Members
    //-----------------------------------------------------------------------------------------------------------------
    [SerializeField] private UnityEvent onPointerEnter = new();
    [SerializeField] private UnityEvent onPointerExit  = new();
    [SerializeField] private UnityEvent onPointerClick = new();

    /// <summary>
    /// Reference to the game object selectable component
    /// </summary>
    protected Selectable LinkedSelectable { get; private set; }

    protected UnityEvent OnPointerEnterUnityEvent { get => this.onPointerEnter; }

    protected UnityEvent OnPointerExitUnityEvent { get => this.onPointerExit; }

    protected UnityEvent OnPointerClickUnityEvent { get => this.onPointerClick; }

    /// <summary>
    /// Called when the current pointer enters the selectable zone
    /// </summary>
    public virtual void OnPointerEnter(PointerEventData eventData) {
      // Non-interactable selectables give no hover, exit or click feedback.
      if (this.LinkedSelectable.IsInteractable() == false) {
        return;
      }

      this.onPointerEnter?.Invoke();
    }

    /// <summary>
    /// Called when the current pointer exits the selectable zone
    /// </summary>
    public virtual void OnPointerExit(PointerEventData eventData) {
      if (this.LinkedSelectable.IsInteractable() == false) {
        return;
      }

      this.onPointerExit?.Invoke();
    }

    /// <summary>
    /// Called when the current pointer clicks on the selectable zone
    /// </summary>
    public virtual void OnPointerClick(PointerEventData eventData) {
      if (this.LinkedSelectable.IsInteractable() == false) {
        return;
      }

      this.onPointerClick?.Invoke();
    }

    /// <summary>
    /// Play the UI sfx given
    /// </summary>
    /// The UI sfx probably needs to come from the current page
    public virtual void PlayUISFX(StudioEventEmitter uiSFXEmitter) {
      SoundManager.Instance.UISFXPlayer.PlayUISFX(uiSFXEmitter: uiSFXEmitter);
    }

    /// <summary>
    /// Stop the UI sfx given
    /// </summary>
    public virtual void StopUISFX(StudioEventEmitter uiSFXEmitter) {
      SoundManager.Instance.UISFXPlayer.StopUISFX(uiSFXEmitter: uiSFXEmitter);
    }

    /// <summary>
    /// LinkedSelectable is null until Start, so a pointer event before that would throw.
    /// </summary>
    protected virtual void Start() { this.LinkedSelectable = this.GetComponent<Selectable>(); }
  }
}
