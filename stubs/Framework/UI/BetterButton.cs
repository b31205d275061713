// Replacement for the studio's Framework library (Framework.UI.BetterButton): a Button that tells when its interactable state changes.
using System;
using UnityEngine.UI;

namespace Framework.UI
{
    public class BetterButton : Button
    {
        /// <summary>Raised with the new state when <see cref="Interactable"/> changes it.</summary>
        public event Action<bool> OnInteractableChanged;

        public bool Interactable
        {
            get => interactable;
            set
            {
                if (interactable == value)
                    return;
                interactable = value;
                OnInteractableChanged?.Invoke(value);
            }
        }
    }
}
