/*
 * Maps string ids to background and foreground prefabs and shows one of each at a time. A prefab
 * is instantiated under ParentBg or ParentFg the first time its id is requested, and that instance
 * is reused afterwards. Showing a new id hides the object that was current before, so ParentBg and
 * ParentFg must be set before the first request for each id.
 */
namespace Kingdom.Run.Building {

    using System.Collections.Generic;

    using Kingdom.Run.Building;

    using Sirenix.OdinInspector;

    using UnityEngine;

    [CreateAssetMenu(fileName = "Building Animations", menuName = "Kingdom/Building/BuildingAnimations")]
    public class BuildingAnimationsDictionary : SerializedScriptableObject {

        #region Serialized Datas
        [SerializeField]
        private Dictionary<string, GameObject> backgrounds = new Dictionary<string, GameObject>();

        [SerializeField]
        private Dictionary<string, GameObject> foregrounds = new Dictionary<string, GameObject>(); 
        #endregion

        #region Fields
        /// <summary>
        /// Caches instances by id, including null for ids with no prefab, so a missing id is looked
        /// up only once.
        /// </summary>
        private Dictionary<string, GameObject> pooledBackgrounds = new Dictionary<string, GameObject>();

        private Dictionary<string, GameObject> pooledForegrounds = new Dictionary<string, GameObject>();
        #endregion

        #region Properties
        public Transform ParentBg { get; set; }
        public Transform ParentFg { get; set; }

        public GameObject CurrentBg { get; set; } = null;
        public GameObject CurrentFg { get; set; } = null;
        #endregion

        #region Methods
        #region Public
        /// <summary>
        /// Shares the source's dictionaries; pools and current objects are not copied.
        /// </summary>
        public void Copy(BuildingAnimationsDictionary buildingAnimationsDictionary) {
            backgrounds = buildingAnimationsDictionary.backgrounds;
            foregrounds = buildingAnimationsDictionary.foregrounds;
        }

        public BuildingAnimationsDictionary CreateInstance() => CreateInstance<BuildingAnimationsDictionary>();

        /// <summary>
        /// Calling with "A", then "B", then "A" instantiates two objects and reactivates the first
        /// one on the third call.
        /// </summary>
        public void FindBackground(string id) {
            if (CurrentBg != null) {
                CurrentBg.SetActive(false);
            }

            if (!pooledBackgrounds.TryGetValue(id, out var background)) {
                pooledBackgrounds[id] = PoolBackground(id);
            }

            CurrentBg = pooledBackgrounds[id];
            // Stays null when the id has no prefab, leaving no background shown.
            CurrentBg?.SetActive(true);

        }

        public void FindForeground(string id) {
            if (CurrentFg != null) {
                CurrentFg.SetActive(false);
            }

            if (!pooledForegrounds.TryGetValue(id, out var foreground)) {
                pooledForegrounds[id] = PoolForeground(id);
            }

            CurrentFg = pooledForegrounds[id];
            // Stays null when the id has no prefab, leaving no foreground shown.
            CurrentFg?.SetActive(true); 
        }
        #endregion

        #region Private
        /// <summary>
        /// Returns null for an unknown id, and that null is then cached by FindBackground.
        /// </summary>
        private GameObject PoolBackground(string id) {
            if (backgrounds.TryGetValue(id, out var background)) {
                return Instantiate(background, ParentBg);
            }

            return null;
        }

        private GameObject PoolForeground(string id) {
            if (foregrounds.TryGetValue(id, out var foreground)) {
                return Instantiate(foreground, ParentFg);
            }    
            return null;
        }
        #endregion
        #endregion
    }
}
