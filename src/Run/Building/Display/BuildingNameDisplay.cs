/*
 * Writes a building's localized name into a TMP text, or a fixed localized key when
 * overrideBuildingName is set. RefreshText overrides the base localized behaviour. Refresh exposes
 * that override to callers, since setting LinkedBuilding does not redraw the text.
 */
using UnityEngine;
using Kingdom.Application.Localisation;
using TPLib.Localization;
using TMPro;

namespace Kingdom.Run.Building.Display
{
    public class BuildingNameDisplay : DynamicLocalizedMonoBehaviour
    {
        [SerializeField] private TMP_Text buildingName;

        [SerializeField] private bool overrideBuildingName = false;
        [SerializeField] private string overridenBuildingNameTextKey;

        public Building LinkedBuilding { get; set; }

        public void ChangeColor(Color color)
        {
            buildingName.color = color;
        }

        public void Refresh()
        {
            RefreshText();
        }

        protected override void RefreshText()
        {
            if (!overrideBuildingName)
            {
                // Shows empty text when no building is linked.
                buildingName.text = LinkedBuilding != null ? Localizer.Get(LinkedBuilding.NameLocaKey) : string.Empty;
            }
            else
            {
                buildingName.text = Localizer.Get(overridenBuildingNameTextKey);
            }
        }
    }
}
