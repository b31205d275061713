/*
 * Lists what is known between the single villager and the current suitor. That covers a past date
 * or marriage, their social relation with its trait, each one's visible dating-related traits, and
 * a warning when neither home has room for the other's children. RefreshOnNewProfile is subscribed
 * in Start to dismissed-profile and search-finished events. It gathers these facts into fields,
 * sets the icon sprite and then calls RefreshText. RefreshText turns the stored facts into text
 * lines from a pool that grows by instantiating linePrefab under linesParent and hides lines it
 * does not use.
 */
using Kingdom.Application.Localisation.TextFormatting;
using Kingdom.Run.Villager.Trait;
using Kingdom.Run.Villager.Trait.TraitEffect;
using Sirenix.OdinInspector;
using TPLib;
using TPLib.Localization;
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System;
using Kingdom.Run.Villager.SocialRelation;
using Kingdom.Application.Localisation;
using TMPro;
using UnityEngine.UI;

namespace Kingdom.Run.Couple.DatingPopup.Meeting
{
    public class DatingPopupRelationInfos : DynamicLocalizedMonoBehaviour
    {
        /// <summary>
        /// Format strings for effect lines under a trait: a stackable effect gets "- effect", and a
        /// non-stackable one also gets a localized note after it.
        /// </summary>
        public static class Constants
        {
            public const string TraitEffectStackableLine = "- {0}";
            public const string TraitEffectNotStackableLine = "- {0} {1}";
        }

        #region Public Methods

        public void OnClickScrollbarTopArrow()
        {
            // The top arrow sets the scrollbar to 1 and the bottom arrow sets it to 0.
            scrollbar.value = 1;
        }

        public void OnClickScrollbarBottowArrow()
        {
            scrollbar.value = 0;
        }

        public void RefreshOnNewProfile()
        {
            // If there is no current profile or no single villager, the previously stored facts
            // and lines are left as they were.
            if (MeetingSpace.Instance?.CurrentProfile == null || DatingSpace.Instance?.SingleVillagerSlot.Villager == null)
            {
                return;
            }
            single = DatingSpace.Instance?.SingleVillagerSlot.Villager;
            suitor = MeetingSpace.Instance.CurrentProfile.LinkedVillager;

            haveAlreadyDated = single.DatingProfile.HasAlreadyDated(suitor);
            // A past marriage is detected by finding an ex-partner with the suitor's Id.
            haveAlreadyBeenMarried = single.Legacy.ExPartners.Find((anEx) => { return anEx.Id == suitor.Id; }) != null;

            RetrieveCoupleRelation();
            RetrieveVillagerTraits(single, singleTraitsToDisplay);
            RetrieveVillagerTraits(suitor, suitorTraitsToDisplay);

            MarriedCoupleMerger.GetHouseData(single, out var isSingleHere, out var singleHouseSlots);
            MarriedCoupleMerger.GetHouseData(suitor, out var isSuitorHere, out var suitorHouseSlots);
            // A home counts as having room if its owner is homeless, is not in a house here, or
            // has slots for the other villager's children. For example, if the suitor has 2
            // children, the single's house needs slots for 2.
            bool isThereEnoughPlaceInSingleHome = single.Family.IsHomeless || !isSingleHere || MarriedCoupleMerger.IsThereEnoughSlotsInHouse(singleHouseSlots, suitor.Family.Children.Count);
            bool isThereEnoughPlaceInSuitorHome = suitor.Family.IsHomeless || !isSuitorHere || MarriedCoupleMerger.IsThereEnoughSlotsInHouse(suitorHouseSlots, single.Family.Children.Count);

            // The warning is needed only when neither home can take the other family.
            needToUnlockChildSlots = !isThereEnoughPlaceInSingleHome && !isThereEnoughPlaceInSuitorHome;

            // Any single fact shows the relation title and icon; with none, one fallback line is
            // shown.
            haveAnyInformation = haveAlreadyDated || haveAlreadyBeenMarried
                                                  || coupleRelation != null || singleTraitsToDisplay.Count > 0
                                                  || suitorTraitsToDisplay.Count > 0 || needToUnlockChildSlots;
            relationIconImg.sprite = haveAnyInformation ? haveRelationIconBG : noRelationIconBG;

            RefreshText();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (MeetingSpace.Exist())
            {
                MeetingSpace.Instance.OnDismissedProfile -= RefreshOnNewProfile;
                MeetingSpace.Instance.OnProfilesSearchFinished -= RefreshOnNewProfile;
            }
        }

