/*
 * Displays one orphaned child in the moving-in popup as a portrait and a label. The label holds
 * the first name, a dash, and the age with its localized unit in a smaller font. ChangeVillager
 * sets the villager, and Refresh must follow to redraw the box or hide it when there is no
 * villager.
 */
using System.Text;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions;
using Kingdom.Run.Building.Castle;
using Kingdom.Run.Villager.Identity.Portrait;
using TMPro;
using TPLib;
using TPLib.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.House.MovingIn.Popup
{
    public class MovingInOrphanBox : MonoBehaviour
    {
        [SerializeField] private VillagerPortraitPanel villagerPortraitPanel = null;
        [SerializeField] private TextMeshProUGUI label = null;
        public Villager.Villager Villager { get; set; }

        public void ChangeVillager(Villager.Villager newVillager)
        {
            Villager = newVillager;
            villagerPortraitPanel.ChangeVillager(newVillager);
        }

        public void Refresh()
        {
            villagerPortraitPanel.Refresh();

            if (Villager != null)
            {
                StringBuilder stringBuilder = new StringBuilder();

                stringBuilder.Append(Villager.Identity.FirstName).AppendSpace().Append("-").AppendSpace().AppendFormat("<size=80%>{0}</size>", "<font=\"CaviarDreams SDF\">" + Villager.Age + " " + Localizer.Get("VillagerBar_Tooltip_Age") + "</font>");

                label.text = stringBuilder.ToString();
            }

            // An empty box is hidden rather than cleared, so label text from an earlier villager
            // may remain but is not shown.
            gameObject.SetActive(Villager != null);
        }
    }
}
