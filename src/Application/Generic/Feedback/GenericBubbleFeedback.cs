/*
 * A bubble with a text label; the pool fills the label through SetContent before calling Display.
 */
using DG.Tweening;
using Kingdom.Application.Generic.Pool;
using Sirenix.OdinInspector;
using TMPro;
using TPLib;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Kingdom.Application.Generic.Feedback
{
    public class GenericBubbleFeedback : BubbleFeedback
    {
        [SerializeField]
        private TextMeshProUGUI contentText;

        public void SetContent(string newText)
        {
            contentText.text = newText;
        }
    }
}