        protected override void RefreshText()
        {
            if (single == null || suitor == null || !TextFormattingManager.Exist())
            {
                return;
            }
            titleText.text = Localizer.Get(haveAnyInformation ? "DatingPopup_Meeting_Relation_Title" : "DatingPopup_Meeting_NoRelation_Title");

            if (haveAnyInformation)
            {
                int neededLinesCount = 0;
                int infoBoxCurrentLineIndex = 0;
                // The pool is grown up front to the total of all lines to come. For example, a
                // past date, a relation, two single traits, one suitor trait and the warning give
                // 6 lines.
                CheckEnoughLines((haveAlreadyDated || haveAlreadyBeenMarried ? 1 : 0) + (coupleRelation != null ? 1 : 0) + singleTraitsToDisplay.Count + suitorTraitsToDisplay.Count + (needToUnlockChildSlots ? 1 : 0));

                if (haveAlreadyDated || haveAlreadyBeenMarried)
                {
                    neededLinesCount++;
                    string text;

                    // A past marriage takes priority over a past date, and the two share one line.
                    if (haveAlreadyBeenMarried)
                    {
                        text = TextFormattingManager.Instance.Format(Localizer.Format("DatingPopup_Meeting_PreviouslyMarriedInfo"), single, suitor);
                    }
                    else
                    {
                        text = TextFormattingManager.Instance.Format(Localizer.Format("DatingPopup_Meeting_AlreadyDatedInfo"), single, suitor);
                    }

                    availableLines[infoBoxCurrentLineIndex].Show();
                    availableLines[infoBoxCurrentLineIndex].ChangeText(text);
                    infoBoxCurrentLineIndex++;
                }

                if (coupleRelation != null)
                {
                    neededLinesCount++;
                    var sb = new StringBuilder();

                    sb.Append(TextFormattingManager.Instance.Format(Localizer.Format("DatingPopup_Meeting_RelationTraitInfo", Localizer.Get(coupleRelation.GetCurrentTrait().NameLocaKey)), single, suitor));
                    // The relation line carries effect lines only when a relation trait was
                    // resolved, and only its dating-related effects are added.
                    if (coupleRelationTrait != null)
                    {
                        AddTraitEffectLines(sb, coupleRelationTrait);
                    }

                    availableLines[infoBoxCurrentLineIndex].Show();
                    availableLines[infoBoxCurrentLineIndex].ChangeText(sb.ToString());
                    infoBoxCurrentLineIndex++;
                }

                // Lines already written are counted, then everything still to come, so the
                // leftover lines past this count are hidden below.
                neededLinesCount = neededLinesCount + singleTraitsToDisplay.Count + suitorTraitsToDisplay.Count + (needToUnlockChildSlots ? 1 : 0);

                CheckEnoughLines(neededLinesCount);

                // The suitor's traits are listed before the single's, each trait on its own line,
                // with the index advanced by reference.
                AddTraitsLines(suitor, suitorTraitsToDisplay, ref infoBoxCurrentLineIndex);
                AddTraitsLines(single, singleTraitsToDisplay, ref infoBoxCurrentLineIndex);

                if (needToUnlockChildSlots)
                {
                    // The warning takes the line after the last trait; the index is not advanced
                    // because nothing follows it.
                    var merger = MarriedCoupleMerger.GetWarningTextIfNotEnoughPlaceInHouse(single, suitor);
                    availableLines[infoBoxCurrentLineIndex].Show();
                    availableLines[infoBoxCurrentLineIndex].ChangeText(merger.ToString());
                }

                if (neededLinesCount < availableLines.Count)
                {
                    for (int i = neededLinesCount; i < availableLines.Count; i++)
                    {
                        availableLines[i].Hide();
                    }
                }
            }
            else
            {
                string text = TextFormattingManager.Instance.Format(Localizer.Format("DatingPopup_Meeting_NoDatedInfo"), single, suitor);

                // With no information, only the first pooled line is shown with the fallback text;
                // an empty pool shows nothing.
                for (int i = 0; i < availableLines.Count; i++)
                {
                    if (i == 0)
                    {
                        availableLines[i].Show();
                        availableLines[i].ChangeText(text);
                    }
                    else
                    {
                        availableLines[i].Hide();
                    }
                }
            }
        }

        private void AddTraitsLines(Villager.Villager villager, List<Villager.Trait.Trait> traitsList, ref int infoBoxCurrentLineIndex)
        {
            if (traitsList.Count > 0)
            {
                Villager.Trait.Trait trait;
                var sb = new StringBuilder();

                for (int i = 0; i < traitsList.Count; i++)
                {
                    trait = traitsList[i];
                    // One builder is reused, so it is cleared before each trait's header and
                    // effects are written.
                    sb.Clear();
                    sb.Append(TextFormattingManager.Instance.Format(Localizer.Format("DatingPopup_Meeting_TraitInfo", Localizer.Get(trait.NameLocaKey)), villager));
                    AddTraitEffectLines(sb, trait);

                    availableLines[infoBoxCurrentLineIndex].Show();
                    availableLines[infoBoxCurrentLineIndex].ChangeText(sb.ToString());
                    infoBoxCurrentLineIndex++;
                }
            }
        }

