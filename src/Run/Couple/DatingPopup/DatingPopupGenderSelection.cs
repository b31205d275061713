/*
 * Drives the sex-selection panel of the dating popup. The arrow buttons step MeetingSpace's
 * targeted sex index. Three affinity groups show the previous, current and next available sexes,
 * wrapping around at both ends. The groups also take the identity of the villager in the dating
 * space's single slot whenever that villager or the submission changes. Start subscribes to the
 * meeting and dating space events, and OnDestroy unsubscribes with existence guards for teardown.
 */
using Kingdom.Application.Generic.Feedback;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Affinity;
using Kingdom.Run.Villager.Affinity.Display;
using Sirenix.OdinInspector;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Couple.DatingPopup
{
    public class DatingPopupGenderSelection : SerializedMonoBehaviour
    {
        /// <summary>
        /// Holds three groups, in order: previous, current and next sex.
        /// </summary>
        [SerializeField] SexAffinitiesGroup[] affinitiesGroups = new SexAffinitiesGroup[3];
        [SerializeField] WarningBubbleDisplayer warningBubbleDisplayer;

        /// <summary>
        /// Passes the raw index + 1; any wrapping or clamping is left to ChangeTargetedSex.
        /// </summary>
        public void OnNextSexClick()
        {
            MeetingSpace.Instance.ChangeTargetedSex(MeetingSpace.Instance.TargetedSexIndex + 1, false);
        }

        public void OnPreviousSexClick()
        {
            MeetingSpace.Instance.ChangeTargetedSex(MeetingSpace.Instance.TargetedSexIndex - 1, false);
        }

        /// <summary>
        /// The warning appears only when a search that does not target neighbours fails.
        /// </summary>
        public void OnStartMeetingClick(bool isTargetingNeighbours)
        {
            if (!MeetingSpace.Instance.TryChangeTargetAndSearch(isTargetingNeighbours, false) && !isTargetingNeighbours)
                warningBubbleDisplayer?.ShowWarning(null);
        }

        void RefreshOnSelectedSexChanged()
        {
            if( !MeetingSpace.Exist() )
                return;

            // Wrap-around example with three sexes: at index 0 the groups show sexes 2, 0 and 1;
            // at index 2 they show 1, 2 and 0.
            affinitiesGroups[0].LinkedSex = MeetingSpace.Instance.AvailableSexes[MeetingSpace.Instance.TargetedSexIndex - 1 >= 0 ? MeetingSpace.Instance.TargetedSexIndex - 1 : MeetingSpace.Instance.AvailableSexes.Length - 1];
            affinitiesGroups[1].LinkedSex = MeetingSpace.Instance.AvailableSexes[MeetingSpace.Instance.TargetedSexIndex];
            affinitiesGroups[2].LinkedSex = MeetingSpace.Instance.AvailableSexes[MeetingSpace.Instance.TargetedSexIndex + 1 < MeetingSpace.Instance.AvailableSexes.Length ? MeetingSpace.Instance.TargetedSexIndex + 1 : 0];

            // Refreshes one group per available sex, so AvailableSexes may not hold more entries
            // than affinitiesGroups.
            for (int i = 0; i < MeetingSpace.Instance.AvailableSexes.Length; i++)
            {
                affinitiesGroups[i].Refresh();
            }
        }

        void RefreshOnSubmittedChanged()
        {
            // If there is no dating space, null is passed, which clears the identity of every
            // group.
            RefreshOnVillagerChanged(DatingSpace.Instance?.SingleVillagerSlot.Villager);
        }

        /// <summary>
        /// A null villager passes a null identity to each group.
        /// </summary>
        void RefreshOnVillagerChanged(Villager.Villager newVillager = null )
        {
            for (int i = 0; i < affinitiesGroups.Length; i++)
            {
                affinitiesGroups[i].ChangeIdentity(newVillager?.Identity);
            }
        }

        void OnDestroy()
        {
            if(MeetingSpace.Exist() )
                MeetingSpace.Instance.OnTargetedSexChanged -= RefreshOnSelectedSexChanged;

            if (DatingSpace.Exist())
            {
                DatingSpace.Instance.SingleVillagerSlot.OnVillagerChanged -= RefreshOnVillagerChanged;
                DatingSpace.Instance.SingleSpace.OnSubmittedChanged -= RefreshOnSubmittedChanged;
            }
        }

        void Start()
        {
            MeetingSpace.Instance.OnTargetedSexChanged += RefreshOnSelectedSexChanged;

            DatingSpace.Instance.SingleVillagerSlot.OnVillagerChanged += RefreshOnVillagerChanged;
            DatingSpace.Instance.SingleSpace.OnSubmittedChanged += RefreshOnSubmittedChanged;
        }
    }
}
