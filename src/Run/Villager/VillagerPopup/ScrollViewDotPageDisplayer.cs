/*
 * Drives one page-indicator dot for a ScrollViewVillagerPortrait. AssignPageIndex binds the dot to
 * a page and to five of the view's events, each of which reruns UpdateState; it must run before
 * any pointer event, since every handler reads the bound view. Hovering shows the selected sprite,
 * and clicking jumps the view to this dot's page.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Kingdom.Run.Villager.VillagerPopup
{
    public class ScrollViewDotPageDisplayer : MonoBehaviour, IPointerEnterHandler,
        IPointerExitHandler,
        IPointerDownHandler
    {
        [SerializeField]
        Sprite selectedSprite;

        [SerializeField]
        Sprite unselectedSprite;

        [SerializeField]
        Image image;

        ScrollViewVillagerPortrait scrollViewVillagerPortrait;
        int pageIndex;

        public void AssignPageIndex(int index, ScrollViewVillagerPortrait newScrollViewVillagerPortrait)
        {
            pageIndex = index;
            scrollViewVillagerPortrait = newScrollViewVillagerPortrait;
            scrollViewVillagerPortrait.OnScrollChanged += UpdateState;
            scrollViewVillagerPortrait.OnBottomButtonChanged += UpdateState;
            scrollViewVillagerPortrait.OnTopButtonChanged += UpdateState;
            scrollViewVillagerPortrait.OnCurrentPageStepChanged += UpdateState;
            scrollViewVillagerPortrait.OnVillagersChanged += UpdateState;
            UpdateState();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            image.sprite = selectedSprite;
            image.SetNativeSize();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            // Keeps the selected sprite when leaving the dot of the current page.
            if (scrollViewVillagerPortrait.CurrentPageStep != pageIndex)
            {
                image.sprite = unselectedSprite;
                image.SetNativeSize();
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // No clamp is needed: UpdateState hides dots beyond MaxPageStep, and an inactive dot
            // gets no pointer events.
            scrollViewVillagerPortrait.CurrentPageStep = pageIndex;
            scrollViewVillagerPortrait.TriggerOnScrollChanged();
            scrollViewVillagerPortrait.UpdateScrollBar();
        }

        void UpdateState()
        {
            // E.g. with MaxPageStep 2, dots 0 to 2 can show and the rest are hidden; all hide
            // while CanShowDots is false.
            gameObject.SetActive(scrollViewVillagerPortrait.CanShowDots && pageIndex <= scrollViewVillagerPortrait.MaxPageStep);

            if (gameObject.activeSelf)
            {
                image.sprite = scrollViewVillagerPortrait.CurrentPageStep == pageIndex ? selectedSprite : unselectedSprite;
                image.SetNativeSize();
            }
        }
    }
}
