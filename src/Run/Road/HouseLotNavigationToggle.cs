/*
 * Drives one navigation toggle for a house lot. It mirrors the lot's unlock state and per-house
 * occupancy in sprites, sends the road camera to its lot when switched on, and supplies the
 * tooltip's title, description and per-house detail text. ChangeLinkedHouseLotWorld moves the lot
 * event subscriptions from the old lot to the new one and refreshes at once. Init must run so
 * camera focus changes keep the toggle's on state in sync. OnDestroy unhooks both, partly by
 * unlinking.
 */
namespace Kingdom.Run.Road
{
    using System.Collections.Generic;

    using UnityEngine;
    using TPLib;
    using UnityEngine.UI;
    using TPLib.UI.Tooltips;
    using Kingdom.Run.House;
    using TPLib.Localization;
    using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;

    public class HouseLotNavigationToggle : MonoBehaviour, TPLib.UI.Tooltips.TooltipClassInterface.ITooltipTitleClient, TPLib.UI.Tooltips.TooltipClassInterface.ITooltipClient, ITooltipDescriptionClient, ITooltipComputationClient
    {
        /// <summary>
        /// Starts with an empty handler so it can be invoked with no subscribers.
        /// </summary>
        public event System.Action OnRefreshTooltip = () => { };
        public HouseLotWorld LinkedHouseLotWorld {get; private set; }

        #region #FIELDS_SECTION ▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂

        [Header("Settings")]
        [SerializeField] [Range(0f, 1f)] private float disableCanvasAlpha = .4f;
        
        [Header("Links")]
        [SerializeField] private Toggle navigationToggle = null;
        [SerializeField] private CanvasGroup toggleCanvasGroup = null;
        [SerializeField] private Image[] housesFeedback = null;
        [SerializeField] private Sprite notBuiltHouseSprite = null;
        [SerializeField] private Sprite emptyHouseSprite = null;
        [SerializeField] private Sprite fullHouseSprite = null;
        [SerializeField] private TPGenericTooltipDisplayer tooltipDisplayer = null;

        #endregion
        #region #METHODS_SECTION ▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂

        public void ChangeLinkedHouseLotWorld(HouseLotWorld newHouseLotWorld)
        {
            // Relinking the same lot returns early, so its handlers are never added twice.
            if (newHouseLotWorld == LinkedHouseLotWorld) return;
            if (LinkedHouseLotWorld != null)
            {
                LinkedHouseLotWorld.LinkedHouseLot.OnOneHouseChanged -= this.RefreshHousesFeedback;
                LinkedHouseLotWorld.LinkedHouseLot.OnHouseLotUnlocked -= this.RefreshOnHouseLotUnlocked;
                LinkedHouseLotWorld.LinkedHouseLot.OnNewHouseBought -= this.RefreshHousesFeedback;
            }
            if (newHouseLotWorld != null)
            {
                newHouseLotWorld.LinkedHouseLot.OnOneHouseChanged += this.RefreshHousesFeedback;
                newHouseLotWorld.LinkedHouseLot.OnHouseLotUnlocked += this.RefreshOnHouseLotUnlocked;
                newHouseLotWorld.LinkedHouseLot.OnNewHouseBought += this.RefreshHousesFeedback;
            }
            LinkedHouseLotWorld = newHouseLotWorld;

            // A null lot leaves the toggle unlinked and skips these refreshes.
            if (LinkedHouseLotWorld == null) return;
            this.RefreshOnHouseLotUnlocked();
            this.RefreshHousesFeedback();
        }

        public void Init()
        {
            RoadView.Instance.RoadCamera.OnFocusedLotChanged += this.RefreshOnOnFocusedLotChanged;
            // Registers this toggle as the tooltip client that provides the title, description and
            // computation texts below.
            tooltipDisplayer?.SetTooltipClient(client: this, allowEvenIfEmpty: true);
        }

        public void OnToggleValueChanged(bool isOn)
        {
            // Unlinked toggles ignore clicks. Switching off does nothing; only switching on moves
            // the camera.
            if (LinkedHouseLotWorld?.LinkedHouseLot == null) return;

            if (isOn)
                RoadView.Instance.RoadCamera.GoToHouseLot(LinkedHouseLotWorld, false);
        }

