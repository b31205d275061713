/*
 * A UI portrait that shows a villager's rendered texture, background, name and death state, and
 * registers itself as a user of that villager's portrait renderer so the renderer's camera stays
 * on. ChangeVillager swaps the villager and its event subscriptions but does not redraw; callers
 * follow it with Refresh. Dragging copies the villager into the shared dragged portrait and drops
 * it into that portrait's TargetSlot on release. A click opens the villager popup. Hide and Show
 * drop and restore the renderer registration without changing the villager.
 */
using Kingdom.Application.Generic;
using Kingdom.Run.Family;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.VillagerPopup;
using System;
using TMPro;
using TPLib;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;


namespace Kingdom.Run.Villager.Identity.Portrait
{
    /// <summary>
    /// Events start with an empty handler, so they are invoked without a null check.
    /// </summary>
    public class VillagerPortraitPanel : Selectable, IVillagerPortraitPanelContainer, IHideable, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler
    {
        [SerializeField] private FamilyEventBubbleDisplayer familyEventBubbleDisplayer;
        [Space]
        [SerializeField] private RawImage portraitImage;
        [SerializeField] private Material portraitHoverMaterial;
        [SerializeField] private Image emptyPortraitImage;

        [Space]
        [SerializeField] private Image portraitBGImage;
        [SerializeField] private DataSpriteDictionary portraitBGSprites;
        [SerializeField] private Sprite portraitDiedBG;

        [Space]
        [SerializeField] private TextMeshProUGUI villagerNameText;
        [SerializeField] private Image nameBGImage;
        [SerializeField] private Sprite nameDefaultBG;
        [SerializeField] private Sprite nameDiedBG;

        [Header("Extras")]
        [SerializeField] private bool clickCanOpenPopup = true;
        [SerializeField] private bool canDragAndDrop = true;
        [Space]
        [SerializeField] private UnityEvent onClickEvent = new();

        private Material portraitNormalMaterial;

        [SerializeField] private bool useSmallRender = true;

        public Villager PortraitVillager { get; protected set; }

        public bool UseSmallRender => useSmallRender;
        public GameObject GameObject => frame;
        public RectTransform RectTransform => transform as RectTransform;

        public event Action<Villager> OnPortraitVillagerChanged = new(static (a) => { });
        public event Action OnRefresh = new(static () => { });

        [SerializeField] private GameObject frame;

        /// <summary>
        /// Same villager returns early, which keeps the renderer use counts from being touched
        /// twice.
        /// </summary>
        public virtual void ChangeVillager(Villager newVillager)
        {
            if (newVillager == PortraitVillager)
            {
                return;
            }

            // Death and class-change subscriptions exist only on panels with a background image,
            // since the background is what those events change.
            if (portraitBGImage != null)
            {
                if (PortraitVillager != null)
                {
                    UnsubscribeFormerVillager();
                }

                if (newVillager != null)
                {
                    SubscribeNewVillager(newVillager);
                }
            }

            // The registration moves from the old villager's renderer to the new one before
            // PortraitVillager changes; RemoveUseCount ignores a panel it does not hold.
            if (PortraitVillager != null)
            {
                PortraitVillager.Identity.Portrait.RemoveUseCount(this);
            }

            if (newVillager != null)
            {
                newVillager.Identity.Portrait.AddUseCount(this);
            }

            PortraitVillager = newVillager;

            OnPortraitVillagerChanged(PortraitVillager);
            familyEventBubbleDisplayer?.ChangeVillager(PortraitVillager);
        }

        protected virtual void SubscribeNewVillager(Villager newVillager)
        {
            newVillager.OnDied += Refresh;
            newVillager.ClassesOwner.OnCurrentClassChanged += Refresh;
        }

        protected virtual void UnsubscribeFormerVillager()
        {
            PortraitVillager.OnDied -= Refresh;
            PortraitVillager.ClassesOwner.OnCurrentClassChanged -= Refresh;
        }

        /// <summary>
        /// Keeps PortraitVillager, so Show can register the panel again later.
        /// </summary>
        public void Hide()
        {
            if (PortraitVillager != null)
            {
                PortraitVillager.Identity.Portrait.RemoveUseCount(this);
            }
        }

