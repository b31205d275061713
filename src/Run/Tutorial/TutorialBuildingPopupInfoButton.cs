/*
 * Tutorial info button for a building popup that holds the building it currently refers to;
 * ChangeBuilding replaces that reference only when a different building is passed in.
 */
namespace Kingdom.Run.Tutorial
{
    using UnityEngine;
    using UnityEngine.UI;
    using TPLib;
    using TMPro;
    using Kingdom.Run.Building;
    using Building = Kingdom.Run.Building.Building;

    public class TutorialBuildingPopupInfoButton : TutorialInfoButton
    {
        public Building LinkedBuilding { get; set; }

        public void ChangeBuilding(Building newBuilding)
        {
            if (LinkedBuilding != newBuilding)
            {
                LinkedBuilding = newBuilding;
            }
        }

        public override void OnTutorialInfoButtonClick()
        {
        }
    }
}
