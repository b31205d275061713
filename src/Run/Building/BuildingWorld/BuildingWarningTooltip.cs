/*
 * Tooltip that toggles three prebuilt sentence objects (worker, mentor and resources) to match the
 * problems of the building passed to SetContent. SetContent only stores the building; the
 * sentences are updated in RefreshContent.
 */
using TPLib;
using TPLib.UI;
using UnityEngine;

namespace Kingdom.Run.Building.BuildingWorld
{
	public class BuildingWarningTooltip : TooltipBase
	{
		public Building Building { get; private set; }

		[SerializeField] private GameObject workerSentence;
		[SerializeField] private GameObject mentorSentence;
		[SerializeField] private GameObject resourcesSentence;

		public void SetContent(Building newBuilding)
		{
			if (newBuilding == Building)
			{
				return;
			}

			Building = newBuilding;
		}

		protected override bool CanBeDisplayed()
		{
			return true;
		}

		protected override void RefreshContent()
		{
			workerSentence.SetActive(Building.HasNoWorker());
			mentorSentence.SetActive(Building.HasMissingMentor());
			resourcesSentence.SetActive(Building.HasNotEnoughResources());
		}
	}
}
