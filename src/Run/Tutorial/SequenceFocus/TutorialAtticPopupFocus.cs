/*
 * Points the tutorial focus at the attic popup held by UILinker, or at null when no UILinker
 * exists, and marks the additional condition as met from the start.
 */
namespace Kingdom.Run.Tutorial.SequenceFocus {

    using Kingdom.Application.Generic;

    public class TutorialAtticPopupFocus : TutorialSequenceFocus {
        public override string FocusInfoText => $"<b>Attic</b> popup is opened";

        protected override void InitFocusable() {
            this.Focusable = UILinker.Exist() ? UILinker.Instance.AtticPopup : null;
            this.AdditionalConditionFulfilled = true;
        }
    }
}
