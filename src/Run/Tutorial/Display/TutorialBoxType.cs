/*
 * Asset that only carries a string id for a kind of tutorial box, exposed read-only through Id.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace Kingdom.Run.Tutorial.Display
{
    [CreateAssetMenu(fileName = "Tutorial Box Type", menuName = "Kingdom/Tutorial/Display/New Tutorial Box Type", order = 0)]
    public class TutorialBoxType : SerializedScriptableObject
    {
        #region Private & Protected Fields

        [SerializeField]
        private string id;

        #endregion Private & Protected Fields

        #region Properties

        public string Id => id;

        #endregion Properties
    }
}
