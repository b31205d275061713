/*
 * Class display that adds a progress gauge toward the workplace's main class, shown only while a
 * transition is pending under the same conditions used by the owner's countdown.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.Villager.Class.Display
{
	public class ClassDetailedDisplay : ClassDisplay
	{
		[SerializeField] Image gaugeImage;
        
		private Building.BuildingSlot buildingSlot;

		public override void Refresh()
		{
			base.Refresh();

			if (Class == null || gaugeImage == null)
				return;

			buildingSlot = Class.ClassesOwner.Villager.BuildingSlot;
			if (
				Class.ClassesOwner.ClassTransitionTime <= 0 ||
				buildingSlot == null ||
				buildingSlot.Building.BuildingProfile.
				             BuildingMainClass == null ||
				buildingSlot.LinkedWork.HasTransitionTime == false
			)
			{
				gaugeImage.gameObject.SetActive(false);
				return;
			}

			gaugeImage.gameObject.SetActive(true);

			// Fill grows as the remaining time falls: 3 days left of a 10-day transition gives 1 -
			// 0.3 = 0.7.
			gaugeImage.fillAmount = 1 - ((float)Class.ClassesOwner.ClassTransitionTime /
			                             buildingSlot.LinkedWork.MainClassTransitionTime);

			gaugeImage.sprite = ClassIconSprites.GetSpriteById(
				buildingSlot.Building.BuildingProfile.BuildingMainClass.Id
			);
		}

		protected override void RefreshText()
		{
			base.RefreshText();
		}
	}
}
