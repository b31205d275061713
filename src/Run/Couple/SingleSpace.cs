/*
 * Tracks whether the single villager in DatingSpace's slot has been submitted for dating.
 * Submitting refuses a repeat or an empty slot. It then forces the meeting space to target the
 * first sex and rerun its town search, even when that index is already targeted, before raising
 * OnSubmittedChanged.
 */
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Slot;
using TPLib;
using TPLib.Log;

namespace Kingdom.Run.Couple
{
    public class SingleSpace
    {
        public bool IsSingleVillagerSubmitted { get; private set; }
        public VillagerSlot SingleVillagerSlot => TPSingleton<TownManager>.Instance.DatingOwner.DatingSpace.SingleVillagerSlot;

        public event System.Action OnSubmittedChanged = () => { };

        public void SubmitSingleVillager()
        {
            if (IsSingleVillagerSubmitted)
            {
                TPSingleton<TownManager>.Instance.DatingOwner.LogError("It should not be possible to submit villager when one is already submitted.");
                return;
            }

            if (SingleVillagerSlot.Villager == null)
            {
                TPSingleton<TownManager>.Instance.DatingOwner.LogError("It should not be possible to submit a null single villager.");
                return;
            }

            IsSingleVillagerSubmitted = true;
            TPSingleton<TownManager>.Instance.DatingOwner.MeetingSpace.ChangeTargetedSex(0, true);
            OnSubmittedChanged();
        }

        /// <summary>
        /// Clears the flag without any checks and raises the event even if nothing was submitted.
        /// </summary>
        public void UnSubmitVillager()
        {
            IsSingleVillagerSubmitted = false;
            OnSubmittedChanged();
        }
    }
}
