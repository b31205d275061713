/*
 * Adds an editor menu entry for creating assets of the generic ScriptableObjectsItems base typed
 * to Villager.
 */
using UnityEngine;
using Kingdom.Run.Villager;
using Kingdom.Application.Generic.ScriptableData;

namespace Kingdom.Run.Villager
{
    [CreateAssetMenu(fileName = "Villagers Items 01", menuName = "Kingdom/Villager/New Villagers Items", order = 0)]
    public class ScriptableObjectsVillagerItems : ScriptableObjectsItems<Villager> { }
}
