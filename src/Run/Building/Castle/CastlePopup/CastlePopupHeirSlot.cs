/*
 * Displays and handles the heir slot in the castle popup: it accepts dropped villagers, switches
 * between a mentoring layout and a plain layout, and supplies its tooltip. ChangeVillagerSlot
 * passes the slot on to the title, gauge, student effects and missing-heir warning, and subscribes
 * to the slot's villager changes. CheckOnVillagerChanged then moves the OnWorkChanged subscription
 * to whichever villager is seated. Work changes, drops and changes to the town's villager list all
 * call Refresh. The slot unlocks, and its tooltip shows, only while the castle has a sovereign.
 * OnDestroy removes each subscription made in this class.
 */
namespace Kingdom.Run.Building.Castle.CastlePopup
{
    using System;
    using System.Text;
    using Framework;
    using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem;
    using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions;
    using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
    using Kingdom.Application.Localisation;
    using Kingdom.Application.Localisation.TextFormatting;
    using Kingdom.Run.Building.BuildingPopup;
    using Kingdom.Run.Building.BuildingPopup.EffectDataDisplay;
    using Kingdom.Run.Misc;
    using Kingdom.Run.Town;
    using Kingdom.Run.Villager;
    using Kingdom.Run.Villager.HeritableTitle.HeritableTitleEffect;
    using Kingdom.Run.Villager.Identity.Portrait;
    using Kingdom.Run.Villager.Slot;
    using Kingdom.Run.Villager.Trait;
    using TPLib;
    using TPLib.Localization;
    using TPLib.UI;
    using TPLib.UI.Tooltips;
    using TPLib.UI.Tooltips.TooltipClassInterface;
    using UnityEngine;
    using UnityEngine.UI;
    using Building = Kingdom.Run.Building.Building;

    public class CastlePopupHeirSlot : UnlockableSlotDisplay, ITooltipTitleClient, ITooltipClient, ITooltipDescriptionClient, ITooltipEmphasisClient, ITooltipEffectsClient, ITooltipTraitsClient
    {
        [SerializeField]
        private Image chairBGImage;
        
        [SerializeField]
        private Image emptyPortraitBGImage;

        [SerializeField]
        private Sprite emptyPortraitDefaultBG;

        [SerializeField]
        private Sprite emptyPortraitWarningBG;

        [SerializeField]
        private CastlePopupWorkingSlotTitle slotTitle;

        [SerializeField]
        private CastlePopupHeirSlotWarningDisplay missingHeirWarning;

        [SerializeField]
        private RectTransform portraitPanelRectTransform;

        [SerializeField]
        private CanvasGroup gaugeCanvasGroup;

        [SerializeField]
        private BuildingPopupWorkerGauge workerGauge;

        [SerializeField]
        private RectTransform portraitPanelRectTransformPos;

        [SerializeField]
        private CanvasGroup slotBGCanvasGroup;

        [SerializeField]
        private Sprite defaultChairBG;
        
        [SerializeField]
        private Sprite missingDesignatedHeirChairBG;

        [SerializeField]
        private CanvasGroup mentoringEffectsPanelCanvasGroup;

        [SerializeField]
        private RectTransform mentoringPortraitPanelRectTransformPos;
        
        [SerializeField]
        private CanvasGroup mentoringSlotBGCanvasGroup;
        
        [SerializeField]
        private CanvasGroup mentoringWorkIconCanvasGroup;
        
        [SerializeField]
        private StudentEffectDataDisplayGroup studentEffectDataDisplayGroup;

        [SerializeField]
        private TPGenericTooltipDisplayer genericTooltipDisplayer;

        public event Action OnRefreshTooltip = () => { };

        /// <summary>
        /// Reused builder for GetEffectsTooltipTexts, reset at the start of each call.
        /// </summary>
        private StringBuilder effectsString = new StringBuilder();

