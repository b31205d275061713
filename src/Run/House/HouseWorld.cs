/*
 * Drives the in-world sprite of one house. It follows the House it is given and, through that
 * house's current family, toggles the closed-house sprite, the chimney smoke, the owner name label
 * and a status icon that shows when the house is empty or the married couple is at risk.
 * ChangeHouse hooks the house's family-change event into RefreshFamily, and RefreshFamily hooks
 * the family and couple events that refresh the tooltip. Hovering hides the status icon and shows
 * the tooltip, leaving restores both, and clicking opens the shared house popup. While a building
 * animation plays, click and hover handling is skipped.
 */
using System;
using DG.Tweening;
using FMODUnity;
using Framework;
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Sound;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Run.Family;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Slot;
using Kingdom.Run.Villager.Trait;
using TPLib;
using TPLib.Localization;
using TPLib.UI;
using TPLib.UI.Tooltips;
using TPLib.UI.Tooltips.TooltipClassInterface;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Sequence = DG.Tweening.Sequence;

namespace Kingdom.Run.House
{
    public class HouseWorld : Application.Generic.WorldClickable.WorldClickable, ITooltipDuoHeaderClient, ITooltipDuoPortraitsClient, ITooltipSlotsRecapClient
    {
        [SerializeField] private SpriteRenderer closeHouseRenderer = null;
        [SerializeField] private GameObject stateFeedbackGameObject = null;
        [SerializeField] private SpriteRenderer stateFeedbackRenderer = null;
        [SerializeField] private Sprite closeFeedbackSprite = null;
        [SerializeField] private Sprite coupleInDangerFeedbackSprite = null;
        [SerializeField] private GameObject smokeParent = null;
        [SerializeField] private CanvasGroup houseWorldCanvasGroup = null;
        [SerializeField] private TMPro.TextMeshProUGUI ownerText;
        [SerializeField] private HouseBuildingAnimation houseBuildingAnimation = null;
        [SerializeField] private TPGenericTooltipDisplayer tooltipDisplayer = null;

        public House LinkedHouse { get; private set; }
        private Family.Family currentFamily;

        /// <summary>
        /// Click and hover are both refused while the pointer is over a UI element or any popup is
        /// open, so the house behind an overlay does not react.
        /// </summary>
        protected override bool CanClick => !EventSystem.current.IsPointerOverGameObject() && Application.Generic.Popup.Popup.OpenedPopup.Count == 0;

        protected override bool CanHover => !EventSystem.current.IsPointerOverGameObject() && Application.Generic.Popup.Popup.OpenedPopup.Count == 0;

        public void ChangeHouse(House newHouse)
        {
            // Returning on the same house keeps RefreshFamily from being subscribed to its family
            // event twice.
            if (newHouse == LinkedHouse) return;

            if (LinkedHouse != null)
            {
                LinkedHouse.OnFamilyChanged -= RefreshFamily;
            }

            if (newHouse != null)
            {
                newHouse.OnFamilyChanged += RefreshFamily;
                // A size-zero house during a road expansion counts as freshly built, so the build
                // animation plays; other house changes appear without it.
                if (newHouse.Size == 0 && TownManager.Instance.Road.IsBuildingANewHouse && houseBuildingAnimation != null)
                {
                    houseBuildingAnimation.LaunchAnimation();
                }
            }

            // LinkedHouse is assigned before RefreshFamily runs because RefreshText reads it to
            // build the owner name. A null house passes a null family, which shows the house as
            // closed.
            LinkedHouse = newHouse;
            RefreshFamily(LinkedHouse?.Family);
        }

        public void Refresh()
        {
            if (LinkedHouse == null) return;
            // RefreshFamily returns early when the family is unchanged, so OnMouseExit is what
            // resets the hover state, the status icon and the tooltip here.
            RefreshFamily(LinkedHouse.Family);
            OnMouseExit();
        }

        #region WORLD CLICKABLE METHODES
        protected override void OnMouseDown()
        {
            // The animation check comes first, so neither the base click handling nor the popup
            // runs mid-build.
            if (IsInBuildingAnimation()) return;

            base.OnMouseDown();

            if (CanClick)
            {
                // The popup is pointed at this house and refreshed before it opens, so it does not
                // show the previous house's data.
                UILinker.Instance.HousePopup.ChangeLiveable(LinkedHouse);
                UILinker.Instance.HousePopup.Refresh();
                UILinker.Instance.HousePopup.Open();
            }
        }

