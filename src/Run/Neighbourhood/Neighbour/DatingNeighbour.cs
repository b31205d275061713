/*
 * Neighbour variant that can only be picked while its villager is not dating, with instance and
 * save-data factories that create this type.
 */
namespace Kingdom.Run.Neighbourhood.Neighbour
{
    using UnityEngine;
    using Kingdom.Run.Villager;
    using Sirenix.OdinInspector;
    using Framework.Save;

    [CreateAssetMenu(fileName = "DatingNeighbour 01", menuName = "Kingdom/Neighbourhood/Neighbour/New DatingNeighbour", order = 0)]
    public class DatingNeighbour : Neighbour
    {
        public override Neighbour NewInstance => ScriptableObject.CreateInstance<DatingNeighbour>();

        /// <summary>
        /// Pickable when the villager has no dating slot, or has one that is not dating.
        /// </summary>
        public override bool CanBePicked => this.Villager.DatingSlot == null || !this.Villager.DatingSlot.IsDating();

        public class DatingNeighbourSerialized : NeighbourSerialized
        {
            public override Neighbour CreateInstance()
            {
                return ScriptableObject.CreateInstance<DatingNeighbour>();
            }
        }
    }
}
