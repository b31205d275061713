/*
 * Shows one student slot of a mentor's study group as a small colored button. Its background
 * color, icon and minimal tooltip text are chosen from a state string: locked, empty, filled
 * without a mentor, or filled with a mentor. ChangeStudentSlot moves the Refresh subscriptions to
 * the new student slot and its linked mentor slot, so the button updates when either one changes.
 * The button can also switch the building popup to its mentoring page and scroll to this mentor's
 * group. It registers itself as the client of its generic tooltip displayer on Start.
 */
using System;
using Framework;
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem;
using GenericTooltipSystem = Kingdom.Application.Generic.Tooltip.GenericTooltipSystem;
using Kingdom.Run.Building.BuildingProduction;
using Kingdom.Run.Building.Mentoring;
using Sirenix.OdinInspector;
using TPLib;
using TPLib.Localization;
using TPLib.UI.Tooltips;
using UnityEngine;
using UnityEngine.UI;
using TPDebug = TPLib.Log.TPDebug;

namespace Kingdom.Run.Building.BuildingPopup.Mentoring.Display
{
    public class MentoringFeedbackButton : SerializedMonoBehaviour, 
#region Implements ITooltipMinimalisticClient
        GenericTooltipSystem.TooltipClientInterfaces.ITooltipMinimalisticClient
#endregion
    {
        [SerializeField] private DataColorDictionary colors;
        [SerializeField] private DataSpriteDictionary icons;
        [SerializeField] private Image coloredBg;
        [SerializeField] private Image icon;
        [SerializeField] private Button button;
        [SerializeField] private TPGenericTooltipDisplayer tpGenericTooltipDisplayer;
        
        public StudentSlot StudentSlot { get; set; }
        public WorkerSlot MentorSlot { get; set; }
        /// <summary>
        /// Read by MentoringFeedbackGroup to skip buttons that are switched off.
        /// </summary>
        public bool Hidden => !gameObject.activeSelf;

        public void ChangeMentorSlotRef(WorkerSlot workerSlot)
        {
            MentorSlot = workerSlot;
        }

        public void ChangeStudentSlot(StudentSlot studentSlot)
        {
            // Assigning the same slot changes no subscriptions; when both are null the button is
            // hidden, and only Refresh shows it again.
            if (StudentSlot == studentSlot)
            {
                if (StudentSlot == null)
                {
                    gameObject.SetActive(false);
                }
                
                return;
            }
            
            if (StudentSlot != null)
            {
                // Both handlers are removed from the old slot before it is replaced, matching the
                // pair added below.
                StudentSlot.LinkedMentorSlot.OnSlotChanged -= Refresh;
                StudentSlot.OnSlotChanged -= Refresh;
            }
            
            StudentSlot = studentSlot;

            if (StudentSlot != null)
            {
                StudentSlot.LinkedMentorSlot.OnSlotChanged += Refresh;
                StudentSlot.OnSlotChanged += Refresh;
            }
        }

        public void Refresh()
        {
            // Activates the button in every case, which undoes the hiding done by
            // ChangeStudentSlot for a null slot.
            gameObject.SetActive(true);
            
            string state = GetState();

            // The color lookup may return null, in which case the background keeps its current
            // color; the icon takes whatever the sprite lookup returns.
            Color? color = colors.GetColorById(state);
            if (color != null)
            {
                coloredBg.color = (Color)color;
            }

            icon.sprite = icons.GetSpriteById(state);
        }

        /// <summary>
        /// The order of checks matters: a locked slot reports Locked even if a villager is set. For
        /// example, a student present with the linked mentor slot empty yields FulfilledNoMentor,
        /// and both present yields Fulfilled.
        /// </summary>
        public string GetState()
        {
            if (StudentSlot.IsLocked)
            {
                return Constants.Locked;
            }

            if (StudentSlot.Villager == null)
            {
                return Constants.Empty;
            }

            if (StudentSlot.Villager != null && StudentSlot?.LinkedMentorSlot?.Villager == null)
            {
                return Constants.FulfilledNoMentor;
            }
            
            if (StudentSlot.Villager != null && StudentSlot?.LinkedMentorSlot?.Villager != null)
            {
                return Constants.Fulfilled;
            }

            return Constants.Empty;
        }

        public void OpenMentoringPageAndFocus()
        {
            BuildingPopupPage2 mentoringPage = UILinker.Instance.BuildingPopup.Page2;
            // Looks up the rect of this mentor's group on the mentoring page; when none is found,
            // the page is not changed.
            RectTransform slotRect = mentoringPage.FindStudentAndMentorSlotReference(MentorSlot);
            
            if (slotRect != null)
            {
                // Change mentoring page then focus on the study group
                UILinker.Instance.BuildingPopup.PagesHandler.ChangePage(1, false);
                
                mentoringPage.MentorAndStudentScrollRect.ScrollTo(slotRect);
            }
        }
        
        #region INTO TOOLTIP SYSTEM

        private void Start()
        {
            tpGenericTooltipDisplayer?.SetTooltipClient(this, true);
        }

        #endregion

        #region Implements ITooltipMinimalisticClient

        public bool CanDisplayTooltip()
        {
            return true;
        }

        /// <summary>
        /// The tooltip text comes from a localization key built from the prefix and the current
        /// state, for example StudentSlot_MinimalisticTooltip_Empty for an empty slot; the literal
        /// prefix matches Constants.StudentSlotMinimalisticTooltip.
        /// </summary>
        public GenericTooltipSystem.TooltipClientInterfaces.IconString[] GetTooltipLines()
        {
            string state = GetState();
            string message = Localizer.Get("StudentSlot_MinimalisticTooltip_" + state);
            
            return new []{new GenericTooltipSystem.TooltipClientInterfaces.IconString(message)};
        }

        /// <summary>
        /// Initialised with an empty delegate so it can be invoked without a null check.
        /// </summary>
        public event Action OnRefreshTooltip = delegate {  };

        #endregion
        
        /// <summary>
        /// The state strings serve as ids into the color and sprite dictionaries and as
        /// localization key suffixes, so renaming one must be mirrored in that data.
        /// </summary>
        public static class Constants
        {
            public const string Locked = "Locked";
            public const string Empty = "Empty";
            public const string Fulfilled = "Fulfilled";
            public const string FulfilledNoMentor = "FulfilledNoMentor";
            public const string StudentSlotMinimalisticTooltip = "StudentSlot_MinimalisticTooltip_";
        }
    }
}
