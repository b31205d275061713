/*
 * Base popup using a static stack shared by all popups. The top popup is the focused one and the
 * only one allowed to close, so popups close in reverse opening order. Open pushes this popup,
 * plays the open sequence or sets alpha to 1, and enables input at end of frame. It also applies
 * the filter layout and ordering and hooks the cancel input to Close. Close undoes this and tells
 * the newly exposed top popup its focus changed. Start hooks the sequences' completion to the
 * finish-opening and finish-closing events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Framework.Display;
using Kingdom.Application.Generic.Sequence;
using Kingdom.Application.Input;
using Kingdom.Run;
using Kingdom.Run.Tutorial;
using Kingdom.Run.Villager.FilterBar;
using Kingdom.Run.Villager.FilterBar.Order;
using Sirenix.OdinInspector;
using TPLib;
using TPLib.Log;
using UnityEngine;

namespace Kingdom.Application.Generic.Popup
{
    public abstract class Popup : SerializedMonoBehaviour, IFocusable
    {
        // ------------------------- Events ------------------------- //
        /// <summary>
        /// Triggers when the popup's list of opened popups changed.
        /// This also trigger when the popup list is emptied.
        /// </summary>
        public static event Action OnOpenedPopupChanged = delegate {};

        /// <summary>
        /// Triggers when the popup's focus changed.
        /// </summary>
        public event Action OnFocusChanged = delegate {};
        
        /// <summary>
        /// Triggers when the popup gets closed.
        /// </summary>
        public event Action OnPopupStartClosing = delegate {};

        /// <summary>
        /// Triggers when the popup finishes to close.
        /// </summary>
        public event Action OnPopupFinishClosing = delegate {};

        /// <summary>
        /// Triggers when the popup finishes to be open.
        /// </summary>
        public event Action OnPopupFinishOpening = delegate {};

        /// <summary>
        /// Triggers when the popup gets opened.
        /// </summary>
        public event Action OnPopupOpened = delegate {};

        /// <summary>
        /// Triggers when the popup changes its tab.
        /// </summary>
        public event Action<Popup, int> OnPopupTabOpened = delegate {};
        // ---------------------------------------------------------- //
        
        
        // ---------------------- Serializable ---------------------- //
        [SerializeField]
        private GenericSequence openSequence;
        /// <summary>
        /// When unassigned, Close hides the popup by setting alpha to 0 at once.
        /// </summary>
        [SerializeField]
        private GenericSequence closeSequence;
        /// <summary>
        /// Used by both Open and Close, so it must be assigned.
        /// </summary>
        [SerializeField]
        private CanvasGroup popupCanvasGroup;
        [SerializeField]
        private FilterListLayout filterListLayout;
        /// <summary>
        /// When set, applied to the villager filter bar on open and removed on close.
        /// </summary>
        [SerializeField]
        private VillagersOrdering popupOrdering;
        // ---------------------------------------------------------- //

        
        // -------------------------------------------------------- //
        public static Stack<Popup> OpenedPopup { get; set; } = new ();
        public bool CurrentOpened => OpenedPopup.Count > 0 && OpenedPopup.Peek() == this; 
        
        public FilterListLayout FilterListLayout => filterListLayout;
        // -------------------------------------------------------- //
        
        
        // ------------------ IFocusable Interface ----------------//
        public bool IsFocused => CurrentOpened;
        public string Name() => gameObject.name;
        // -------------------------------------------------------- //
        
        // ------------ Getters duplicated from Interface ----------//
        public bool IsOpened => OpenedPopup.Count > 0 && OpenedPopup.Contains(this);
        // -------------------------------------------------------- //
        
        
        protected VillagersOrdering PopupOrdering => popupOrdering;
        
        /// <summary>
        /// Closes all the opened popup
        /// </summary>
        public static void CloseAll()
        {
            // The count is read first because each Close pops. If a close is refused, the same top
            // popup is retried and the rest stay open.
            int popupNumber = OpenedPopup.Count;
            for (int i = 0; i < popupNumber; i++)
                OpenedPopup.Peek().Close();
        }

        /// <summary>
        /// Adds the close event, so when player
        /// press Circle or Escape, the popup closes
        /// </summary>
        public virtual void AddCloseEvent()
        {
            if (!TPSingleton<InputActionManager>.Exist()) return;
            // Every open popup subscribes, but the CurrentOpened check in CanClosePopup makes
            // popups that are not on top ignore the cancel.
            TPSingleton<InputActionManager>.Instance.OnCancelPerformed += Close;
        }

        /// <summary>
        /// Defines if the Popup can be closed.
        /// </summary>
        public virtual bool CanClosePopup() => CurrentOpened && !TutorialManager.IsLockingPlayerActions;
        
        /// <summary>
        /// Defines if the Popup can be opened.
        /// </summary>
        public virtual bool CanOpenPopup() => !IsOpened && !RunUIDisplayer.DebugIsRunUIHidden;

        /// <summary>
        /// Close the popup.
        /// </summary>
        [ContextMenu("Close")]
        public virtual void Close()
        {
            if (!CanClosePopup()) return;
            HideActiveDraggedPortrait();

            // Pausing the open sequence keeps a close in the middle of opening from being
            // overridden.
            openSequence?.PauseSequence();
            closeSequence?.PlaySequence();
            if (closeSequence == null)
            {
                popupCanvasGroup.alpha = 0;
            }

            // Input is cut immediately, while the close sequence may still be animating.
            popupCanvasGroup.interactable = false;
            popupCanvasGroup.blocksRaycasts = false;
            
            // CanClosePopup already ensured this popup is the top, so Pop removes this one.
            OpenedPopup.Pop();
            CLoggerManager.Log($"Closed {gameObject.name} popup. " +
                               $"Current focused popup is now {(OpenedPopup.Count > 0 ? OpenedPopup.Peek().gameObject.name : "null")}.", 
                context:"Popup");
            
            OnPopupStartClosing();
            
            filterListLayout?.RevertLayout();
            // The ordering is removed only when UILinker still exists.
            if (popupOrdering != null && TPSingleton<UILinker>.Exist())
                TPSingleton<UILinker>.Instance.VillagerFilterBar.RemoveOrdering();
            
            RemoveCloseEvent();
            // This popup's focus event fires first, then the new top popup's.
            OnFocusChanged();

            if (OpenedPopup.Count > 0)
            {
                Popup lastOpenedPopup = OpenedPopup.Peek();
                if (lastOpenedPopup != null)
                    lastOpenedPopup.TriggerOnFocusChanged();
            }
            
            OnOpenedPopupChanged();
        }
        
        /// <summary>
        /// Force the popup to be opened.
        /// </summary>
        [ContextMenu("Open")]
        public virtual void Open()
        {
            if (!CanOpenPopup()) return;
            
            // The previous top is captured before the push so it can be told it lost focus.
            Popup lastOpenedPopup = null;
            if (OpenedPopup.Count > 0)
                lastOpenedPopup = OpenedPopup.Peek();
            
            HideActiveDraggedPortrait();
            
            closeSequence?.PauseSequence();
            openSequence?.PlaySequence();
            if (openSequence == null)
            {
                popupCanvasGroup.alpha = 1;
            }
            // Interaction and raycasts turn on at the end of the frame; StartCoroutine needs this
            // GameObject active.
            StartCoroutine(WaitInteractable());
            
            OpenedPopup.Push(this);
            // After the push, the previous popup's IsFocused is false.
            if (lastOpenedPopup != null)
                lastOpenedPopup.TriggerOnFocusChanged();

            CLoggerManager.Log($"Opened {gameObject.name} popup.", context:"Popup");
            
            OnPopupOpened();
            filterListLayout?.ApplyLayout(true);
            if (popupOrdering != null)
                TPSingleton<UILinker>.Instance.VillagerFilterBar.ApplyOrdering(popupOrdering);
            AddCloseEvent();
            OnFocusChanged();
            OnOpenedPopupChanged();
        }

        public virtual void RemoveCloseEvent()
        {
            if (!TPSingleton<InputActionManager>.Exist()) return;
            TPSingleton<InputActionManager>.Instance.OnCancelPerformed -= Close;
        }

        /// <summary>
        /// Close the popup without sequence.
        /// </summary>
        public virtual void QuickClose()
        {
            // FinishSequence jumps the close sequence that Close just started straight to its end.
            Close();
            closeSequence?.FinishSequence();
        }
        
        /// <summary>
        /// Triggers the OnPopupTabOpened event.
        /// </summary>
        public void TriggerOnPopupTabOpened(int tabIndex) => TriggerOnPopupTabOpened(this, tabIndex);
        /// <summary>
        /// Lets a caller raise the tab event on behalf of another popup.
        /// </summary>
        public void TriggerOnPopupTabOpened(Popup popupRef, int tabIndex) => OnPopupTabOpened(popupRef, tabIndex);

        protected virtual void OnDestroy()
        {
            if (IsOpened)
                RemoveCloseEvent();
            if (closeSequence != null)
                closeSequence.OnComplete -= TriggerOnLateClosePopup; 
        }

        protected virtual void Start()
        {
            // Each sequence is initialized once, and its completion raises the matching finish
            // event.
            openSequence?.Init();
            if (openSequence != null)
            {
                openSequence.OnComplete += TriggerOnLateOpenPopup;
            }
            closeSequence?.Init();
            if (closeSequence != null)
            {
                closeSequence.OnComplete += TriggerOnLateClosePopup;
            }
        }

        private void HideActiveDraggedPortrait()
        {
            // Acts only while a portrait is being dragged: it clears its villager, refreshes it
            // and drops its target slot.
            if (!TPSingleton<UILinker>.Exist() || TPSingleton<UILinker>.Instance.DraggedPortrait == null ||
                !TPSingleton<UILinker>.Instance.DraggedPortrait.IsDragging) return;
            TPSingleton<UILinker>.Instance.DraggedPortrait.ChangeVillager(null);
            TPSingleton<UILinker>.Instance.DraggedPortrait.Refresh();
            TPSingleton<UILinker>.Instance.DraggedPortrait.TargetSlot = null;
        }
        
        /// <summary>
        /// Called by Open and Close on the popup that gains or loses focus.
        /// </summary>
        private void TriggerOnFocusChanged() => OnFocusChanged();
        private void TriggerOnLateClosePopup() => OnPopupFinishClosing?.Invoke();
        private void TriggerOnLateOpenPopup() => OnPopupFinishOpening?.Invoke();

        /// <summary>
        /// Counterpart of the immediate disabling in Close.
        /// </summary>
        private IEnumerator WaitInteractable()
        {
            yield return new WaitForEndOfFrame();
            popupCanvasGroup.interactable = true;
            popupCanvasGroup.blocksRaycasts = true;
        }

        /// <summary>
        /// Refresh the popup
        /// </summary>
        public abstract void Refresh();
    }
}
