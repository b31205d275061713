/*
 * Collection asset that holds Work entries through ScriptableObjectsItems and has no members of
 * its own.
 */
using UnityEngine;
using Kingdom.Application.Generic.ScriptableData;
using TPLib;
using Kingdom.Run.Town;
using Kingdom.Run.Town.TownJournal;

namespace Kingdom.Run.Villager.Work
{
    [CreateAssetMenu(fileName = "Work Items", menuName = "Kingdom/Villager/Work/New Items", order = 0)]
    public class WorkItems : ScriptableObjectsItems<Work>
    {
    }
}
