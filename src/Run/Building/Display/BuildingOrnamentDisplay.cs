/*
 * Shows an ornament sprite for the linked building. ChangeBuilding just stores the building; the
 * Image changes when Refresh next runs, which looks the sprite up by the building's Id and hides
 * the Image when there is no building or no sprite.
 */
using Kingdom.Run.Building;
using TPLib;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Kingdom.Run.Building.Display {
    public class BuildingOrnamentDisplay : MonoBehaviour {
        public Building LinkedBuilding { get; private set; }
        [SerializeField] private Image ornamentImage;
        [SerializeField] private DataSpriteDictionary ornamentSprites;

        public void ChangeBuilding(Building newBuilding) {
            if (newBuilding == LinkedBuilding) return;

            LinkedBuilding = newBuilding;
        }

        public void Refresh() {
            ornamentImage.sprite = LinkedBuilding != null ? ornamentSprites.GetSpriteById(LinkedBuilding.Id) : null;
            ornamentImage.enabled = ornamentImage.sprite != null;
        }
    }
}
