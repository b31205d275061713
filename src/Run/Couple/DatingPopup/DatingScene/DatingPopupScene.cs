/*
 * Shows the running dating scene: both villagers, a heart gauge, the step text, the location
 * background, and either answer buttons or one OK button. It looks up the scenes player through
 * TownManager on every access and listens to its background and step events from Start. Each step
 * change rewrites the text and rebuilds the buttons. Clicks report the chosen answer back to the
 * scenes player, which drives the next step.
 */
using Framework;
using Kingdom.Application.Localisation;
using Kingdom.Run.Couple.DatingScene;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Slot;
using TMPro;
using TPLib;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.Couple.DatingPopup.DatingScene
{
    public class DatingPopupScene : DynamicLocalizedMonoBehaviour
    {
        /// <summary>
        /// Returns null when TownManager is absent. Most callers dereference it directly and rely
        /// on it existing.
        /// </summary>
        private DatingScenesPlayer DatingScenesPlayer
        {
            get
            {
                if (!TownManager.Exist()) return null;
                return TownManager.Instance.DatingOwner.DatingSpace.DatingScenesPlayer;
            }
        }
        #region private attributes

        [SerializeField] private VillagerSlotDisplay singleSlotDisplay;
        [SerializeField] private VillagerSlotDisplay datingProfileSlotDisplay;

        [SerializeField] private DatingPopupSceneGoodAnswersHeartBox datingPopupSceneGoodAnswersHeartBox;
        [SerializeField] private TextMeshProUGUI descriptionText;

        [SerializeField] private Image locationBackgroundImg;

        [SerializeField] private CanvasGroup choiceButtonsCanvasGroup;

        [SerializeField] private DatingPopupSceneChoiceButton[] choiceButtons;
        [SerializeField] private DatingPopupSceneClassicButton okButton;
        #endregion

        #region public methods
        public void Hide()
        {
            singleSlotDisplay.Hide();
            datingProfileSlotDisplay.Hide();
        }
        
        public void Show()
        {
            // Init runs before the slot displays are shown, so the heart gauge animates on every
            // Show.
            Init();
            singleSlotDisplay.Show();
            datingProfileSlotDisplay.Show();
        }
        
        public void OnChoiceButtonClick(int choiceIndex)
        {
            // Ignores clicks while no scene or step is active.
            if (DatingScenesPlayer.CurrentScene == null || DatingScenesPlayer.CurrentSceneStep == null)
                return;
            
            // Steps with topic answers take the clicked answer by index. Other steps are completed
            // without an answer; these are the OK-button steps.
            if (DatingScenesPlayer.CurrentSceneStep.HasTopicAnswers)
            {
                DatingScenesPlayer.SetCurrentStepComplete(DatingScenesPlayer.CurrentScene.Answers[choiceIndex]);
            }
            else
            {
                DatingScenesPlayer.SetCurrentStepComplete();
            }
        }
        #endregion
        
        #region protected methods
        protected void Init()
        {
            // A couple without an affection object counts as 0, and the affection level is derived
            // from that value.
            var descoupleChance = DatingSpace.Instance.PotentialCouple.CoupleAffection?.GetAffection() ?? 0;
            var affectionLevel = Affection.CoupleAffection.GetAffectionLevel(descoupleChance);
            // The level is passed to the heart box together with true; the heart box decides what
            // that flag means.
            datingPopupSceneGoodAnswersHeartBox.LaunchAnimation(affectionLevel, true);
        }
        
        protected void InitChoiceButtons()
        {
            if (DatingScenesPlayer.CurrentScene == null || DatingScenesPlayer.CurrentSceneStep == null)
                return;
            
            if (DatingScenesPlayer.CurrentSceneStep.HasTopicAnswers)
            {
                // Answer steps show the choice group and hide the OK button; other steps do the
                // opposite.
                choiceButtonsCanvasGroup.Display(true);
                okButton.Hide();

                var answerCount = DatingScenesPlayer.CurrentScene.Answers.Count;
                // Both villagers are passed to each button in the order single villager, then
                // dating profile villager.
                var villagersLink = new Villager.Villager[] {singleSlotDisplay.VillagerSlot.Villager, datingProfileSlotDisplay.VillagerSlot.Villager};
                for (int i = 0; i < choiceButtons.Length; i++)
                {
                    // Buttons beyond the answer count are not initialised, so they keep any
                    // earlier setup. Example: 2 answers and 3 buttons leave the third button as it
                    // was.
                    if (i >= answerCount) continue;
                    // The index i is passed through so the button's click can report the same
                    // index to OnChoiceButtonClick.
                    choiceButtons[i].Init(DatingScenesPlayer.CurrentScene.Answers[i].NameLocaKey, i, villagersLink);
                }
            }
            else
            {
                choiceButtonsCanvasGroup.Display(false);
                okButton.Init(DatingScenesPlayer.CurrentSceneStep.ChoiceButtonTextKey);
                okButton.Show();
            }
        }
        
        #region life cycle
        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Skipped when TownManager is already gone, since the player cannot be reached then.
            if (DatingScenesPlayer != null)
            {
                DatingScenesPlayer.OnSceneBackgroundChanged -= RefreshLocation;
                DatingScenesPlayer.OnSceneStepChanged -= RefreshStep;
            }
        }

        protected void RefreshLocation()
        {
            // Keeps the old background when no scene is active.
            if (DatingScenesPlayer?.CurrentScene == null) return;
            locationBackgroundImg.sprite = DatingScenesPlayer.CurrentScene.CurrentBackground;
        }

        /// <summary>
        /// The text is updated before the buttons, so each step change rebuilds the whole view.
        /// </summary>
        protected void RefreshStep() {
            RefreshText();
            InitChoiceButtons();
        }

        /// <summary>
        /// Overrides the localized base class's text refresh, so the step text comes from the step
        /// itself.
        /// </summary>
        protected override void RefreshText() {
            if (DatingScenesPlayer?.CurrentSceneStep == null) return;
            descriptionText.text = DatingScenesPlayer.CurrentSceneStep.GetTextContent();
        }

        /// <summary>
        /// Binds the slot displays once. The event subscriptions here are what keep the view in
        /// step with the scenes player afterwards.
        /// </summary>
        private void Start()
        {
            singleSlotDisplay.ChangeVillagerSlot(DatingSpace.Instance?.SingleVillagerSlot);
            singleSlotDisplay.Refresh();
            datingProfileSlotDisplay.ChangeVillagerSlot(DatingSpace.Instance?.DatingProfileVillagerSlot);
            datingProfileSlotDisplay.Refresh();
            
            // Unlike OnDestroy, this is not guarded, so TownManager must exist when Start runs.
            DatingScenesPlayer.OnSceneBackgroundChanged += RefreshLocation;
            DatingScenesPlayer.OnSceneStepChanged += RefreshStep;
        }
        #endregion
        #endregion
    }
}
