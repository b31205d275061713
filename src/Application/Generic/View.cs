/*
 * Generic base for singleton screens whose content lives under viewObjects. A view counts as
 * focused while that object is active and no popup is open. Focus is rechecked whenever the
 * open-popup list changes or Display toggles the object, and OnFocusChanged fires only when the
 * result differs from the cached value. Subclasses provide Refresh.
 */
using Framework.Display;
using Kingdom.Application.Generic.Popup;
using System;
using Sirenix.OdinInspector;
using TPLib;
using UnityEngine;

namespace Kingdom.Application.Generic
{
    public abstract class View<T> : TPSingleton<T>, IFocusable where T : SerializedMonoBehaviour
    {
        [SerializeField] GameObject viewObjects = null;
        /// <summary>
        /// The last focus value reported, which CheckFocusChanged compares against.
        /// </summary>
        bool currentlyFocused;

        public event Action OnFocusChanged = () => { };

        public bool IsFocused
        {
            get { return viewObjects != null && viewObjects.activeSelf && Popup.Popup.OpenedPopup.Count == 0; }
        }

        public string Name() => this.gameObject.name;

        protected override void Awake()
        {
            base.Awake();
            currentlyFocused = false;
            // Subscribed here and removed in OnDestroy. Overrides of OnDestroy must call the base
            // method to keep the unsubscription.
            Popup.Popup.OnOpenedPopupChanged += CheckFocusChanged;
        }

        protected void CheckFocusChanged()
        {
            if (IsFocused != currentlyFocused)
            {
                currentlyFocused = IsFocused;
                OnFocusChanged();
            }
        }

        protected virtual void Display(bool show)
        {
            // Without viewObjects, Display does nothing and IsFocused stays false.
            if (viewObjects == null) return;
            viewObjects.SetActive(show);
            CheckFocusChanged();
        }

        protected abstract void Refresh();

        protected virtual void OnDestroy()
        {
            Popup.Popup.OnOpenedPopupChanged -= CheckFocusChanged;
        }
    }
}
