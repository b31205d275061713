/*
 * Defines a road asset that saves as its houses plus the player-access flag. CreateInstance
 * returns a new object of this same type, and Serialize turns each house into its serialized
 * record.
 */
using Framework.Save;
using Kingdom.Run.House;
using UnityEngine;

namespace Kingdom.Run.Road
{
    [CreateAssetMenu(menuName = "Kingdom/Road/Determined Road", fileName = "Determined Road 01", order = 0)]
    public class DeterminedRoad : Road, ISerializable 
    {
        public class DeterminedRoadSerialized : RoadSerialized
        {
        }

        public override Road CreateInstance()
        {
            return CreateInstance<DeterminedRoad>();
        }

        public override ISerializedData Serialize()
        {
            var serializedHouses = new House.House.HouseSerialized[this.Houses.Count];

            for (int i = 0; i < this.Houses.Count; i++)
            {
                // The as cast leaves a null slot if a house serializes to some other type. The
                // array keeps the order of Houses.
                serializedHouses[i] = (this.Houses[i].Serialize()) as House.House.HouseSerialized;
            }

            return new DeterminedRoadSerialized
            {
                Houses = serializedHouses,
                IsAccessibleToPlayerSerialized = this.IsAccessibleToPlayer
            };
        }
    }
}
