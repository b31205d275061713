using System;
using System.Collections.Generic;
using System.Linq;
using Kingdom.Application.Input;
using Sirenix.OdinInspector;
using TPLib;
using TPLib.Log;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Application.Generic.Popup
{
    /// <summary>
    /// Handle Pagination in a popup.
    /// Changes Pages using a callback on the toggles.
    /// (Must be added to all the Pagination toggle in the unity editor.)
    /// </summary>
    public abstract class PopupPagesHandler : SerializedMonoBehaviour
    {
        // ------------------- Abstracts ------------------- // 
        protected abstract bool CanChangePage { get; }
        // ------------------------------------------------- //
        
        public Dictionary<Toggle, Canvas> TogglePagesCopy = new ();
        
        // ------------------------ Events ----------------------- //
        public event Action OnPageChanged = delegate {};
        // ------------------------------------------------------- //

        // ---------------------- Serializable ------------------- //
        [SerializeField] 
        private Dictionary<Toggle, Canvas> togglePages;
        // ------------------------------------------------------- //
        
        public int CurrentPageIndex { get; protected set; }
        protected Toggle[] Toggles { get; set; }

        /// <summary>
        /// Index follows the dictionary's enumeration order, the same order used to build Toggles.
        /// </summary>
        public void ChangeTargetCanvas(int index, Canvas newCanvas)
        {
            KeyValuePair<Toggle,Canvas> toggleKeyValue = TogglePagesCopy.ElementAt(index);
            TogglePagesCopy[toggleKeyValue.Key] = newCanvas;
        }
        
        /// <summary>
        /// Change popup's current page to the one referenced with the given toggle
        /// </summary>
        public virtual void ChangePage(Toggle toggle)
        {
            // Yields -1 for an unknown toggle. ChangePage then disables the current page and wraps
            // nothing, since -1 is not at least Length.
            int newPageIndex = Array.IndexOf(Toggles, toggle);
            ChangePage(newPageIndex);
        }
        
        /// <summary>
        /// Change popup's current page to the one referenced with the given index.
        /// </summary>
        public virtual void ChangePage(int newPageIndex, bool ignoreCanChangePage = false)
        {
            // Asking for the current page does nothing, which also stops the re-entry caused by
            // setting isOn below.
            if (newPageIndex == CurrentPageIndex)
                return;
            // ignoreCanChangePage lets callers force the change past the lock.
            if (!CanChangePage && !ignoreCanChangePage)
                return;

            // Disable the previously displayed canvas.
            TogglePagesCopy[Toggles[CurrentPageIndex]].enabled = false;
            // Indices past the end wrap to 0. For example, with 3 pages, index 3 becomes page 0.
            CurrentPageIndex = newPageIndex;

            if (CurrentPageIndex >= Toggles.Length) // Go back to start page if we're at the last page.
                CurrentPageIndex = 0;

            // Sync the toggle with the new page
            if (!Toggles[CurrentPageIndex].isOn)
                Toggles[CurrentPageIndex].isOn = true;
            
            // Enable the new page.
            TogglePagesCopy[Toggles[CurrentPageIndex]].enabled = true;

            // Fires only when the page actually changed.
            OnPageChanged();
        }
        
        /// <summary>
        /// Changes the value of the PopupPages
        /// </summary>
        public virtual void SetValues(Dictionary<Toggle, Canvas> togglePages)
        {
            // Replaces the source dictionary and the toggle order. TogglePagesCopy, which
            // ChangePage reads, is rebuilt from the new dictionary.
            this.togglePages = togglePages;
            TogglePagesCopy = new Dictionary<Toggle, Canvas>(this.togglePages);
            Toggles = this.togglePages.Keys.ToArray();
            // Has no effect if CurrentPageIndex is unchanged, because of the equality guard.
            ChangePage(CurrentPageIndex);
        }
        

        /// <summary>
        /// Try to go to the next page index.
        /// </summary>
        protected virtual void GoToNextPage()
        {
            // Driven by the change-view input, so it respects the page lock.
            if (!CanChangePage)
                return;

            ChangePage(CurrentPageIndex + 1);
        }

        // --------------------- MonoBehaviour Methods --------------------------- //
        protected virtual void OnDisable()
        {
            if (!TPSingleton<InputActionManager>.Exist())
                return;
            TPSingleton<InputActionManager>.Instance.OnChangeViewPerformed -= GoToNextPage;
        }
        
        protected virtual void OnEnable()
        {
            // Requires InputActionManager to exist at enable time, unlike OnDisable.
            TPSingleton<InputActionManager>.Instance.OnChangeViewPerformed += GoToNextPage;
        }

        protected virtual void Start()
        {
            // Pages are copied so ChangeTargetCanvas can retarget pages without altering the
            // serialized dictionary.
            foreach (var kvp in togglePages)
            {
                TogglePagesCopy[kvp.Key] = kvp.Value;
            }
            Toggles = TogglePagesCopy.Keys.ToArray(); // Copy keys to an array.

            // On first start the index equals CurrentPageIndex, so this returns early and no
            // canvas is enabled here.
            ChangePage(CurrentPageIndex);
        }
        // ----------------------------------------------------------------------- //
    }
}
