/*
 * Anchor where an encounter bubble attaches, exposing the canvas whose sorting order the bubble
 * raises or lowers.
 */
using UnityEngine;

namespace Kingdom.Run.Town
{
    public class EncounterSpawnHolder : MonoBehaviour
    {
        #region Fields

        [SerializeField]
        private Canvas parentCanvas;

        #endregion Fields



        #region Properties

        public Canvas ParentCanvas => parentCanvas;

        #endregion Properties
    }
}