        /// <summary>
        /// Redraws everything from PortraitVillager; a null villager blanks the panel and names the
        /// object "Empty Portrait".
        /// </summary>
        public virtual void Refresh()
        {
            name = (PortraitVillager != null ? PortraitVillager.Id : "Empty") + " Portrait";

            if (portraitBGImage != null && PortraitVillager != null)
            {
                // A dead villager gets portraitDiedBG, and a living one gets the sprite keyed by
                // its current class Id. If neither applies, the previous sprite stays.
                if (PortraitVillager.IsDead && portraitDiedBG != null)
                {
                    portraitBGImage.sprite = portraitDiedBG;
                }
                else if (!PortraitVillager.IsDead && portraitBGSprites != null && PortraitVillager.ClassesOwner.CurrentClass != null)
                {
                    portraitBGImage.sprite = portraitBGSprites.GetSpriteById(PortraitVillager.ClassesOwner.CurrentClass.Id);
                }
            }

            if (portraitBGImage != null)
            {
                portraitBGImage.enabled = PortraitVillager != null;
            }

            if(portraitImage != null)
            {
                // useSmallRender picks which of the renderer's two textures to show, and it must
                // match the camera that AddUseCount enabled for this panel.
                portraitImage.texture = PortraitVillager != null ? (useSmallRender ? PortraitVillager.Identity.Portrait.SmallRenderedTexture : PortraitVillager.Identity.Portrait.RenderedTexture) : null;
                portraitImage.enabled = PortraitVillager != null;
            }

            if (emptyPortraitImage != null)
            {
                emptyPortraitImage.enabled = PortraitVillager == null;
            }

            if(nameBGImage != null)
            {
                nameBGImage.enabled = PortraitVillager != null;

                if (PortraitVillager != null)
                {
                    // The name background is swapped only when the matching sprite is assigned;
                    // otherwise the old sprite stays.
                    if (nameDefaultBG != null && !PortraitVillager.IsDead)
                    {
                        nameBGImage.sprite = nameDefaultBG;
                    }
                    else if (nameDiedBG != null && PortraitVillager.IsDead)
                    {
                        nameBGImage.sprite = nameDiedBG;
                    }
                }
            }

            if (villagerNameText != null)
            {
                villagerNameText.text = PortraitVillager != null ? PortraitVillager.Identity.FirstName : string.Empty;
            }

            OnRefresh?.Invoke();
        }


        #region Interface implementations
        /// <summary>
        /// Hands the villager to the shared dragged portrait; this panel keeps its own villager
        /// during the drag.
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData)
        {
            if(PortraitVillager == null || !canDragAndDrop)
            {
                return;
            }

            TPSingleton<TownManager>.Instance.VillagerOwner.Log($"Start dragging {PortraitVillager.Id}");

            // Feed dragged component
            TPSingleton<UILinker>.Instance.DraggedPortrait.ChangeVillager(PortraitVillager);
            TPSingleton<UILinker>.Instance.DraggedPortrait.Refresh();
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (PortraitVillager == null || !canDragAndDrop)
            {
                return;
            }

            // The dragged portrait is cleared before the drop attempt, so IsDragging is already
            // false while DropVillager runs.
            TPSingleton<UILinker>.Instance.DraggedPortrait.ChangeVillager(null);
            TPSingleton<UILinker>.Instance.DraggedPortrait.Refresh();

            Villager myVillager = PortraitVillager;
            TPSingleton<TownManager>.Instance.VillagerOwner.Log($"Stop dragging {myVillager.Id}");

            // Try to drop
            if(TPSingleton<UILinker>.Instance.DraggedPortrait.TargetSlot != null)
            {
                TPSingleton<TownManager>.Instance.VillagerOwner.Log($"Trying to drop {myVillager.Id} in {TPSingleton<UILinker>.Instance.DraggedPortrait.TargetSlot.gameObject.name}.");
                bool slotDropped = TPSingleton<UILinker>.Instance.DraggedPortrait.TargetSlot.DropVillager(myVillager);
                TPSingleton<TownManager>.Instance.VillagerOwner.Log($"{(slotDropped ? "Succeed" : "Failed")} to drop {myVillager.Id} in {TPSingleton<UILinker>.Instance.DraggedPortrait.TargetSlot.gameObject.name}.");
                // TargetSlot is cleared after each attempt, so a later drag does not reuse it.
                TPSingleton<UILinker>.Instance.DraggedPortrait.TargetSlot = null;
            }
        }

        /// <summary>
        /// Unity's event system picks the drag target by looking for a drag handler, so this empty
        /// method lets the begin and end drag calls reach this panel.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Ignored while the shared dragged portrait holds a villager, that is during a drag.
            if (clickCanOpenPopup && PortraitVillager != null && !TPSingleton<UILinker>.Instance.DraggedPortrait.IsDragging)
            {
                onClickEvent?.Invoke();

                TPSingleton<UILinker>.Instance.VillagerPopup.ChangeVillager(PortraitVillager);
                TPSingleton<UILinker>.Instance.VillagerPopup.Refresh();

                TPSingleton<UILinker>.Instance.VillagerPopup.Open();
            }
        }

        public override void OnPointerEnter(PointerEventData eventData)
        {
            base.OnPointerEnter(eventData);

            if (clickCanOpenPopup)
            {
                // The hover material is swapped only on panels that can open the popup.
                portraitImage.material = portraitHoverMaterial;
            }
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
            base.OnPointerExit(eventData);

            if (clickCanOpenPopup)
            {
                portraitImage.material = portraitNormalMaterial;
            }
        }
        #endregion Interface implementations

        /// <summary>
        /// AddUseCount ignores a panel it already holds, so repeated calls are harmless.
        /// </summary>
        public void Show()
        {
            if(PortraitVillager != null)
            {
                PortraitVillager.Identity.Portrait.AddUseCount(this);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if(PortraitVillager != null)
            {
                // Both the renderer registration and the subscriptions are removed here whenever a
                // villager is held.
                PortraitVillager.Identity.Portrait?.RemoveUseCount(this);

                UnsubscribeFormerVillager();
            }
        }

        protected override void Start()
        {
            base.Start();

            // The material set in the editor is saved here so OnPointerExit can restore it.
            portraitNormalMaterial = portraitImage.material;
        }
    }
}
