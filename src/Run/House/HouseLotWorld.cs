/*
 * Scene component pairing a house lot with the transform the camera targets; reassigning the same
 * lot does nothing.
 */
using Sirenix.OdinInspector;
using UnityEngine;
namespace Kingdom.Run.House
{
    public class HouseLotWorld : MonoBehaviour
    {
        [SerializeField] private Transform camTargetPosition;
        public Transform CamTargetPosition => camTargetPosition;

        public HouseLot LinkedHouseLot { get; private set; }
        public void ChangeLinkedHouseLot(HouseLot newHouseLot)
        {
            if (newHouseLot == LinkedHouseLot)
            {
                return;
            }

            LinkedHouseLot = newHouseLot;
        }
    }
}