        /// <summary>
        /// Appends each dating-related effect of the trait on its own new line under the text
        /// already in the builder; a null trait or one without effects adds nothing.
        /// </summary>
        private void AddTraitEffectLines(StringBuilder aStringBuilder, Villager.Trait.Trait trait)
        {
            if (trait == null || trait.TraitEffects == null || trait.TraitEffects.Length == 0)
            {
                return;
            }

            for (int i = 0; i < trait.TraitEffects.Length; i++)
            {
                TraitEffect traitEffect = trait.TraitEffects[i];
                if (!traitEffect.IsDatingRelated)
                {
                    continue;
                }

                if (traitEffect.IsStackable)
                {
                    aStringBuilder.AppendLine().Append(String.Format(Constants.TraitEffectStackableLine, traitEffect.FullEffectDescLocalised));
                }
                else
                {
                    aStringBuilder.AppendLine().Append(String.Format(Constants.TraitEffectNotStackableLine, traitEffect.FullEffectDescLocalised, Localizer.Get("DatingPopup_Meeting_TraitEffectNotStackableInfo")));
                }
            }
        }

        /// <summary>
        /// The pool only grows: missing lines are instantiated under linesParent, and surplus lines
        /// are kept for RefreshText to hide.
        /// </summary>
        private void CheckEnoughLines(int linesNeededCount)
        {
            if (availableLines.Count >= linesNeededCount)
            {
                return;
            }

            for (int i = availableLines.Count; i < linesNeededCount; i++)
            {
                availableLines.Add(Instantiate(linePrefab, linesParent));
            }
        }

        private void RetrieveCoupleRelation()
        {
            coupleRelationEffects.Clear();

            // When there is no relation, coupleRelationTrait is left from the previous suitor, but
            // RefreshText reads it only while coupleRelation is set.
            coupleRelation = single.SocialRelations.GetRelationWith(suitor);
            if (coupleRelation != null)
            {
                var trait = coupleRelation.GetCurrentTrait();
                if (trait != null)
                {
                    if (trait.TraitEffects == null || trait.TraitEffects.Length == 0)
                    {
                        // If the relation's current trait has no effects, the single's own trait
                        // stored under the key trait.Id + single.Id + suitor.Id is used; it may be
                        // null, which AddTraitEffectLines accepts.
                        trait = single.TraitsOwner.GetTrait(trait.Id + single.Id + suitor.Id);
                    }
                }

                coupleRelationTrait = trait;
            }
        }

        /// <summary>
        /// A trait is listed once if it is visible and has at least one dating-related effect; the
        /// loop stops at the first such effect so the trait is not added twice.
        /// </summary>
        private void RetrieveVillagerTraits(Villager.Villager villager, List<Villager.Trait.Trait> traitsList)
        {
            traitsList.Clear();

            foreach (var trait in villager.TraitsOwner.Traits.Values)
            {
                if (!trait.Visible || trait.TraitEffects == null || trait.TraitEffects.Length == 0)
                {
                    continue;
                }

                for (int i = 0; i < trait.TraitEffects.Length; i++)
                {
                    if (trait.TraitEffects[i].IsDatingRelated)
                    {
                        traitsList.Add(trait);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Start subscribes without an Exist check, so MeetingSpace must exist when this component
        /// starts; OnDestroy removes the same two handlers.
        /// </summary>
        private void Start()
        {
            MeetingSpace.Instance.OnDismissedProfile += RefreshOnNewProfile;
            MeetingSpace.Instance.OnProfilesSearchFinished += RefreshOnNewProfile;
        }
        #endregion Public Methods

        #region Private Fields

        [SerializeField] private Image relationIconImg;
        [SerializeField] private Sprite haveRelationIconBG;
        [SerializeField] private Sprite noRelationIconBG;

        [SerializeField] private TextMeshProUGUI titleText;

        [SerializeField] private Scrollbar scrollbar;
        /// <summary>
        /// Pool of lines, starting with those set in the inspector and growing with instantiated
        /// copies; RefreshText fills them in order.
        /// </summary>
        [SerializeField] private List<DatingPopupRelationInfosLine> availableLines;
        [SerializeField] private RectTransform linesParent;
        [SerializeField] private DatingPopupRelationInfosLine linePrefab;

        private Villager.Villager single;
        private Villager.Villager suitor;
        private bool areFromSameFamily;
        bool haveAnyInformation;
        private bool haveAlreadyDated; 
        private bool haveAlreadyBeenMarried;
        private Relation coupleRelation;
        private Villager.Trait.Trait coupleRelationTrait;
        /// <summary>
        /// Set when neither villager's home has room for the other's children, which adds a warning
        /// line.
        /// </summary>
        private bool needToUnlockChildSlots;
        #endregion Private Fields

        #region Private Properties

        private List<TraitEffect> coupleRelationEffects = new List<TraitEffect>();
        private List<Villager.Trait.Trait> singleTraitsToDisplay = new List<Villager.Trait.Trait>();
        private List<Villager.Trait.Trait> suitorTraitsToDisplay = new List<Villager.Trait.Trait>();
        #endregion Private Properties
    }
}
