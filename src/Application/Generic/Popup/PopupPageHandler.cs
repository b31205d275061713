using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Application.Generic.Popup
{
    /// <summary>
    /// Page entry for one toggle. It forwards the toggle's change to the PopupPagesHandler found in
    /// a parent.
    /// </summary>
    public class PopupPageHandler : MonoBehaviour
    {
        // ---------------------- Properties ------------------------ //
        protected  PopupPagesHandler PopupPagesHandler { get; private set; }
        // ---------------------------------------------------------- //
        
        
        // ---------------------- Serializable ---------------------- //
        [SerializeField]
        private Toggle pageToggle;
        // ---------------------------------------------------------- //
        
        // -------------------- MonoBehaviour Methods ---------------- //
        protected virtual void Start()
        {
            // Resolved in Start, so a toggle changing before Start is ignored by the null check
            // below.
            PopupPagesHandler = GetComponentInParent<PopupPagesHandler>();
        }
        // ---------------------------------------------------------- //

        /// <summary>
        /// To Override in case of custom pages.
        /// </summary>
        public virtual void OnValueChanged(bool enable)
        {
            // We use this condition so every inactive pages won't bring back their pagehandler toggle to inactive.
            if (enable)
                PopupPagesHandler?.ChangePage(pageToggle);
        }
    }
}
