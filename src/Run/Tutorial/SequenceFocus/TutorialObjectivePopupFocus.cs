/*
 * Points the tutorial focus at UILinker's objective popup, or at null without a UILinker, with the
 * additional condition already met.
 */
namespace Kingdom.Run.Tutorial.SequenceFocus {

    using Kingdom.Application.Generic;

    public class TutorialObjectivePopupFocus : TutorialSequenceFocus {
        public override string FocusInfoText => $"<b>Objective</b> popup is opened";

        protected override void InitFocusable() {
            this.Focusable = UILinker.Exist() ? UILinker.Instance.ObjectivePopup : null;
            this.AdditionalConditionFulfilled = true;
        }
    }
}
