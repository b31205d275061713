/*
 * Moves the town camera to the holder of the first encounter spawn, in array order, that is
 * currently displayed.
 */
using TPLib;
using Kingdom.Run.Town;

namespace Kingdom.Run.Tutorial.TutorialEffect
{
    public class TutorialGoToFirstDisplayedEncounterEffect : TutorialEffect
    {
        public override void TriggerEffect()
        {
            for (int i = 0; i < TPSingleton<TownView>.Instance.EncounterSpawner.EncounterSpawn.Length; i++)
            {
                EncounterSpawn encounterSpawn = TPSingleton<TownView>.Instance.EncounterSpawner.EncounterSpawn[i];
                if (encounterSpawn != null && encounterSpawn.IsDisplayed)
                {
                    TPSingleton<TownView>.Instance.TownCamera.GoToPosition(encounterSpawn.Holder.transform.position);
                    // Only the first displayed spawn counts and later ones are ignored. If none is
                    // displayed, the camera does not move.
                    break;
                }
            }
        }
    }
}