        #endregion
        #region #CALLBACKS ▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂

        private void RefreshOnOnFocusedLotChanged()
        {
            // SetIsOnWithoutNotify updates the visual without raising OnToggleValueChanged, so a
            // focus change made by the camera does not send the camera to the lot again.
            this.navigationToggle.SetIsOnWithoutNotify(RoadView.Instance.RoadWorld.GetHouseLotWorldIndex(LinkedHouseLotWorld) == RoadView.Instance.RoadCamera.CurrentLotIndex);
        }

        private void RefreshOnHouseLotUnlocked()
        {
            // The toggle is activated once its lot unlocks but is never deactivated here.
            if (!this.gameObject.activeSelf && LinkedHouseLotWorld.LinkedHouseLot.IsUnlocked) this.gameObject.SetActive(true);

            this.navigationToggle.interactable = LinkedHouseLotWorld.LinkedHouseLot.IsUnlocked;
            this.toggleCanvasGroup.alpha = LinkedHouseLotWorld.LinkedHouseLot.IsUnlocked ? 1f : this.disableCanvasAlpha;
        }

        private void RefreshHousesFeedback()
        {
            // For each slot: a locked lot or no house at that index shows not built, a house with
            // a family shows full, and any other house shows empty. For example, 4 slots on an
            // unlocked lot with 2 houses, where the first houses a family, give full, empty, not
            // built, not built.
            for (int i = 0; i < this.housesFeedback.Length; i++)
            {
                if (!LinkedHouseLotWorld.LinkedHouseLot.IsUnlocked || LinkedHouseLotWorld.LinkedHouseLot.Houses.Count <= i) this.housesFeedback[i].sprite = this.notBuiltHouseSprite;
                else this.housesFeedback[i].sprite = LinkedHouseLotWorld.LinkedHouseLot.Houses[i].Family != null ? this.fullHouseSprite : this.emptyHouseSprite;
            }
        }

        #endregion
        #region #UNITY ▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂

        private void OnDestroy()
        {
            if (RoadView.Exist()) RoadView.Instance.RoadCamera.OnFocusedLotChanged -= this.RefreshOnOnFocusedLotChanged;
            // Linking to null unsubscribes from the current lot's events.
            this.ChangeLinkedHouseLotWorld(null);
        }

        #endregion

        #region #ITOOLTIP_CLIENT

        public bool CanDisplayTooltip()
        {
            return true;
        }

        public ImportanceString[] GetComputationDetailsTooltipTexts()
        {
            // A locked lot gives no detail lines.
            if (!this.LinkedHouseLotWorld.LinkedHouseLot.IsUnlocked) return null;
            List<ImportanceString> tempList = new List<ImportanceString>();
            // Always lists four houses as pairs of title (importance 0) and description
            // (importance 1), so eight entries. Slots with no house pass null to
            // GetHouseDescription.
            for (int i = 0; i < 4; i++)
            {
                // House Number
                tempList.Add(new ImportanceString(Localizer.Format("RoadHUD_HouseLot_Tooltip_Computation_Title", i + 1), 0));
                // Contribution by house
                tempList.Add(new ImportanceString(House.GetHouseDescription(i < this.LinkedHouseLotWorld.LinkedHouseLot.Houses.Count ? this.LinkedHouseLotWorld.LinkedHouseLot.Houses[i] : null), 1));
            }
            return tempList.ToArray();
        }

        public Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces.StringCanDisplayTrait GetDescriptionTooltipText()
        {
            return this.LinkedHouseLotWorld.LinkedHouseLot.IsUnlocked ? Localizer.Get("RoadHUD_HouseLot_Tooltip_Description") : Localizer.Get("RoadHUD_HouseLot_Locked_Tooltip_Description");
        }

        public string GetTitleTooltipText()
        {
            // Uses the lot's position in the road plus one, so the first lot is titled 1.
            return Localizer.Format("RoadHUD_HouseLot_Tooltip_Title", RoadView.Instance.RoadWorld.GetHouseLotWorldIndex(LinkedHouseLotWorld) + 1);
        }
        #endregion
    }
}
