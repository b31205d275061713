/*
 * Shows the citizen's level as a one-based number, optionally through a localized format key, and
 * updates it when the citizen gains a level.
 */
using TPLib.Localization;
using TMPro;
using UnityEngine;

namespace Kingdom.Run.Villager.Citizen.Display
{
    public class CitizenLevelDisplay : CitizenDisplay
    {
        [SerializeField]
        private TextMeshProUGUI label;
        [SerializeField]
        private string formatter;

        public override void Refresh()
        {
            if(Citizen == null)
			{
                return;
			}

            // CurrentLevel is zero-based, so level 0 is shown as 1. An empty formatter shows the
            // bare number.
            label.text = string.IsNullOrEmpty(formatter) ? (Citizen.CurrentLevel + 1).ToString() : Localizer.Format(formatter, (Citizen.CurrentLevel + 1).ToString());
        }

		#region Internal
        protected override void Subscribe()
        {
            Citizen.OnLevelGained += Refresh;
        }
        protected override void Unsubscribe()
        {
            Citizen.OnLevelGained -= Refresh;
        }
        #endregion Internal
    }
}
