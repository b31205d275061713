/*
 * Shows the year of the tracked date as two digits inside the localized Time_YearHUD string.
 */
using TMPro;
using TPLib;
using TPLib.Localization;
using UnityEngine.Scripting.APIUpdating;

namespace Kingdom.Run.Timing.HUD
{
    public class YearHUD : TimeHUD
    {
        #region METHODS

        protected override void RefreshText()
        {
            TimeText.text = Localizer.Format("Time_YearHUD", DateTime.ToString("yy"));
        }

        #endregion
    }
}
