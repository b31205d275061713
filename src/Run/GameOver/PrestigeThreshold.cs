/*
 * One threshold marker on the game-over prestige bar, showing a prestige value and a meta money
 * value. Init must run first: it stores the victory flag and values, fills both labels and hides
 * the ornament. Unlock then swaps each image to the victory or game-over sprite set and punches
 * the trophy scale. DisplayOrnement shows the ornament with a scale-in tween. The getters expose
 * the stored values and the serialized bar percentage.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.GameOver
{
    public class PrestigeThreshold : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI prestigeValueLabel;
        [SerializeField]
        private TextMeshProUGUI metaMoneyValueLabel;
        /// <summary>
        /// Set in the inspector and only read through BarPercentage; nothing here computes it.
        /// </summary>
        [SerializeField]
        private float barPercentage;
        [SerializeField]
        private GameObject goOrnement;
        [SerializeField]
        private Transform transTrophy;
        [SerializeField]
        private float trophyPunchScale = 1.1f;
        [SerializeField]
        private float trophyPunchDuration = 0.5f;
        [SerializeField]
        private float ornementScaleDuration = 0.5f;
        [SerializeField]
        private Sprite[] unlockedSprites;
        [SerializeField]
        private Sprite[] unlockedGameOverSprites;
        [SerializeField]
        private Image[] unlockedImages;

        private int prestigeValue;

        private int previousPrestigeValue;

        /// <summary>
        /// Latches to true on the first Unlock, so later calls do nothing.
        /// </summary>
        private bool isUnlocked;

        /// <summary>
        /// Stays false until Init sets it, so calling Unlock before Init picks the game-over
        /// sprites.
        /// </summary>
        private bool isVictory;

        #region Getter
        public int PrestigeValue
        {
            get
            {
                return prestigeValue;
            }
        }

        public int PreviousPrestigeValue
        {
            get
            {
                return previousPrestigeValue;
            }
        }

        public float BarPercentage
        {
            get
            {
                return barPercentage;
            }
        }

        public bool IsUnlocked
        {
            get
            {
                return isUnlocked;
            }
        }
        #endregion

        public void Init(bool isVictory, int prestigeValue, int previousPrestigeValue, int metaMoneyValue)
        {
            this.isVictory = isVictory;
            this.prestigeValue = prestigeValue;
            this.previousPrestigeValue = previousPrestigeValue;
            prestigeValueLabel.text = string.Empty + prestigeValue.ToString();
            metaMoneyValueLabel.text = string.Empty + metaMoneyValue.ToString();
            // The ornament starts hidden so that DisplayOrnement can reveal it with its tween.
            goOrnement.SetActive(false);
        }

        public void Unlock()
        {
            if (isUnlocked)
            {
                return;
            }
            // Both sprite arrays are read at the same index as unlockedImages, so each needs at
            // least as many entries as unlockedImages.
            for (int i = 0; i < unlockedImages.Length; i++)
            {
                unlockedImages[i].sprite = (isVictory ? unlockedSprites[i] : unlockedGameOverSprites[i]);
            }
            // Vibrato 0 and elasticity 0.2 give a single punch of the trophy by trophyPunchScale
            // over trophyPunchDuration.
            transTrophy.DOPunchScale(Vector3.one * trophyPunchScale, trophyPunchDuration, 0, 0.2f);
            isUnlocked = true;
        }

        public void DisplayOrnement()
        {
            goOrnement.SetActive(true);
            // From() makes the tween start at zero scale and grow back to the ornament's current
            // scale, with an OutQuad ease.
            goOrnement.transform.DOScale(Vector3.zero, ornementScaleDuration).From().SetEase(Ease.OutQuad);
        }
    }
}
