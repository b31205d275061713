/*
 * Keeps a table of background prefabs keyed by integer and shows at most one instantiated
 * background at a time as CurrentBg. FindBackground hides the current one, builds the requested
 * one under ParentBg the first time it is asked for, caches it, and then activates it. Copy makes
 * this asset use the same backgrounds dictionary object as the source rather than a copy of it.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Kingdom.Run.House.HousePopup
{
    [CreateAssetMenu(fileName = "House Animations", menuName = "Kingdom/House/HouseAnimations")]
    public class HouseAnimationsDictionary : SerializedScriptableObject
    {
        [SerializeField] private Dictionary<int, GameObject> backgrounds = new ();
        /// <summary>
        /// Cache of instances keyed like backgrounds; an index with no prefab is stored as null.
        /// </summary>
        private Dictionary<int, GameObject> pooledBackgrounds = new ();
        public GameObject CurrentBg { get; set; }
        public Transform ParentBg { get; set; }

        public void Copy(HouseAnimationsDictionary houseAnimationsDictionary)
        {
            backgrounds = houseAnimationsDictionary.backgrounds;
        }

        public HouseAnimationsDictionary CreateInstance()
        {
            return CreateInstance<HouseAnimationsDictionary>();
        }

        public void HideBackgrounds()
        {
            if (CurrentBg != null)
            {
                CurrentBg.SetActive(false);
            }
        }

        public void FindBackground(int index)
        {
            if (CurrentBg != null)
            {
                CurrentBg.SetActive(false);
            }

            // Each index is instantiated at most once, so ParentBg must already be set when an
            // index is first requested.
            if (!pooledBackgrounds.TryGetValue(index, out _))
            {
                pooledBackgrounds[index] = PoolBackground(index);
            }

            CurrentBg = pooledBackgrounds[index];
            // CurrentBg is null for an index with no prefab, so nothing is shown.
            CurrentBg?.SetActive(true);
        }

        private GameObject PoolBackground(int index)
        {
            // A missing key yields null instead of throwing.
            return backgrounds.TryGetValue(index, out GameObject background) ? Instantiate(background, ParentBg) : null;
        }
    }
}
