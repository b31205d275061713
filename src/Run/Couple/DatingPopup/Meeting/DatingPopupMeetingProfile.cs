/*
 * Shows the suitor currently proposed to the single villager and lets the player move between
 * profiles, match the two villagers or dismiss the suitor. Start binds the slot display to the
 * dating-profile slot and subscribes to three kinds of change. A new dismissed or found profile
 * rebuilds every panel, a new single villager re-links the dismiss button, and a changed target
 * sex updates the sex sprites. Show and Hide link or release the dismiss button's villager. The
 * click handlers only forward to MeetingSpace, and do nothing when it is absent.
 */
using Framework.UI;
using Kingdom.Application.Localisation;
using Kingdom.Application.Localisation.TextFormatting;
using Kingdom.Run.Stat.Display;
using Kingdom.Run.Villager.Identity.Display;
using Kingdom.Run.Villager.Slot;
using Kingdom.Run.Villager.Topic.Display;
using Kingdom.Run.Villager.Trait.Display;
using Kingdom.Run.Villager.VillagerPopup;
using Sirenix.OdinInspector;
using TMPro;
using TPLib;
using TPLib.Localization;
using UnityEngine;

namespace Kingdom.Run.Couple.DatingPopup.Meeting
{
    public class DatingPopupMeetingProfile : SerializedMonoBehaviour
    {
        #region Public Methods
        
        public void Hide()
        {
            datingProfileSlotDisplay.Hide();
            // Passing null makes the dismiss button drop its subscriptions on the previous single
            // villager.
            dismissButton.ChangeVillager(null);
        }

        // Placed on the navigation buttons
        public void OnGoToNextProfileClick()
        {
            MeetingSpace.Instance?.TryToChangeProfile(false);
        }
        
        // Placed on the navigation buttons
        public void OnGoToPreviousProfileClick()
        {
            MeetingSpace.Instance?.TryToChangeProfile(true);
        }

        // Placed on the match villagers button (all of them can be, technically)
        public void OnMatchVillagersClick()
        {
            MeetingSpace.Instance?.MatchVillagers();
        }
        
        public void Show()
        {
            datingProfileSlotDisplay.Show();
            // ChangeVillager returns early when the villager is unchanged, so the explicit Refresh
            // is needed for the button to update on every Show.
            dismissButton.ChangeVillager(DatingSpace.Instance.SingleVillagerSlot.Villager);
            dismissButton.Refresh();

            // Browsing needs at least two datable villagers; with exactly one, both arrows are
            // disabled.
            lakeburgNextVillagerButton.Interactable = MeetingSpace.Instance.DatableVillagersNb > 1;
            lakeburgPreviousVillagerButton.Interactable = MeetingSpace.Instance.DatableVillagersNb > 1;
        }
        #endregion Public Methods

        #region Private Fields
        
        [SerializeField] private VillagerSlotDisplay datingProfileSlotDisplay;

        [SerializeField] private SexSpritesDisplay sexSpritesDisplay;
        
        [SerializeField] private TextMeshProUGUI pickupLineText;

        [SerializeField] private Canvas townCanvas;
        [SerializeField] private Canvas neighbourCanvas;

        [SerializeField] private TopicsPanel likePanel;
        [SerializeField] private TopicsPanel unlikePanel;

        [SerializeField] private StatDisplay statsPanel;
        [SerializeField] private TraitsPanel villagerPopupTraitsPanel;
        [SerializeField] private TraitsGroupDisplay villagerPersonalityTraitsGroup;
        [SerializeField] private TraitsGroupDisplay villagerCongenitalTraitsGroup;
        [SerializeField] private TraitsGroupDisplay villagerAspirationTraitsGroup;
        
        [SerializeField] private DatingPopupWorkAbilitiesPanel workAbilitiesPanel;
        
        [SerializeField] private DatingPopupDismissButton dismissButton;
        
        [SerializeField] private CoupleAffinityDisplay coupleAffinityDisplay;

        [SerializeField] private Canvas profileNavigationNeighbourCanvas;
        [SerializeField] private Canvas profileNavigationTownCanvas;
        [SerializeField] private BetterButton lakeburgNextVillagerButton;
        [SerializeField] private BetterButton lakeburgPreviousVillagerButton;

        #endregion Private Fields
        #region Private Methods
        
        private void Start()
        {
            // If either space is missing, nothing is bound or subscribed; the Exist checks in
            // OnDestroy keep the matching unsubscribes harmless.
            if (!DatingSpace.Exist() || !MeetingSpace.Exist())
            {
                return;
            }

            datingProfileSlotDisplay.ChangeVillagerSlot(DatingSpace.Instance.DatingProfileVillagerSlot);
            datingProfileSlotDisplay.Refresh();

            // The dismiss button belongs to the single villager, whose resources pay for
            // dismissals, so it follows that slot.
            DatingSpace.Instance.SingleVillagerSlot.OnVillagerChanged += RefreshOnNewSingleVillager;

            MeetingSpace.Instance.OnDismissedProfile += RefreshOnNewProfile;
            // Both a dismissal and a finished search bring in a new current profile, and each
            // needs the same full rebuild.
            MeetingSpace.Instance.OnProfilesSearchFinished += RefreshOnNewProfile;

            MeetingSpace.Instance.OnTargetedSexChanged += RefreshOnTargetedSexChanged;
        }

