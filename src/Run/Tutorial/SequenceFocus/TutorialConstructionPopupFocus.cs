/*
 * Points the tutorial focus at the construction popup from UILinker, or at null without one, and
 * treats the additional condition as met.
 */
namespace Kingdom.Run.Tutorial.SequenceFocus {

    using Kingdom.Application.Generic;

    public class TutorialConstructionPopupFocus : TutorialSequenceFocus {
        public override string FocusInfoText => $"<b>Construction</b> popup is opened";

        protected override void InitFocusable() {
            this.Focusable = UILinker.Exist() ? UILinker.Instance.ConstructionPopup : null;
            this.AdditionalConditionFulfilled = true;
        }
    }
}