        /// <summary>
        /// The villager whose OnWorkChanged currently calls Refresh. It is kept so that handler can
        /// be removed when the slot's villager or the slot itself changes.
        /// </summary>
        private Villager currentVillager;

        /// <summary>
        /// Null when the linked slot is not a HeirSlot.
        /// </summary>
        public HeirSlot HeirSlot => this.VillagerSlot as HeirSlot;

        /// <summary>
        /// The lock and unlock groups are exact opposites, both keyed on whether the castle
        /// currently has a sovereign.
        /// </summary>
        protected override bool CanDisplayLockGroup => !TownManager.Instance.BuildingOwner.Castle.HasSovereign();

        protected override bool CanDisplayUnlockGroup => TownManager.Instance.BuildingOwner.Castle.HasSovereign();

        private VillagerWorkAbilityPortrait VillagerWorkAbilityPortrait => this.VillagerPortraitPanel as VillagerWorkAbilityPortrait;

        /// <summary>
        /// A drop needs an unlocked slot and a non-null villager. The slot must also accept the
        /// villager, and the linked title must allow that villager as designated heir.
        /// </summary>
        public override bool CanDrop(Villager droppedVillager)
        {
            return !this.HeirSlot.IsLocked && droppedVillager != null && this.HeirSlot != null && this.HeirSlot.CanPopulate(droppedVillager) && this.HeirSlot.LinkedHeritableTitle.CanBeDesignatedHeir(droppedVillager);
        }

        public override void ChangeVillagerSlot(VillagerSlot newSlot)
        {
            // Deselect previous slot
            if (this.VillagerSlot != null)
            {
                // Both the slot handler and the old villager's work handler are removed, so the
                // previous slot no longer drives this display.
                this.VillagerSlot.OnVillagerChanged -= this.CheckOnVillagerChanged;

                if (this.currentVillager != null)
                {
                    this.currentVillager.OnWorkChanged -= this.Refresh;
                }

                this.currentVillager = null;
            }

            // Null when the new slot is not a BuildingSlot; the student effects and the gauge then
            // receive null.
            var buildingSlot = newSlot as BuildingSlot;

            base.ChangeVillagerSlot(newSlot);
            this.slotTitle.ChangeVillagerSlot(newSlot);

            this.studentEffectDataDisplayGroup.ChangeBuildingSlot(buildingSlot);
            this.workerGauge.ChangeBuildingSlot(buildingSlot);
            this.missingHeirWarning.ChangeVillagerSlot(this.HeirSlot);

            // Select new slot
            if (newSlot != null)
            {
                newSlot.OnVillagerChanged += this.CheckOnVillagerChanged;
                // CheckOnVillagerChanged only handles later changes, so the villager already
                // seated in the new slot is hooked directly here.
                this.currentVillager = newSlot.Villager;
                if (this.currentVillager != null)
                {
                    this.currentVillager.OnWorkChanged += this.Refresh;
                }
            }
        }

        public override bool DropVillager(Villager droppedVillager)
        {
            if (!this.CanDrop(droppedVillager))
            {
                return false;
            }

            // Refresh is called explicitly because CheckOnVillagerChanged only rewires the work
            // subscription and does not redraw.
            this.VillagerSlot.ChangeVillager(droppedVillager);
            this.Refresh();
            return true;
        }

