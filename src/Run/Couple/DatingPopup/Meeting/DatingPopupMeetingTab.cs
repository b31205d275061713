/*
 * Meeting tab of the dating popup: Show and Hide run the base tab first, then pass the call to the
 * single panel, the profile panel and the animation together.
 */
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Slot;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Kingdom.Run.Couple.DatingPopup.Meeting
{
    public class DatingPopupMeetingTab : DatingPopupTab
    {
        #region Public Methods
        public override void Hide()
        {
            base.Hide();

            datingPopupMeetingSingle.Hide();
            // Hiding the profile panel also releases the dismiss button's villager.
            datingPopupMeetingProfile.Hide();
            
            tindraAnimation.Hide();
        }
        
        public override void Show()
        {
            base.Show();

            datingPopupMeetingSingle.Show();
            datingPopupMeetingProfile.Show();

            // The animation is shown starting from its "Idle" state.
            tindraAnimation.Show("Idle");
        }
        #endregion Public Methods

        #region Private Fields
        [SerializeField] private DatingPopupMeetingSingle datingPopupMeetingSingle;
        [SerializeField] private DatingPopupMeetingProfile datingPopupMeetingProfile;
        [SerializeField] private DatingPopupTindraAnimation tindraAnimation;
        #endregion Private Fields

        #region Public Properties
        /// <summary>
        /// Read-only access to the profile panel assigned in the inspector.
        /// </summary>
        public DatingPopupMeetingProfile DatingPopupMeetingProfile => datingPopupMeetingProfile;
        #endregion Public Properties
    }

}
