/*
 * Moves a UI element between a default position and another position by playing one of two
 * sequences. Start initialises both sequences, and each move method plays its sequence only when
 * that sequence is set.
 */
using Kingdom.Application.Generic.Sequence;
using Kingdom.Application.Generic.Tween;
using UnityEngine;
using UnityEngine.Events;

using DG.Tweening;
using Sirenix.OdinInspector;

namespace Kingdom.Application.Generic.Tween
{
    /// <summary>
    /// Makes a <see cref="RectTransform"/> movable over the canvas
    /// </summary>
    public class UIMovable : SerializedMonoBehaviour
    {
        [SerializeField]
        private GenericSequence moveToDefaultPosSequence;
        [SerializeField]
        private GenericSequence moveToOtherPosSequence;
        
        public void MoveToDefaultPos() {
            moveToDefaultPosSequence?.PlaySequence();
        }
        
        public void MoveToOtherPos() {
            moveToOtherPosSequence?.PlaySequence();
        }

        private void Start()
        {
            // Both sequences are initialised here, so both must be assigned before Start.
            moveToDefaultPosSequence.Init();
            moveToOtherPosSequence.Init();

        }

    }
}
