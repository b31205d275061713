/*
 * Accepts only encounter displays whose linked spawn sits in the town encounter spawner's array
 * and is currently displayed. Other display types, hidden spawns and spawns outside that array are
 * rejected.
 */
using Kingdom.Run.Town;
using Kingdom.Run.Tutorial.Display;
using TPLib;
using UnityEngine.Serialization;

namespace Kingdom.Run.Tutorial
{
	public class TutorialEntryAnchorFirstDisplayedEncounterCondition : TutorialEntryAnchorCondition
	{
		public override bool IsMatchingAnchorDisplay(TutorialEntry tutorialEntry, TutorialBoxAnchorDisplay anchorDisplay)
		{
			TutorialBoxAnchorDisplayEncounter castedAD = anchorDisplay as TutorialBoxAnchorDisplayEncounter;

			if (castedAD != null)
			{
				EncounterSpawn encounterSpawn;
				for (int e = 0; e < TPSingleton<TownView>.Instance.EncounterSpawner.EncounterSpawn.Length; e++)
				{
					encounterSpawn = TPSingleton<TownView>.Instance.EncounterSpawner.EncounterSpawn[e];

					if (encounterSpawn != null && encounterSpawn.IsDisplayed && castedAD.LinkedEncounterSpawn == encounterSpawn)
					{
						return true;
					}
				}
			}
			
			return false;
		}
	}
}
