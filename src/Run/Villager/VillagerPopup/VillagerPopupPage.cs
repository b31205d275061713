/*
 * Base for the villager popup's pages. A page holds the villager it shows and offers Subscribe and
 * Unsubscribe hooks, which ChangeVillager calls around each change so subclasses can attach to and
 * detach from the current villager's events. Display and Hide toggle the page's canvas group and
 * title together.
 */
using Framework;
using TPLib.Localization.Fonts;
using UnityEngine;

namespace Kingdom.Run.Villager.VillagerPopup
{
    public abstract class VillagerPopupPage : MonoBehaviour
    {
        [SerializeField] VillagerPopup characterSheetPopup = default;
        [SerializeField] CanvasGroup canvasGroup = default;
        [SerializeField] GameObject title = default;
        [SerializeField] SimpleFontLocalizedParent simpleFontLocalizedParent = default;

        protected Villager Villager { get; set; }
        protected bool Initialised { get; set; } = false;

        public VillagerPopup CharacterSheetPopup => characterSheetPopup;

        /// <summary>
        /// There is no equality check, so passing the same villager unsubscribes and then
        /// subscribes again. Subscribe is called only for a non-null villager, so passing null
        /// leaves the page detached.
        /// </summary>
        public virtual void ChangeVillager(Villager newVillager)
        {
            if (this.Villager != null)
            {
                Unsubscribe();
            }

            this.Villager = newVillager;

            if (this.Villager != null)
            {
                Subscribe();
            }
        }

        public virtual void Hide()
        {
            canvasGroup.Display(false);
            title.SetActive(false);
        }

        public virtual void Display()
        {
            canvasGroup.Display(true);
            title.SetActive(true);
        }

        public virtual void Refresh()
        {
            simpleFontLocalizedParent?.RefreshChildren();
        }

        /// <summary>
        /// VillagerPopup.Open calls this on every page each time the popup opens; the base only
        /// records that it happened.
        /// </summary>
        public virtual void Init()
        {
            Initialised = true;
        }

        protected virtual void Subscribe()
        {

        }

        protected virtual void Unsubscribe()
        {

        }

        protected virtual void Awake()
        {

        }
    }
}
