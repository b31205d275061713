/*
 * Hands out dating locations at random without repeats until every location in the items asset has
 * been drawn, then starts over. The list of ids not yet drawn is saved by Serialize and restored
 * by Deserialize.
 */
using Framework.Save;
using Kingdom.Application.Generic.ScriptableData;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;

namespace Kingdom.Run.Couple.DatingScene
{
    [CreateAssetMenu(fileName = "Dating Location Pool", menuName = "Kingdom/Couple/Dating Location Pool", order = 0)]
    public class DatingLocationPool : SerializedScriptableObject, ISerializable
    {
        public class DatingLocationPoolSerialized : ISerializedData
        {
            public string[] DatingLocationRemainingId { get; set; }
        }

        [SerializeField]
        private DatingLocationItems locationItems;

        /// <summary>
        /// Ids still available in the current cycle.
        /// </summary>
        private List<string> remainingLocationsIds = new List<string>();

        public void Init(ISerializedData serializedData = null)
        {
            // With saved data, Init leaves the list alone, so Deserialize has to restore it.
            if (serializedData == null)
            {
                remainingLocationsIds.Clear();
                RefillRemainingLocations();
            }
        }

        public DatingLocation GetRandomLocation()
        {
            // The int overload excludes its upper bound, so the index is always inside the list.
            int indexId = UnityEngine.Random.Range(0, remainingLocationsIds.Count);

            string id = remainingLocationsIds[indexId];
            DatingLocation location = locationItems.GetItem(id);

            // With three locations, the third call empties the list and triggers a refill, so the
            // next call can draw from all three again.
            remainingLocationsIds.Remove(id);

            if (remainingLocationsIds.Count <= 0)
            {
                RefillRemainingLocations();
            }

            return location;
        }

        protected void RefillRemainingLocations()
        {
            // This appends to the list without clearing it, so it is only called once the list is
            // empty.
            for (int i = 0; i < locationItems.Items.Length; i++)
            {
                remainingLocationsIds.Add(locationItems.Items[i].IdentifierId);
            }
        }

        public void Deserialize(ISerializedData serializedData)
        {
            DatingLocationPoolSerialized serialized = serializedData as DatingLocationPoolSerialized;

            // The saved array is copied into a new list, so later draws do not change it.
            remainingLocationsIds = new List<string>(serialized.DatingLocationRemainingId);
        }

        public ISerializedData Serialize()
        {
            string[] newRemainingIds = remainingLocationsIds.ToArray();

            return new DatingLocationPoolSerialized
            {
                DatingLocationRemainingId = newRemainingIds
            };
        }
    }
}