        protected override void OnMouseEnter()
        {
            if (IsInBuildingAnimation()) return;

            base.OnMouseEnter();

            if (CanHover)
            {
                // The status icon is hidden while hovering; OnMouseExit brings it back.
                stateFeedbackGameObject.SetActive(false);
                // A new pointer event built on the current event system lets the UI tooltip
                // displayer treat this world hover like a UI hover.
                tooltipDisplayer?.OnPointerEnter(new PointerEventData(EventSystem.current));
            }
        }

        protected override void OnMouseExit()
        {
            if (IsInBuildingAnimation()) return;

            base.OnMouseExit();
            // The status icon is recomputed on every exit rather than restored, so it reflects any
            // family change made while hovered.
            DisplayStateFeedback();
            tooltipDisplayer?.OnPointerExit(new PointerEventData(EventSystem.current));
        }
        #endregion

        #region UNITY METHODES
        private void Awake()
        {
            // Owner text follows language changes; the handler is removed in OnDestroy.
            Localizer.onLocalize += RefreshText;
            // No house is linked yet at this point, so with no family the owner label canvas is
            // hidden.
            DisplayOwnerText();
        }

        private void Start()
        {
            // Opening the villager or event popup forces an exit, so the tooltip and hover state
            // do not stay up under the popup.
            UILinker.Instance.VillagerPopup.OnPopupOpened += OnMouseExit;
            UILinker.Instance.EventPopup.OnPopupOpened += OnMouseExit;
            SceneLoader.Instance.OnRoadLoaded += CheckOnRoadLoaded;
            tooltipDisplayer?.SetTooltipClient(this, true);
        }

        private void OnDisable()
        {
            // Stops a running build animation when this object is disabled, for example when
            // HouseWorldGroup deactivates this size variant.
            if (houseBuildingAnimation != null) houseBuildingAnimation.TryCancelingAnimation();
        }

        private void CheckOnRoadLoaded(bool show)
        {
            // When the road is hidden while this house is hovered, the exit is forced so no
            // tooltip stays visible.
            if (IsHovered && !show) OnMouseExit();
        }
        #endregion

        #region DISPLAYING
        private void DisplayOwnerText()
        {
            // The owner label shows only when a family lives here, and its text is rebuilt only in
            // that case.
            houseWorldCanvasGroup.Display(currentFamily != null);

            if (currentFamily != null) RefreshText();
        }

        private void DisplayStateFeedback()
        {
            stateFeedbackGameObject.SetActive(MustShowStateFeedback());
            if (MustShowStateFeedback()) RefreshFeedbackRenderer();
        }
        #endregion

        #region MISC
        private bool IsInBuildingAnimation()
        {
            return houseBuildingAnimation != null && houseBuildingAnimation.IsAnimationActive;
        }

        private bool MustShowStateFeedback()
        {
            // Feedback shows for an empty house or for a couple at risk; otherwise the icon is
            // hidden.
            return currentFamily == null || currentFamily.MarriedCouple.IsAtRisk();
        }

        private void RefreshFeedbackRenderer()
        {
            // The empty case takes precedence: the closed sprite is used whenever there is no
            // family, and the danger sprite otherwise.
            stateFeedbackRenderer.sprite = currentFamily == null ? closeFeedbackSprite : coupleInDangerFeedbackSprite;
        }
        #endregion

        private void OnDestroy()
        {
            UnSubscribeEvents();
            if (LinkedHouse != null) LinkedHouse.OnFamilyChanged -= RefreshFamily;
            Localizer.onLocalize -= RefreshText;

            // The singletons are checked first because they may already be gone when this object
            // is destroyed during teardown.
            if (UILinker.Exist())
            {
                UILinker.Instance.VillagerPopup.OnPopupOpened -= OnMouseExit;
                UILinker.Instance.EventPopup.OnPopupOpened -= OnMouseExit;
            }

            if (SceneLoader.Exist()) SceneLoader.Instance.OnRoadLoaded -= CheckOnRoadLoaded;
        }