        public override void Refresh()
        {
            // The portrait's building and work override are set before base.Refresh, so they are
            // already in place when it runs. Both become null when there is no heir slot.
            this.VillagerWorkAbilityPortrait.Building = this.HeirSlot?.Building;
            this.VillagerWorkAbilityPortrait.WorkOverride = this.HeirSlot?.LinkedWork;
            base.Refresh();
            this.slotTitle.Refresh();

            // All mentoring and plain-slot visuals are hidden first; the branch below then turns
            // on only the set that applies.
            this.mentoringEffectsPanelCanvasGroup.ChangeDisplay(false);
            this.mentoringWorkIconCanvasGroup.alpha = 0;
            this.mentoringSlotBGCanvasGroup.alpha = 0;
            this.slotBGCanvasGroup.alpha = 0;

            this.chairBGImage.sprite = this.defaultChairBG;
            this.emptyPortraitBGImage.sprite = this.emptyPortraitDefaultBG;
            // Warning chair and portrait backgrounds are used when the title has a default heir
            // but nobody designated. CastlePopupHeirSlotWarningDisplay uses the same condition for
            // its warning.
            if (this.HeirSlot.LinkedHeritableTitle.DefaultHeir != null && this.HeirSlot.LinkedHeritableTitle.DesignatedHeir == null)
            {
                this.chairBGImage.sprite = this.missingDesignatedHeirChairBG;
                this.emptyPortraitBGImage.sprite = this.emptyPortraitWarningBG;
            }

            // The mentoring layout applies only to a seated villager this slot can mentor: the
            // gauge shows with its time refreshed, the portrait moves to the mentoring anchor, and
            // the student effects refresh. Otherwise the gauge is hidden and the portrait sits at
            // the default anchor.
            if (this.VillagerSlot.Villager != null && this.HeirSlot.CanVillagerBeMentored(this.VillagerSlot.Villager))
            {
                this.gaugeCanvasGroup.ChangeDisplay(true);
                this.workerGauge.gameObject.SetActive(true);
                this.workerGauge.RefreshGaugeTime();

                this.portraitPanelRectTransform.anchoredPosition = this.mentoringPortraitPanelRectTransformPos.anchoredPosition;

                this.mentoringEffectsPanelCanvasGroup.ChangeDisplay(true);
                this.mentoringWorkIconCanvasGroup.alpha = 1;
                this.mentoringSlotBGCanvasGroup.alpha = 1;
                
                this.studentEffectDataDisplayGroup.Refresh();
            }
            else
            {
                this.gaugeCanvasGroup.ChangeDisplay(false);
                this.portraitPanelRectTransform.anchoredPosition = this.portraitPanelRectTransformPos.anchoredPosition;
                this.slotBGCanvasGroup.alpha = 1;
            }
        }

        protected void CheckOnVillagerChanged(Villager newVillager)
        {
            // The same villager means the handler is already attached, so returning avoids a
            // second subscription.
            if (this.currentVillager == newVillager)
            {
                return;
            }

            if (this.currentVillager != null)
            {
                this.currentVillager.OnWorkChanged -= this.Refresh;
            }

            if (newVillager != null)
            {
                newVillager.OnWorkChanged += this.Refresh;
            }

            this.currentVillager = newVillager;
        }

        private void OnDestroy()
        {
            if (this.VillagerSlot != null)
            {
                this.VillagerSlot.OnVillagerChanged -= this.CheckOnVillagerChanged;
            }

            if (this.currentVillager != null)
            {
                this.currentVillager.OnWorkChanged -= this.Refresh;
            }

            // TownManager may already be gone during teardown, so its existence and owner are
            // checked before unhooking.
            if (TownManager.Exist() && TownManager.Instance.VillagerOwner != null)
            {
                TownManager.Instance.VillagerOwner.OnVillagerListChanged -= this.Refresh;
            }
        }

        private void Start()
        {
            this.genericTooltipDisplayer.SetTooltipClient(this);
            // Any change to the town's villager list redraws the slot; this handler is removed in
            // OnDestroy.
            TownManager.Instance.VillagerOwner.OnVillagerListChanged += this.Refresh;
        }

        #region TextTooltipClient

        public bool CanDisplayTooltip()
        {
            // The tooltip shows only while the castle has a sovereign, which is the same state
            // that shows the unlock group.
            return this.CanDisplayUnlockGroup;
        }

        public StringCanDisplayTrait GetDescriptionTooltipText()
        {
            return Localizer.Get("CastlePopupSlot_HeirTooltip_Description");
        }

