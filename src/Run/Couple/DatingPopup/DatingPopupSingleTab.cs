/*
 * Runs the first step of the dating popup, where a single villager is chosen and submitted for
 * matchmaking. Start binds the slot display to the dating space's single villager slot and
 * subscribes to villager changes and submitted-flag changes, so the tab's canvases follow both.
 * Refresh switches the submit button, one of three dialogue lines, and either the single-selection
 * or the gender-selection panel. Show and Hide also drive the animated character and reset the
 * dialogue box, which DisplayDialogueBox fades back in.
 */
using DG.Tweening;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using TMPro;
using TPLib;
using TPLib.Log;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.Couple.DatingPopup
{
    public class DatingPopupSingleTab : DatingPopupTab
    {
        [SerializeField] private float dialogueFadeDuration = 0.5f;
        [SerializeField] private Ease dialogueFadeEasing = Ease.OutQuad;
        [SerializeField] private TextMeshProUGUI dialogue01 = default;
        [SerializeField] private TextMeshProUGUI dialogue02 = default;
        [SerializeField] private TextMeshProUGUI dialogue03 = default;
        [SerializeField] private CanvasGroup dialogueCanvasGroup = default;
        [SerializeField] private DatingPopupTindraAnimation tindraAnimation = default;
        [SerializeField] private DatingPopupSingleSlot singleDatingSlot = default;
        [SerializeField] private Canvas submitButtonCanvas = default;
        [SerializeField] private GraphicRaycaster submitButtonRaycaster = default;
        [SerializeField] private Canvas singleSelectionCanvas = default;
        [SerializeField] private GraphicRaycaster singleSelectionRaycaster = default;
        [SerializeField] private Canvas genderSelectionCanvas = default;
        [SerializeField] private GraphicRaycaster genderSelectionRaycaster = default;

        private Tween dialogueTween;

        public void DisplayDialogueBox()
        {
            // Killing the running fade lets a new call restart it from the current alpha rather
            // than compete with it.
            if (dialogueTween != null) dialogueTween.Kill();

            dialogueTween = dialogueCanvasGroup.DOFade(1f, dialogueFadeDuration)
                                               .SetEase(dialogueFadeEasing);
        }

        public override void Hide()
        {
            base.Hide();
            singleDatingSlot.Hide();
            tindraAnimation.Hide();
            // Dialogue alpha is zeroed on both Hide and Show, so the box stays invisible until
            // DisplayDialogueBox runs.
            dialogueCanvasGroup.alpha = 0f;
        }

        public void OnStartMatchmakingClick()
        {
            if (!DatingSpace.Exist())
                return;
            var villager = DatingSpace.Instance.SingleVillagerSlot.Villager;
            // Submitting with an empty slot only logs a warning through the town's dating owner
            // and submits nothing.
            if(villager == null)
            {
                TPSingleton<TownManager>.Instance.DatingOwner.LogWarning("DatingPopupSingleTabOnStartMatchmakingClick is trying to submit a null villager!");
                return;
            }

            DatingSpace.Instance.SingleSpace.SubmitSingleVillager();
        }

        /// <summary>
        /// Called with the slot's current villager; passing null hides the submit button and keeps
        /// the single-selection panel, whatever the submitted flag says.
        /// </summary>
        public void Refresh(Villager.Villager newSubmittedVillager = null)
        {
            if (!DatingSpace.Exist())
                return;
            submitButtonCanvas.enabled = newSubmittedVillager != null;
            submitButtonRaycaster.enabled = newSubmittedVillager != null;
            RefreshDialogue();

            // Gender selection needs both a villager and the submitted flag. For example, a
            // villager who is present but not yet submitted keeps single selection shown, and the
            // two panels are never enabled together.
            var hasSubmittedVillager = newSubmittedVillager != null && DatingSpace.Instance.SingleSpace.IsSingleVillagerSubmitted;

            singleSelectionCanvas.enabled = !hasSubmittedVillager;
            singleSelectionRaycaster.enabled = !hasSubmittedVillager;

            genderSelectionCanvas.enabled = hasSubmittedVillager;
            genderSelectionRaycaster.enabled = hasSubmittedVillager;
        }

        public override void Show()
        {
            base.Show();
            singleDatingSlot.Show();

            tindraAnimation.Show(DatingPopupTindraAnimation.Constants.Idle);

            dialogueCanvasGroup.alpha = 0f;
        }

        private void OnDestroy()
        {
            if (DatingSpace.Exist())
            {
                DatingSpace.Instance.SingleVillagerSlot.OnVillagerChanged -= Refresh;
                DatingSpace.Instance.SingleSpace.OnSubmittedChanged -= RefreshOnSubmittedChanged;
            }
        }

        /// <summary>
        /// Exactly one line is enabled: 01 for an empty slot, 02 for a villager not yet submitted,
        /// 03 for a submitted villager.
        /// </summary>
        private void RefreshDialogue()
        {
            dialogue01.enabled = DatingSpace.Instance.SingleVillagerSlot.Villager == null;
            dialogue02.enabled = DatingSpace.Instance.SingleVillagerSlot.Villager != null && !DatingSpace.Instance.SingleSpace.IsSingleVillagerSubmitted;
            dialogue03.enabled = DatingSpace.Instance.SingleVillagerSlot.Villager != null && DatingSpace.Instance.SingleSpace.IsSingleVillagerSubmitted;
        }

        private void RefreshOnSubmittedChanged()
        {
            // The submitted-changed event carries no villager, so the current one is read from the
            // slot.
            Refresh(DatingSpace.Instance?.SingleVillagerSlot.Villager);
        }

        private void Start()
        {
            DatingSpace.Instance.SingleVillagerSlot.OnVillagerChanged += Refresh;
            DatingSpace.Instance.SingleSpace.OnSubmittedChanged += RefreshOnSubmittedChanged;

            singleDatingSlot.ChangeVillagerSlot(DatingSpace.Instance.SingleVillagerSlot);
            singleDatingSlot.Refresh();
            Refresh(DatingSpace.Instance.SingleVillagerSlot.Villager);
        }
    }
}