        private void Awake()
        {
            // Subscribed in Awake, so the pickup line is re-localized even before Start has run.
            Localizer.onLocalize += RefreshText;
        }
        private void OnDestroy()
        {
            Localizer.onLocalize -= RefreshText;
            if(DatingSpace.Exist())
            {
                DatingSpace.Instance.SingleVillagerSlot.OnVillagerChanged -= RefreshOnNewSingleVillager;
            }
            if(MeetingSpace.Exist())
            {
                MeetingSpace.Instance.OnDismissedProfile -= RefreshOnNewProfile;
                MeetingSpace.Instance.OnProfilesSearchFinished -= RefreshOnNewProfile;

                MeetingSpace.Instance.OnTargetedSexChanged -= RefreshOnTargetedSexChanged;
            }
        }

        private void RefreshText()
        {
            // Without a current profile there is no pickup line key to format.
            if(MeetingSpace.Instance?.CurrentProfile == null)
            {
                return;
            }
            
            // The localized pickup line is formatted with the single villager and the suitor as
            // its two villager arguments.
            pickupLineText.text = TextFormattingManager.Instance.Format(Localizer.Get(MeetingSpace.Instance.CurrentProfile.PickupLineLocaKey), DatingSpace.Instance?.SingleVillagerSlot.Villager, MeetingSpace.Instance.CurrentProfile.LinkedVillager);
        }

        private void RefreshOnNewProfile()
        {
            if(!DatingSpace.Exist())
            {
                return;
            }

            // A missing profile villager counts as not in town, so the neighbour canvases show in
            // that case.
            bool isInTown = DatingSpace.Instance.DatingProfileVillagerSlot.Villager != null && DatingSpace.Instance.DatingProfileVillagerSlot.Villager.IsInTown;
            townCanvas.enabled = isInTown;
            neighbourCanvas.enabled = !isInTown;
            profileNavigationTownCanvas.enabled = isInTown;
            profileNavigationNeighbourCanvas.enabled = !isInTown;

            // Each topics panel compares the profile villager's topics with the single villager's
            // topics.
            likePanel.ChangeTopics(DatingSpace.Instance.DatingProfileVillagerSlot.Villager?.TopicsOwner, DatingSpace.Instance.SingleVillagerSlot.Villager.TopicsOwner);
            likePanel.Refresh();

            unlikePanel.ChangeTopics(DatingSpace.Instance.DatingProfileVillagerSlot.Villager?.TopicsOwner, DatingSpace.Instance.SingleVillagerSlot.Villager.TopicsOwner);
            unlikePanel.Refresh();

            // These trait displays are null-conditional, so each may be left unassigned in the
            // inspector.
            villagerPopupTraitsPanel?.ChangeTraitsOwner(DatingSpace.Instance.DatingProfileVillagerSlot.Villager?.TraitsOwner);
            villagerPopupTraitsPanel?.Refresh();
            
            villagerPersonalityTraitsGroup?.ChangeVillager(DatingSpace.Instance.DatingProfileVillagerSlot.Villager);
            villagerPersonalityTraitsGroup?.Refresh();
            villagerCongenitalTraitsGroup?.ChangeVillager(DatingSpace.Instance.DatingProfileVillagerSlot.Villager);
            villagerCongenitalTraitsGroup?.Refresh();
            villagerAspirationTraitsGroup?.ChangeVillager(DatingSpace.Instance.DatingProfileVillagerSlot.Villager);
            villagerAspirationTraitsGroup?.Refresh();

            statsPanel.ChangeLinkedStat(DatingSpace.Instance.DatingProfileVillagerSlot.Villager?.StatsOwner);
            statsPanel.Refresh();

            workAbilitiesPanel.ChangeVillager(DatingSpace.Instance.DatingProfileVillagerSlot.Villager);
            workAbilitiesPanel.Refresh();
            
            // Affinity is computed for the pair of the single villager and the profile villager.
            coupleAffinityDisplay.ChangeCouple(DatingSpace.Instance.SingleVillagerSlot.Villager, DatingSpace.Instance.DatingProfileVillagerSlot.Villager);
            coupleAffinityDisplay.Refresh();

            // The pickup line is rewritten last, from the new current profile.
            RefreshText();
        }
        /// <summary>
        /// Re-links the dismiss button to the new single villager and refreshes it, since
        /// ChangeVillager does not refresh by itself.
        /// </summary>
        private void RefreshOnNewSingleVillager(Villager.Villager newVillager)
        {
            dismissButton.ChangeVillager(newVillager);
            dismissButton.Refresh();
        }

        private void RefreshOnTargetedSexChanged()
        {
            if (!MeetingSpace.Exist() || sexSpritesDisplay == null)
            {
                return;
            }
            // TargetedSexIndex selects the entry in AvailableSexes that is being searched for.
            sexSpritesDisplay.ChangeSearchingSex(MeetingSpace.Instance.AvailableSexes[MeetingSpace.Instance.TargetedSexIndex]);
            sexSpritesDisplay.Refresh();
        }
        #endregion Private Methods
    }
}
