/*
 * Class display that refreshes only its text and a transition gauge; because it skips the base
 * Refresh, the icon and the object's active state are not touched.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.Villager.Class.Display
{
	public class GaugeClassDisplay : ClassDisplay
	{
		[SerializeField] Image gaugeImage;
        
		private Building.BuildingSlot buildingSlot;

		public override void Refresh()
		{
			RefreshText();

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
            
			// Fill is the elapsed share of the transition: 4 days left of 8 gives 0.5.
			gaugeImage.fillAmount = 1 - ((float)Class.ClassesOwner.ClassTransitionTime / 
			                             buildingSlot.LinkedWork.MainClassTransitionTime);
            
			gaugeImage.sprite = ClassIconSprites.GetSpriteById(
				buildingSlot.Building.BuildingProfile.BuildingMainClass.Id
			);
		}
	}
}
