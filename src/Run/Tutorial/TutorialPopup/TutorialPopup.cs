/*
 * Popup type for tutorials, whose Refresh has nothing to update.
 */
using Kingdom.Application.Generic.Popup;

namespace Kingdom.Run.Tutorial.TutorialPopup
{
    public class TutorialPopup : Popup
    {
        public override void Refresh()
        {
        }
    }
}
