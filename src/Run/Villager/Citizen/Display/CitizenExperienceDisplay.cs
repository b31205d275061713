/*
 * Fills an image gauge with the bound citizen's progress toward the next level. The gauge redraws
 * whenever that citizen gains experience or a level, and the tooltip client follows the bound
 * citizen.
 */
using TPLib.UI.Tooltips;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.Villager.Citizen.Display
{
    public class CitizenExperienceDisplay : CitizenDisplay
    {
        [SerializeField]
        private Image gauge;
        [SerializeField]
        private TPGenericTooltipDisplayer genericTooltipDisplayer;

        public override void ChangeCitizen(Citizen newCitizen)
        {
            base.ChangeCitizen(newCitizen);

            if (Citizen != null)
            {
                // The tooltip client is set only for a non-null citizen, so binding null leaves
                // the previous client in place.
                genericTooltipDisplayer.SetTooltipClient(Citizen, true);
            }
        }

        public override void Refresh()
        {
            // At the last level there is no next threshold, so the gauge shows full. For example,
            // with 5 levels and CurrentLevel 4, 4 + 1 >= 5 is true.
            if(Citizen.CurrentLevel + 1 >= Citizen.CitizenLevels.Length)
            {
                gauge.fillAmount = 1f;
            }
            else
            {
                float xpNeeded = Citizen.CitizenLevels[Citizen.CurrentLevel + 1].XPNeeded;
                // The fill is the ratio of current XP to the next level's XPNeeded. For example,
                // 30 / 120 = 0.25 fills a quarter of the gauge.
                gauge.fillAmount = Citizen.CurrentXP / xpNeeded;
            }
        }

		#region Internal
        protected override void Subscribe()
        {
            Citizen.OnXPGained += Refresh;
            Citizen.OnLevelGained += Refresh;
        }
        protected override void Unsubscribe()
        {
            Citizen.OnXPGained -= Refresh;
            Citizen.OnLevelGained -= Refresh;
        }
        #endregion Internal
    }
}
