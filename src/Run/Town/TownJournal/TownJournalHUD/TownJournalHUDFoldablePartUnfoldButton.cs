/*
 * Drives a single journal button that cycles the journal's FoldableObject through its states.
 * Folded or fully unfolded goes to partly unfolded, and partly unfolded goes to fully unfolded.
 * Each change also asks the filters part to unfold if it isn't already. The icon follows the
 * journal's OnFoldStateChanged event, and the tooltip text is read from the journal's current
 * state.
 */
using System;

using DG.Tweening;

using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;

using Sirenix.OdinInspector;

using TPLib.Localization;
using TPLib.UI.Tooltips;
using TPLib.UI.Tooltips.TooltipClassInterface;

using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.Town.TownJournal.TownJournalHUD
{
    public class TownJournalHUDFoldablePartUnfoldButton : SerializedMonoBehaviour, ITooltipSingleWordClient
    {
        const string c_expandJournalTooltipKey = "TownJournal_ExpandJournal";
        const string c_shrinkJournalTooltipKey = "TownJournal_ShrinkJournal";
        const string c_unfoldJournalTooltipKey = "TownJournal_UnfoldJournal";

        [SerializeField] Image unfoldCompletelyImg;
        [SerializeField] Image unfoldPartiallyImg;
        [SerializeField] FoldableObject journalFoldablePart;
        [SerializeField] FoldableObject journalFiltersFoldablePart;
        [SerializeField] TPGenericTooltipDisplayer tooltipDisplayer;

        // Const

        #region Constants

        public static class Constants
        {
            public const string ExpandJournal = "TownJournal_ExpandJournal";
            public const string ShrinkJournal = "TownJournal_ShrinkJournal";
            public const string UnfoldJournal = "TownJournal_UnfoldJournal";
        }

        #endregion Constants

        public void OnUnfoldButtonClick()
        {
            // Both this branch and the next one target PartiallyUnfold. They differ only in the
            // state they start from.
            if (journalFoldablePart.CurrentFoldState == FoldableObject.FoldState.Unfold) // Unfold => PartiallyUnfold
            {
                // Passed to TryChangeFoldState, this callback unfolds the filters part when it
                // isn't already unfolded, so the filters come back whichever way the journal
                // moved.
                TweenCallback tweenCallback = new TweenCallback(() =>
                {
                    if (journalFiltersFoldablePart.CurrentFoldState != FoldableObject.FoldState.Unfold)
                    {
                        journalFiltersFoldablePart.TryChangeFoldState(FoldableObject.FoldState.Unfold);
                    }
                });
                journalFoldablePart.TryChangeFoldState(FoldableObject.FoldState.PartiallyUnfold, tweenCallback);
            }
            else if (journalFoldablePart.CurrentFoldState == FoldableObject.FoldState.Fold) // Fold => PartiallyUnfold
            {
                TweenCallback tweenCallback = new TweenCallback(() =>
                {
                    if (journalFiltersFoldablePart.CurrentFoldState != FoldableObject.FoldState.Unfold)
                    {
                        journalFiltersFoldablePart.TryChangeFoldState(FoldableObject.FoldState.Unfold);
                    }
                });
                journalFoldablePart.TryChangeFoldState(FoldableObject.FoldState.PartiallyUnfold, tweenCallback);
            }
            else // PartiallyUnfold => Unfold
            {
                TweenCallback tweenCallback = new TweenCallback(() =>
                {
                    if (journalFiltersFoldablePart.CurrentFoldState != FoldableObject.FoldState.Unfold)
                    {
                        journalFiltersFoldablePart.TryChangeFoldState(FoldableObject.FoldState.Unfold);
                    }
                });
                journalFoldablePart.TryChangeFoldState(FoldableObject.FoldState.Unfold, tweenCallback);
            }

            // Raised after the change is requested, so tooltip listeners fetch the text again from
            // the state the journal now reports.
            OnRefreshTooltip();
        }

        #region Mono
        protected void Awake()
        {
            // The icon subscription is made in Awake and removed in OnDestroy, which keeps the two
            // calls paired for the object's lifetime.
            Init();
            tooltipDisplayer.SetTooltipClient(this, true);
        }
        #endregion Mono

        #region Methods

        protected void Init()
        {
            journalFoldablePart.OnFoldStateChanged += Refresh;
        }

        protected void OnDestroy()
        {
            journalFoldablePart.OnFoldStateChanged -= Refresh;
        }

        protected void Refresh(FoldableObject.FoldState newFoldState)
        {
            // When fully unfolded, the button shows the partial icon, since the next click shrinks
            // the journal. Every other state shows the full unfold icon.
            if(newFoldState == FoldableObject.FoldState.Unfold)
            {
                unfoldPartiallyImg.enabled = true;
                unfoldCompletelyImg.enabled = false;
            }
            else
            {
                unfoldPartiallyImg.enabled = false;
                unfoldCompletelyImg.enabled = true;
            }
        }
        #endregion Methods

        #region Tooltip

        public event Action OnRefreshTooltip = () => { };
        public bool CanDisplayTooltip()
        {
            return true;
        }
        public string GetWord()
        {
            // Unfolded offers to shrink, folded offers to unfold and partly unfolded offers to
            // expand. Any other state yields an empty string.
            switch (journalFoldablePart.CurrentFoldState)
            {
                case FoldableObject.FoldState.Unfold:
                    return Localizer.Get(c_shrinkJournalTooltipKey);

                case FoldableObject.FoldState.Fold:
                    return Localizer.Get(c_unfoldJournalTooltipKey);

                case FoldableObject.FoldState.PartiallyUnfold:
                    return Localizer.Get(c_expandJournalTooltipKey);
            }
            return string.Empty;
        }
        #endregion Tooltip
    }
}
