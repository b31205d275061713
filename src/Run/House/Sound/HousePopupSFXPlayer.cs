/*
 * Plays the popup's display sounds, but skips the ambiance sound while the house popup shows a
 * castle.
 */
using Kingdom.Application.Generic.Sound;
using Kingdom.Run.House.HousePopup;

namespace Kingdom.Run.House.Sound
{
    public class HousePopupSFXPlayer : PopupDisplaySFXPlayer
    {
        protected override bool CanPlayAmbianceSFX => !HousePopup.IsLiveableCastle;

        private HousePopup.HousePopup HousePopup => LinkedPopup as HousePopup.HousePopup;
    }
}
