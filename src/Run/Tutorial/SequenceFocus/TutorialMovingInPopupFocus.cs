/*
 * Points the tutorial focus at UILinker's moving-in popup, or at null without a UILinker, with the
 * additional condition already met.
 */
namespace Kingdom.Run.Tutorial.SequenceFocus {

    using Kingdom.Application.Generic;

    public class TutorialMovingInPopupFocus : TutorialSequenceFocus {
        public override string FocusInfoText => $"<b>Moving in</b> popup is opened (when trying to merge families)";

        protected override void InitFocusable() {
            this.Focusable = UILinker.Exist() ? UILinker.Instance.MovingInPopup : null;
            this.AdditionalConditionFulfilled = true;
        }
    }
}
