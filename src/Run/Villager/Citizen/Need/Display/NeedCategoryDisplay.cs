/*
 * Hands out NeedDisplay components from a serialized list for one need category. On the first
 * CreateLockedNeed the pooled list is copied into a free list. Each call then locks the first free
 * display at a level, gives it the current NeedOwner and moves it to the used list.
 * ChangeNeedOwner and Refresh only reach displays already in the used list.
 */
using System.Collections.Generic;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Citizen.Need;
using TPLib;
using UnityEngine;
using static Kingdom.Run.Villager.Citizen.Need.Need;

namespace Kingdom.Run.Villager.Citizen.Need.Display {
    public class NeedCategoryDisplay : MonoBehaviour {

        [SerializeField] private NeedCategory needCategory;
        [SerializeField] private List<NeedDisplay> pooledNeedDisplays = new List<NeedDisplay>();
        
        private NeedOwner needOwner;
        private List<NeedDisplay> freeNeedDisplays = new List<NeedDisplay>();
        private List<NeedDisplay> usedNeedDisplays = new List<NeedDisplay>();

        private bool freeNeedDisplaysFilled;

        public NeedCategory NeedCategory => this.needCategory;
        
        public void ChangeNeedOwner(NeedOwner newNeedOwner) {
            this.needOwner = newNeedOwner;
            // Free displays get the owner later, when CreateLockedNeed takes them.
            usedNeedDisplays.ForEach(x => x.ChangeNeedOwner(this.needOwner));
        }

        public void CreateLockedNeed(int level) {
            FillFreeNeedDisplay();
            
            // At least one display must be free; once all pooled ones are used, indexing the empty
            // list throws ArgumentOutOfRangeException.
            NeedDisplay lockedNeed = freeNeedDisplays[0];
            lockedNeed.SetLockedAt(level);
            lockedNeed.ChangeNeedOwner(this.needOwner);
            freeNeedDisplays.Remove(lockedNeed);
            usedNeedDisplays.Add(lockedNeed);
        }

        public void Refresh() {
            foreach (var need in usedNeedDisplays) {
                need.Refresh();
            }
        }

        private void FillFreeNeedDisplay() {
            // The flag makes the copy happen once, so displays already moved to the used list are
            // not added back to the free list.
            if (freeNeedDisplaysFilled) return;
            freeNeedDisplaysFilled = true;
            
            foreach(var need in pooledNeedDisplays) {
                freeNeedDisplays.Add(need);
            }
        }
    }
}
