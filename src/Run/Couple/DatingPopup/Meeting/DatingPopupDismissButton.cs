/*
 * Drives the button that dismisses the current dating profile for one linked villager, and shows
 * whether that dismissal is free or paid. ChangeVillager moves the subscriptions on the villager's
 * nope resource and nope-paid count from the old villager to the new one, so either change re-runs
 * Refresh. Refresh enables the button from MeetingSpace.CanDismiss, swaps the icon sprite, shows
 * the free-nope canvas and rewrites its text. A click asks MeetingSpace to dismiss the profile,
 * and raises OnResourceChanged with the spent amount only when the dismissal succeeded and was
 * paid.
 */
using System;
using Framework.UI;
using Kingdom.Run.Resource;
using Kingdom.Run.Resource.Display;
using Kingdom.Run.Resource.Display.ResourceDisplays.Interfaces;
using Kingdom.Run.Villager;
using TPLib;
using TPLib.Localization;
using UnityEngine;
using TMPro;

namespace Kingdom.Run.Couple.DatingPopup.Meeting
{
    // Dating Popup Dismiss Button aka the Nope button
    public class DatingPopupDismissButton : ButtonCostDisplay, IChangeResourceDisplay
    {
        #region Public Methods

        public void ChangeVillager(Villager.Villager newVillager)
        {
            // Re-linking the same villager would subscribe Refresh twice, so it is skipped; this
            // also means no Refresh happens here, and callers refresh on their own.
            if (newVillager == LinkedVillager)
            {
                return;
            }

            if (LinkedVillager != null)
            {
                // The old villager must be released first, or its resource changes would keep
                // refreshing a button that no longer shows it.
                LinkedVillager.ResourcesOwner.GetResourceById(MeetingSpace.Instance.RefNopeResource.Id).OnResourceChanged -= Refresh;
                LinkedVillager.DatingProfile.OnNopePaidCountChanged -= Refresh;
            }

            if (newVillager != null)
            {
                newVillager.ResourcesOwner.GetResourceById(MeetingSpace.Instance.RefNopeResource.Id).OnResourceChanged += Refresh;
                newVillager.DatingProfile.OnNopePaidCountChanged += Refresh;
            }

            // With no villager the cost is cleared, so no price is shown.
            ChangeCost(newVillager != null ? MeetingSpace.Instance.ResourceDatingNopeCost : null);
            LinkedVillager = newVillager;
        }

        public event Action<ResourceAmount[]> OnResourceChanged = (_) => { };
        
        // Placed on the button
        public void OnDismissButtonClick()
        {
            // The price is read before TryToDismiss, so it reflects the nope resource at click
            // time rather than whatever the dismissal leaves. For example, with no free nope and a
            // cost of 3, amount is 3; with a free nope it is 0.
            var amount = HasFreeNope ? 0 : MeetingSpace.Instance.ResourceDatingNopeCost.Amount;

            if (MeetingSpace.Instance.TryToDismiss(false, true))
            {
                // Free dismissals raise no event; a paid one with cost 3 sends a single
                // ResourceAmount of -3.
                if (amount > 0)
                {
                    OnResourceChanged.Invoke(new[] { new ResourceAmount(MeetingSpace.Instance.ResourceDatingNopeCost.Resource, -amount) });
                }
            }
        }

        public override void Refresh()
        {
            if(!MeetingSpace.Exist() || IsNullOrEmpty())
            {
                return;
            }
            
            base.Refresh();
            if(!CanRefresh)
            {
                return;
            }

            // Only a BetterButton has its interactability set from CanDismiss; the icon below
            // follows whatever state CostButton ends up in.
            BetterButton betterButton = (CostButton as BetterButton);
            if (betterButton != null)
            {
                betterButton.Interactable = MeetingSpace.Instance.CanDismiss();
            }
            
            buttonIcon.SetInteractableSprite(CostButton.interactable);

            freeNopeCanvas.enabled = HasFreeNope;
            RefreshText();
        }
        #endregion Public Methods

        #region Private Fields

        [SerializeField] private DataColor freeNopePayColor;
        
        [SerializeField] private ImageSpriteSwapper buttonIcon;

        [SerializeField] private Canvas freeNopeCanvas;
        [SerializeField] private TextMeshProUGUI freeNopeText;

        #endregion Private Fields

        #region Public Properties
        public Villager.Villager LinkedVillager { get; private set; }

        #endregion Public Properties

        #region Private Properties

        /// <summary>
        /// With a free nope available, the cost text is opened with a rich-text colour tag built
        /// from freeNopePayColor as an RGBA hex string.
        /// </summary>
        protected override string TextColorString => !HasFreeNope ? base.TextColorString : $"<color=#{ColorUtility.ToHtmlStringRGBA(freeNopePayColor._Color)}>";
        /// <summary>
        /// A nope is free when the linked villager's nope resource holds more than zero.
        /// </summary>
        bool HasFreeNope => LinkedVillager != null && MeetingSpace.Exist() && LinkedVillager.ResourcesOwner.GetResourceById(MeetingSpace.Instance.RefNopeResource.Id).CurrentValue > 0;
        #endregion Private Properties

        #region Private Methods
        private void Awake()
        {
            Localizer.onLocalize += RefreshText;
        }
        private void OnDestroy()
        {
            Localizer.onLocalize -= RefreshText;
            if (LinkedVillager != null && MeetingSpace.Exist())
            {
                LinkedVillager.ResourcesOwner.GetResourceById(MeetingSpace.Instance.RefNopeResource.Id).OnResourceChanged -= Refresh;
                LinkedVillager.DatingProfile.OnNopePaidCountChanged -= Refresh;
            }
        }
        private void RefreshText()
        {
            // Text is only written while a free nope exists; otherwise Refresh has already hidden
            // the canvas that holds it.
            if (!MeetingSpace.Exist() || !HasFreeNope)
            {
                return;
            }

            freeNopeText.text = Localizer.Format("DatingPopup_Meeting_FreeNopesValue", LinkedVillager.ResourcesOwner.GetResourceById(MeetingSpace.Instance.RefNopeResource.Id).CurrentValue);
        }
        #endregion Private Methods
    }
}
