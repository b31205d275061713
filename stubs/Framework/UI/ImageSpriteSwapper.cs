// Replacement for the studio's Framework library (Framework.UI.ImageSpriteSwapper): shows one of two sprites on an Image, following an interactable state.
using UnityEngine;
using UnityEngine.UI;

namespace Framework.UI
{
    public class ImageSpriteSwapper : MonoBehaviour
    {
        [SerializeField] private Image image;
        [SerializeField] private Sprite interactableSprite;
        [SerializeField] private Sprite nonInteractableSprite;

        public void SetInteractableSprite(bool interactable)
        {
            if (image == null)
                image = GetComponent<Image>();
            image.sprite = interactable ? interactableSprite : nonInteractableSprite;
        }
    }
}