        public EffectsTooltipData[] GetEffectsTooltipTexts()
        {
            // Room for two traits. The entry starts with empty text and only gets the built text
            // when revoke effects exist.
            EffectsTooltipData effectsTooltipData = new EffectsTooltipData(string.Empty)
            {
                Traits = new RefTrait[2],
            };

            this.effectsString = this.effectsString.NewOrClear();
            _ = this.effectsString.AppendLocalised("CastlePopupSlot_HeirTooltip_Effects");

            // Two line breaks separate the general effects text from the revoke section.
            _ = this.effectsString.AppendLine().AppendLine();

            int traitIndex = 0;
            if (this.HeirSlot.LinkedHeritableTitle.HeritableTitleEffects.RevokeDesignatedHeirEffects.Length > 0)
            {
                _ = this.effectsString.AppendLocalised("CastlePopupSlot_HeirTooltip_RevokeEffects");
                foreach (var heritableTitleEffect in this.HeirSlot.LinkedHeritableTitle.HeritableTitleEffects.RevokeDesignatedHeirEffects)
                {
                    _ = this.effectsString.AppendLine()
                                              .Append(heritableTitleEffect.EffectDescLocalised);
                    // Only AddTrait effects fill trait entries, up to the array length of two. For
                    // example, with three such effects the first two become traits and the third
                    // appears only in the text.
                    if (heritableTitleEffect is AddTraitHeritableTitleEffect addTraitHeritableTitleEffect && traitIndex < effectsTooltipData.Traits.Length)
                    {
                        effectsTooltipData.Traits[traitIndex] = addTraitHeritableTitleEffect.Trait.ToRefTrait();
                        effectsTooltipData.ShouldDisplayTrait = true;
                        ++traitIndex;
                    }
                }

                // The text is assigned only here. With no revoke effects, the entry keeps the
                // empty string passed to its constructor, even though the intro was appended to
                // the builder.
                effectsTooltipData.Text = this.effectsString.ToString();
            }

            return new[] { effectsTooltipData };
        }

        public ScaledSprite GetEmphasisTooltipIcon()
        {
            return null;
        }

        public string GetEmphasisTooltipText()
        {
            // Two actors are passed: the villager in the slot and the title's owner. Each falls
            // back to an empty male actor when missing.
            return TPSingleton<TextFormattingManager>.Instance.Format(
                Localizer.Get("CastlePopupSlot_HeirTooltip_Emphasis"),
                (ITextActor)this.VillagerSlot.Villager ?? new EmptyTextActor(TextGender.Male),
                (ITextActor)this.HeirSlot.LinkedHeritableTitle.Owner ?? new EmptyTextActor(TextGender.Male));
        }

        public string GetTitleTooltipText()
        {
            return TPSingleton<TextFormattingManager>.Instance.Format(
                Localizer.Get("CastlePopupSlot_HeirTooltip_Title"),
                (ITextActor)this.VillagerSlot.Villager ?? new EmptyTextActor(TextGender.Male));
        }

        public Trait[] GetTraitsForTooltip()
        {
            // Unlike GetEffectsTooltipTexts, this collects the trait of every AddTrait effect with
            // no cap at two. It returns an empty array when the title or its revoke list is
            // missing.
            var res = new System.Collections.Generic.List<Trait>();
            if (this.HeirSlot.LinkedHeritableTitle != null)
            {
                var effects = this.HeirSlot.LinkedHeritableTitle.HeritableTitleEffects.RevokeDesignatedHeirEffects;
                if (effects != null && effects.Length > 0)
                {
                    foreach (var heritableTitleEffect in effects)
                    {
                        if (heritableTitleEffect is AddTraitHeritableTitleEffect addTraitHeritableTitleEffect)
                        {
                            res.Add(addTraitHeritableTitleEffect.Trait);
                        }
                    }
                }
            }

            return res.ToArray();
        }
        #endregion
    }
}
