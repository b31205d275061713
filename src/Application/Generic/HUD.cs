/*
 * Base class for HUD panels that are shown or hidden through a CanvasGroup and report focus. A
 * panel counts as focused only while it is shown and no popup is open. Both Display and changes to
 * the static popup list re-check focus, and OnFocusChanged fires only when the result differs from
 * the cached value.
 */
using System;
using Framework;
using Framework.Display;
using Kingdom.Application.Generic.Popup;
using UnityEngine;
using TPLib.Localization.Fonts;

namespace Kingdom.Application.Generic
{
    public abstract class HUD : MonoBehaviour, IFocusable
    {
        #region Properties
        protected CanvasGroup HUDCanvasGroup { get; private set; }

        #endregion Properties

        #region Attributes
        [SerializeField] private CanvasGroup hudCanvasGroup;
        [SerializeField] private FontLocalizedParent fontLocalizedParent;

        public event Action OnFocusChanged = () => { };

        private bool isShown = false;
        #endregion Attributes

        #region Methods
        // IFocusable implementation
        public bool IsFocused => this.isShown && Popup.Popup.OpenedPopup.Count == 0;

        /// <summary>
        /// The last focus value that was reported. CheckFocusChanged compares against it, so
        /// listeners are told only about real transitions.
        /// </summary>
        private bool currentlyFocused = false;

        public string Name() => gameObject.name;
        #endregion IFocusable

        #region Methods
        protected virtual void Display(bool show)
        {
            this.hudCanvasGroup.Display(show);
            // isShown is set before the focus check, so the check sees the new visibility.
            this.isShown = show;
            CheckFocusChanged();
            if (show)
            {
                // Children are registered first, so the refresh that follows also reaches them.
                this.fontLocalizedParent?.RegisterChildren();
                this.fontLocalizedParent?.RefreshChildren();
            }
            else
            {
                this.fontLocalizedParent?.UnregisterChildren();
            }
        }

        protected void CheckFocusChanged()
        {
            if (IsFocused != currentlyFocused)
            {
                currentlyFocused = IsFocused;
                OnFocusChanged();
            }
        }

        protected virtual void Awake()
        {
			this.isShown = false;
	        this.currentlyFocused = false;
            // This is a static event, so OnDestroy must remove the handler. Otherwise popup
            // changes would keep calling a destroyed panel. Overrides must call base.
            Popup.Popup.OnOpenedPopupChanged += CheckFocusChanged;
        }

        protected virtual void OnDestroy()
        {
            Popup.Popup.OnOpenedPopupChanged -= CheckFocusChanged;
        }
        #endregion Methods
    }
}
