/*
 * Shows one row of villager portraits through a scroll view. ChangeVillagers stores the list and
 * refills the view, and the view's scroll and button events refill it again. Refresh redraws only
 * the active portraits the view is using, while Hide and Show act on the serialized portraits
 * list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Kingdom.Run.Villager.VillagerPopup
{
    public class VillagerPopupPortraitsPanel : MonoBehaviour
    {
        [SerializeField]
        List<VillagerPopupGenealogyPortrait> portraits;
        [SerializeField]
        VillagerPopupGenealogyPortrait portraitPrefab;
        [SerializeField]
        Transform portraitParent;
        [SerializeField]
        ScrollViewVillagerPortrait scrollViewVillagerPortrait;

        public Villager[] VillagersDisplayed { get; private set; }

        /// <summary>
        /// Call this once, because each call adds another set of handlers.
        /// </summary>
        public void Init()
        {
            this.scrollViewVillagerPortrait.OnScrollChanged += this.RefreshScrollView;
            this.scrollViewVillagerPortrait.OnBottomButtonChanged += this.RefreshScrollView;
            this.scrollViewVillagerPortrait.OnTopButtonChanged += this.RefreshScrollView;
        }
        public void ChangeVillagers(Villager[] newVillagersDisplayed)
        {
            if (newVillagersDisplayed == null)
            {
                // A null list becomes empty, so RefreshScrollView can call ToList and the view is
                // emptied.
                newVillagersDisplayed = new Villager[] { };
            }
            this.VillagersDisplayed = newVillagersDisplayed;
            if (this.VillagersDisplayed != null)
            {
                this.RefreshScrollView();
            }
        }
        public void Hide()
        {
            for (int i = 0; i < portraits.Count; i++)
            {
                portraits[i].Hide();
            }
        }
        public void Refresh()
        {
            foreach (IVillagerPortraitPanelContainer item in this.scrollViewVillagerPortrait.UsedPortraits)
            {
                if (item.GameObject.activeSelf == true)
                {
                    item.Refresh();
                }
            }
        }
        public void Show()
        {
            for (int i = 0; i < portraits.Count; i++)
            {
                portraits[i].Show();
            }
        }
        private void RefreshScrollView()
        {
            // The view is rebuilt from VillagersDisplayed, so ChangeVillagers must have run before
            // any scroll event arrives.
            this.scrollViewVillagerPortrait.FillPortraits(VillagersDisplayed.ToList());
            this.Refresh();
        }
    }
}
