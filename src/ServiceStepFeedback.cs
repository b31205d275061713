/*
 * Swaps a UI image's sprite on hover. Pointer enter shows the over sprite, pointer exit shows the
 * exit sprite, and both do nothing when no image is assigned.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ServiceStepFeedback : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private Image imageToChange;
    [SerializeField] private Sprite onMouseOverSprite;
    [SerializeField] private Sprite onMouseExitSprite;

    public void OnPointerEnter(PointerEventData eventData)
    {
        if(imageToChange != null)
        {
            imageToChange.sprite = onMouseOverSprite;
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if(imageToChange != null)
        {
            imageToChange.sprite = onMouseExitSprite;
        }
    }
}
