/*
 * Debug helper: each middle mouse button press shows a fixed-text bubble with no follow data.
 */
using Kingdom.Application.Generic.Pool;
using UnityEngine;

namespace Kingdom.Application.Generic.Feedback
{
    public class GenericBubbleTest : MonoBehaviour
    {
        private void Update()
        {
            if (UnityEngine.Input.GetMouseButtonDown(2))
            {
                PoolLinker.Instance.GenericBubblePool.ShowBubble("- Test");
            }
        }
    }
}
