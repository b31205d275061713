/*
 * Gives a villager a starting class whose odds depend on which town buildings are built. On a
 * fresh owner, with no saved data, the settings asset rolls a class, and the owner switches to the
 * entry in its own Classes array with the same Id. Copy shares the settings reference of another
 * owner of this type, and CreateInstance makes a new asset of this type.
 */
using Framework.Save;
using UnityEngine;

namespace Kingdom.Run.Villager.Class
{
    [CreateAssetMenu(fileName = "Building Built Class Owner 01", menuName = "Kingdom/Villager/Class/New BuildingBuiltClassOwner", order = 0)]
    public class BuildingBuiltClassOwner : ClassesOwner
    {
        [SerializeField]
        private BuildingBuiltClassOwnerSetting settings;

        public override void Copy(Framework.Owner ownerToCopy)
        {
            base.Copy(ownerToCopy);

            // Copy expects ownerToCopy to be a BuildingBuiltClassOwner; the settings asset is
            // shared by reference, not cloned.
            BuildingBuiltClassOwner buildingBuiltClassOwnerToCopy = ownerToCopy as BuildingBuiltClassOwner;
            settings = buildingBuiltClassOwnerToCopy.settings;
        }
        public override ClassesOwner CreateInstance()
        {
            return CreateInstance<BuildingBuiltClassOwner>();
        }
        public override void Init(ISerializedData serializedData = null)
        {
            base.Init(serializedData);

            // With saved data nothing is changed here, so only a fresh owner rolls a class.
            if (serializedData == null)
            {
                Class villagerClass = settings.GetRandomClass();
                // The rolled class is matched by Id because it is the settings' asset, not one of
                // this owner's entries; if no entry matches, the current class is left as it is.
                for (int i = 0; i < Classes.Length; i++)
                {
                    if (Classes[i].Id == villagerClass.Id)
                        ChangeCurrentClass(Classes[i], true);
                }
            }
        }
    }
}
