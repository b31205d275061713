/*
 * One box in the dating scenes progress bar. It is shown as not started, current or finished by
 * comparing its own scene index with the scenes player's current index. The "n/total" label is
 * written once in Init and is only visible while this box is the current one.
 */
using Kingdom.Run.Couple.DatingScene;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.Couple.DatingPopup.DatingScene
{
    public class DatingPopupSceneStateBox : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI sceneProgressText;
        [SerializeField] private Image sceneStateImg;
        [SerializeField] private Sprite notStartedSceneBG;
        [SerializeField] private Sprite startedSceneBG;
        [SerializeField] private Sprite finishedSceneBG;

        private int maxScenesNb;
        private int sceneIndex;
        private DatingScenesPlayer datingScenesPlayer;

        public bool IsVisible => this.gameObject.activeSelf;

        public void Init(int newSceneIndex, int newMaScenesNb, DatingScenesPlayer newDatingScenesPlayer)
        {
            this.sceneIndex = newSceneIndex;
            this.maxScenesNb = newMaScenesNb;
            this.datingScenesPlayer = newDatingScenesPlayer;

            // Converts to one-based. Scene index 0 of 4 reads "1/4".
            this.sceneProgressText.text = string.Format("{0}/{1}", this.sceneIndex + 1, this.maxScenesNb);
        }

        public void Show()
        {
            this.gameObject.SetActive(true);
        }

        public void Hide()
        {
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// If no scenes player was given in Init, the sprite and label are left as they are.
        /// </summary>
        public void Refresh()
        {
            if (this.datingScenesPlayer != null)
            {
                // The label is hidden by default and only shown again for the current scene.
                this.sceneProgressText.enabled = false;
                if (this.sceneIndex == this.datingScenesPlayer.CurrentSceneIndex)
                {
                    this.sceneStateImg.sprite = this.startedSceneBG;
                    this.sceneProgressText.enabled = true;
                }
                else if (this.sceneIndex < this.datingScenesPlayer.CurrentSceneIndex)
                {
                    this.sceneStateImg.sprite = this.finishedSceneBG;
                }
                else
                {
                    this.sceneStateImg.sprite = this.notStartedSceneBG;
                }
            }
        }
    }
}
