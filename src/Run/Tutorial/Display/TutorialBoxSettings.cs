/*
 * Asset holding three read-only switches for a tutorial box, exposed through ITutorialBoxSettings:
 * completing an entry on click, skipping a sequence by shortcut, and showing the arrow.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace Kingdom.Run.Tutorial.Display
{
    [CreateAssetMenu(fileName = "Tutorial Box Settings", menuName = "Kingdom/Tutorial/Display/New Tutorial Box Settings", order = 0)]
    public class TutorialBoxSettings : SerializedScriptableObject, ITutorialBoxSettings
    {
        #region Private & Protected Fields

        [SerializeField,
            Tooltip("true -> we can complete an entry when left clicking \n" +
            "false -> it's not possible to complete an entry on click")]
        private bool canCompleteEntryOnClick = true;

        [SerializeField,
            Tooltip("true -> we can skip a sequence using shortcut \n" +
            "false -> it's not possible to skip a sequence"), Space(5)]
        private bool canSkipSequence = true;

        [SerializeField,
            Tooltip("true -> box arrow is displayed \n" +
            "false -> arrow is hidden"), Space(5)]
        private bool mustDisplayArrow = true;

        #endregion Private & Protected Fields

        #region Properties

        /// <summary>
        /// TutorialBoxesOverlay reads this to decide whether its overlay is shown.
        /// </summary>
        public bool CanCompleteEntryOnClick => canCompleteEntryOnClick;

        /// <summary>
        /// The property and field names differ; this returns canSkipSequence.
        /// </summary>
        public bool CanSkipSequenceOnAction => canSkipSequence;

        public bool MustDisplayArrows => mustDisplayArrow;

        #endregion Properties
    }
}