        private void RefreshFamily(Family.Family newFamily)
        {
            // Skipping an unchanged family keeps each event handler attached only once.
            if (currentFamily == newFamily) return;

            // Unsubscribing must happen while currentFamily still points at the old family, before
            // it is reassigned below.
            UnSubscribeEvents();
            if (newFamily != null)
            {
                // Couple risk changes redraw the status icon; the other four events only ask the
                // tooltip to refresh.
                newFamily.MarriedCouple.OnThisCoupleRiskCouldChanged += DisplayStateFeedback;
                newFamily.OnThisFamilyChanged += TriggerOnRefreshTooltip;
                newFamily.OnChildrenChanged += TriggerOnRefreshTooltip;
                newFamily.MarriedCouple.OnMaritalSituationChanged += TriggerOnRefreshTooltip;
                newFamily.MarriedCouple.CoupleAffection.OnAffectionChanged += TriggerOnRefreshTooltip;
            }

            closeHouseRenderer.enabled = newFamily == null;
            smokeParent.SetActive(newFamily != null);
            // currentFamily is set before the two display calls because both of them read it.
            currentFamily = newFamily;
            
            DisplayStateFeedback();
            DisplayOwnerText();
        }

        private void RefreshText()
        {
            // The GameObject is renamed to the owner name as well as the label.
            gameObject.name = House.GetHouseOwnerName(LinkedHouse);
            ownerText.text = House.GetHouseOwnerName(LinkedHouse);
        }

        private void UnSubscribeEvents()
        {
            if (currentFamily != null)
            {
                currentFamily.MarriedCouple.OnThisCoupleRiskCouldChanged -= DisplayStateFeedback;
                currentFamily.OnThisFamilyChanged -= TriggerOnRefreshTooltip;
                currentFamily.OnChildrenChanged -= TriggerOnRefreshTooltip;
                currentFamily.MarriedCouple.OnMaritalSituationChanged -= TriggerOnRefreshTooltip;
                currentFamily.MarriedCouple.CoupleAffection.OnAffectionChanged -= TriggerOnRefreshTooltip;
            }
        }

        /// <summary>
        /// The getters below read LinkedHouse.Family without null checks, so this gate must pass
        /// before they are used.
        /// </summary>
        public bool CanDisplayTooltip()
        {
            return LinkedHouse?.Family != null;
        }

        #region TOOLTIP INTERFACES
        public string GetHeaderTitle()
        {
            return LinkedHouse.Family.MarriedCouple.IsMarried() ? Localizer.Get("RoadHUD_House_Tooltip_HeaderTitle") : String.Empty;
        }

        public VillagerSlot[] GetRecapSlots()
        {
            return LinkedHouse.ChildSlots as VillagerSlot[];
        }

        public string GetHeaderValues()
        {
            // The value chain is couple affection, then affection level, then the text of
            // resources earned at that level. It is empty when the owner is not married, as is the
            // header title above.
            return LinkedHouse.Family.MarriedCouple.IsMarried() ? Couple.Affection.CoupleAffection.GetEarnedResourcesString(Couple.Affection.CoupleAffection.GetAffectionLevel(LinkedHouse.Family.MarriedCouple.CoupleAffection.GetAffection(false)), false) : String.Empty;
        }

        public Run.Villager.Villager GetPortraitsFirstVillager()
        {
            return LinkedHouse.Family.MarriedCouple.Owner;
        }

        public Run.Villager.Villager GetPortraitsSecondVillager()
        {
            // The second portrait is empty for an unmarried owner.
            return LinkedHouse.Family.MarriedCouple.IsMarried() ? LinkedHouse.Family.MarriedCouple.Partner : null;
        }

        public Sprite GetPortraitsIcon()
        {
            return TownManager.Instance.DatingOwner.CoupleAffectionSettings.GetAffectionIcon(LinkedHouse.Family.MarriedCouple);
        }

        public string GetSlotsRecapTitle()
        {
            return Localizer.Get("RoadHUD_House_Tooltip_SlotsRecapTitle");
        }

        /// <summary>
        /// Initialised to an empty delegate, so invoking it with no subscribers does not throw.
        /// </summary>
        public event Action OnRefreshTooltip = () => { };

        /// <summary>
        /// Serves as the handler for the family and couple events subscribed in RefreshFamily.
        /// </summary>
        public void TriggerOnRefreshTooltip()
        {
            OnRefreshTooltip();
        }
        #endregion
    }
}
