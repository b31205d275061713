/*
 * Points the tutorial focus at the castle popup held by UILinker, or at null without a UILinker,
 * with the additional condition already met.
 */
namespace Kingdom.Run.Tutorial.SequenceFocus {

    using Kingdom.Application.Generic;
    using Kingdom.Run.House.HousePopup;

    public class TutorialCastlePopupFocus : TutorialSequenceFocus {
        public override string FocusInfoText => $"<b>Castle</b> popup is opened";

        protected override void InitFocusable() {
            this.Focusable = UILinker.Exist() ? UILinker.Instance.CastlePopup : null;
            this.AdditionalConditionFulfilled = true;
        }
    }
}
