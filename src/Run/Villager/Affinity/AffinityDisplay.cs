namespace Kingdom.Run.Villager.Affinity
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;
    using TPLib;
    using TPLib.Localization;
    using TPLib.UI.Tooltips;
    using TMPro;
    using Kingdom.Application.Generic;
    using Kingdom.Application.Localisation;
    using Kingdom.Run.Resource;
    using Kingdom.Run.Resource.Display.ResourceDisplays.Interfaces;
    using Kingdom.Run.Town;

    /// <summary>
    /// Display an affinity inside a <seealso cref="AffinitiesPanel"/>.
    /// </summary>
    public class AffinityDisplay : DynamicLocalizedMonoBehaviour, IChangeResourceDisplay, IUnlockableDisplay
    {
        #region Serialized fields

        /// <summary>
        /// Text receiving the localization of the affinity.
        /// </summary>
        [SerializeField] private TextMeshProUGUI affinityText = default;

        /// <summary>
        /// Affinity background.
        /// </summary>
        [SerializeField] private Image affinityBG;

        /// <summary>
        /// Background when not unlock yet.
        /// </summary>
        [SerializeField] private Sprite unlockBGSprite;

        /// <summary>
        /// Background when both villager have the topic.
        /// </summary>
        [SerializeField] private Sprite matchingBGSprite;

        /// <summary>
        /// Background when the topics differ.
        /// </summary>
        [SerializeField] private Sprite disagreementBGSprite;
        /// <summary>
        /// This button is only ever made non-interactable here; nothing in this class turns it on
        /// again.
        /// </summary>
        [SerializeField] private Button unlockButton;

        #endregion Serialized fields

        /// <summary>
        /// Does this display show an affinity or avoidance?
        /// </summary>
        public bool Like { get; set; }

        /// <summary>
        /// Linked topic of this display.
        /// </summary>
        public Topic.Topic LinkedTopic { get; private set; }

        /// <summary>
        /// Other reference villager.
        /// </summary>
        public Villager OtherVillager { get; set; }

        /// <summary>
        /// Setting the topic does not redraw anything; Refresh has to be called afterwards.
        /// </summary>
        public void ChangeTopic(Topic.Topic newTopic)
        {
            if (newTopic == LinkedTopic) { return; }

            LinkedTopic = newTopic;
        }

        public void OnAffinityClick()
        {
        }

        #region Refreshing

        /// <summary>
        /// This is also subscribed to the dating owner's OnShowDebugChanged, so it can run outside
        /// the panel's refresh.
        /// </summary>
        public void Refresh()
        {
            // Set background sprite
            if (affinityBG != null)
            {
                // The other villager has not been initialized yet.
                if (OtherVillager == null)
                {
                    affinityBG.sprite = unlockBGSprite;
                }
                else
                {
                    // LinkedTopic and its TopicsOwner must be non-null once OtherVillager is set,
                    // because neither is checked here.
                    switch (LinkedTopic.TopicsOwner.GetOtherVillagerTopicOpinion(OtherVillager, LinkedTopic))
                    {
                        case Topic.Topic.TopicOpinion.Same: // Mutual same interest.
                            affinityBG.sprite = matchingBGSprite;
                            break;
                        case Topic.Topic.TopicOpinion.Different: // Mutual different interest.
                            affinityBG.sprite = disagreementBGSprite;
                            break;
                        // NoOpinion and a one-sided interest both show the locked background, so
                        // the player cannot tell them apart.
                        case Topic.Topic.TopicOpinion.NoOpinion: // The other villager has not unlock yet this specific topic.
                        case Topic.Topic.TopicOpinion.NotMutualButMatchesConditions: // Only current villager care about this topic.
                            affinityBG.sprite = unlockBGSprite;
                            // Any other opinion value has no case here and leaves the previous
                            // sprite in place.
                            break;
                    }
                }

                if (unlockButton != null)
                {
                    unlockButton.interactable = false;
                }

                // This stops the background from catching pointer events, so clicks go through to
                // what lies behind it.
                affinityBG.raycastTarget = false;
            }

            // Update displayed text.
            RefreshText();
        }

        /// <summary>
        /// Refresh this display because its now unlocked.
        /// </summary>
        protected virtual void RefreshOnUnlock()
        {
            // Refresh the display.
            Refresh();

            // Send an event that this display has been unlocked.
            OnUnlocked();
        }

        /// <summary>
        /// With no topic linked the previous text stays on screen.
        /// </summary>
        protected override void RefreshText()
        {
            if (LinkedTopic != null)
            {
                affinityText.text = "<b>" + Localizer.Get(LinkedTopic.NameLocaKey) + "</b>";
            }
        }

        #endregion Refreshing

        #region Events

        /// <summary>
        /// Triggered when the resource has changed. Provide a list of the resources impacted by the cost
        /// and if each one of it was payable or not.
        /// </summary>
        public event Action<ResourceAmount[]> OnResourceChanged = (_) => { };

        /// <summary>
        /// Triggered when a unlock cost payment tried has succeded or failed.
        /// When the player try to unlock, we make a check to see if he can pay the unlock cost.
        /// Then, if he does, this event is triggered to inform that the unlock attempt has been a success
        /// and then <seealso cref="OnUnlocked"/> will be triggered.
        /// </summary>
        public event Action<bool> OnTryUnlockSucceed = (_) => { };

        /// <summary>
        /// Triggered when the ressource display has been effectively unlocked.
        /// Usually, this event follows a <seealso cref="OnTryUnlockSucceed"/>.
        /// </summary>
        public event Action OnUnlocked = () => { };

        #endregion Events

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Exist is checked first because on teardown the town manager may already be gone, and
            // Instance would then fail.
            if (TPSingleton<TownManager>.Exist())
            {
                TPSingleton<TownManager>.Instance.DatingOwner.OnShowDebugChanged -= Refresh;
            }
        }

        /// <summary>
        /// Called on the instantiation of this object.
        /// </summary>
        private void Start()
        {
            // Start assumes the town manager exists; the subscription is matched by the removal in
            // OnDestroy.
            TPSingleton<TownManager>.Instance.DatingOwner.OnShowDebugChanged += Refresh;
        }
    }
}
