/*
 * One topic card that shows a hidden face until revealed, then flips to show its topic. Reveal
 * sets the revealed flag and starts a coroutine that waits a random delay before Refresh. Refresh
 * either launches the flip animation for a revealed card or swaps the canvases directly. The
 * random delay makes cards revealed together flip at staggered times.
 */
using System.Collections;
using Kingdom.Run.Villager.Topic;
using TPLib;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.Couple.DatingPopup.Dating
{
    using Kingdom.Run.Villager.Topic.Display;
    using Sirenix.OdinInspector;

    public class DatingPopupTopicCardBox : SerializedMonoBehaviour
    {
        #region properties

        /// <summary>
        /// Set by ChangeTopic, which also pushes the topic into the display and refreshes it.
        /// </summary>
        protected Topic LinkedTopic { get; private set; }
        #endregion

        #region private attributes

        [SerializeField] private Canvas revealedCanvas;
        [SerializeField] private Canvas hiddenCanvas;
        [SerializeField] private TopicDisplay topicDisplay;
        [SerializeField] private DatingPopupCardFlipAnimation cardFlipAnimation;
        /// <summary>
        /// Minimum and maximum delay in seconds; with the default, each card flips between 0.7 and
        /// 1.2 seconds after Reveal.
        /// </summary>
        [SerializeField] private Vector2 waitRefreshDelayRange = new Vector2(0.7f, 1.2f);
        /// <summary>
        /// Kept so that a repeated Reveal cancels the pending wait instead of flipping twice.
        /// </summary>
        private Coroutine waitRefeshCoroutine;
        private bool hasBeenRevealed;
        #endregion

        #region public methods
        public void ChangeTopic(Topic newTopic)
        {
            LinkedTopic = newTopic;
            topicDisplay.ChangeTopic(newTopic);
            topicDisplay.Refresh();
        }
        
        /// <summary>
        /// A revealed card plays the flip each time this is called, including refreshes after topic
        /// changes. The flip animation then swaps the canvases.
        /// </summary>
        public void Refresh()
        {
            if (hasBeenRevealed)
            {
                cardFlipAnimation.LaunchAnimation();
            }
            else
            {
                RefreshCanvas();
            }
        }

        public void RefreshCanvas()
        {
            // Exactly one of the two canvases is enabled at any time.
            hiddenCanvas.enabled = !hasBeenRevealed;
            revealedCanvas.enabled = hasBeenRevealed;
        }
        
        /// <summary>
        /// Only clears the flag; the canvases change on the next Refresh.
        /// </summary>
        public void Conceal()
        {
            hasBeenRevealed = false;
        }
        
        public void Reveal()
        {
            hasBeenRevealed = true;
            RefreshOnReveal();
        }
        
        private void RefreshOnReveal()
        {
            if (waitRefeshCoroutine != null)
            {
                StopCoroutine(waitRefeshCoroutine);
            }
            waitRefeshCoroutine = StartCoroutine(WaitRefresh());
        }

        private IEnumerator WaitRefresh()
        {
            // Random.Range with floats can return either end, so both range values are possible
            // delays.
            yield return new WaitForSeconds(Random.Range(waitRefreshDelayRange.x, waitRefreshDelayRange.y));
            Refresh();
        }
        #endregion
    }
}
