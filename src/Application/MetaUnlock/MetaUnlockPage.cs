/*
 * Holds the artwork tiles of one gallery page and answers queries over them: it refreshes every
 * tile, finds a tile or its slot by id, and counts how many ids MetaUnlock reports as unlocked.
 * The page holder refreshes it on display, and the artwork displayer uses the slot and count
 * queries to navigate.
 */
using Framework;
using UnityEngine;

namespace Kingdom.Application.MetaUnlock
{
    public class MetaUnlockPage : MonoBehaviour
    {
        [SerializeField] private MetaUnlockArtworkDisplay[] arrayUnlocks;

        public MetaUnlockArtworkDisplay[] ArrayUnlocks => arrayUnlocks;

        public void Refresh()
        {
            for (int i = 0; i < arrayUnlocks.Length; i++)
            {
                arrayUnlocks[i].Refresh();
            }
        }

        public MetaUnlockArtworkDisplay GetUnlockWithId(string id)
        {
            for (int i = 0; i < arrayUnlocks.Length; i++)
            {
                if (arrayUnlocks[i].Id == id)
                {
                    return arrayUnlocks[i];
                }
            }
            // The first match wins; the method returns null when no tile carries the id.
            return null;
        }

        public int GetUnlockIndexInArray(string id)
        {
            for (int i = 0; i < arrayUnlocks.Length; i++)
            {
                if (arrayUnlocks[i].Id == id)
                {
                    return i;
                }
            }
            // An unknown id yields slot 0, so navigation from it starts after the first tile.
            return 0;
        }

        public int GetCountUnlocked()
        {
            int count = 0;
            for (int i = 0; i < arrayUnlocks.Length; i++)
            {
                // This asks MetaUnlock directly instead of reading the tiles' cached flags, so the
                // count is current even for tiles that have not been refreshed yet.
                if(MetaUnlock.Instance.GetUnlockedMetaStatus(arrayUnlocks[i].Id))
                {
                    count++;
                }
            }
            return count;
        }
    }
}
