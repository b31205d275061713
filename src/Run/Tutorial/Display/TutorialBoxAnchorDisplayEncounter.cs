/*
 * An anchor display variant that also exposes an inspector-assigned encounter spawn, with the same
 * registration behaviour as its base class.
 */
namespace Kingdom.Run.Tutorial.Display {
	using Kingdom.Run.Town;
	using TPLib;
	using TPLib.Log;
	using UnityEngine;

	public class TutorialBoxAnchorDisplayEncounter : TutorialBoxAnchorDisplay {
		[SerializeField] private EncounterSpawn encounterSpawn;

		public EncounterSpawn LinkedEncounterSpawn => encounterSpawn;
	}
} // namespace Kingdom.Run.Tutorial.Display
