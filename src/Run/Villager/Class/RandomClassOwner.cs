/*
 * Class owner asset that picks a random starting class when created fresh, instead of relying on
 * the default flags.
 */
using Framework;
using Framework.Save;
using UnityEngine;

namespace Kingdom.Run.Villager.Class
{
    
	[CreateAssetMenu(fileName = "Random Class Owner 01", menuName = "Kingdom/Villager/Class/New RandomClassOwner", order = 0)]
	public class RandomClassOwner : ClassesOwner
	{
		public override ClassesOwner CreateInstance()
		{
			return CreateInstance<RandomClassOwner>();
		}

		public override void Init(ISerializedData serializedData = null)
		{
			base.Init(serializedData);

			// Only fresh instances draw a random class; with save data, the class is left to
			// Deserialize.
			if (serializedData == null)
			{
				int randomClassIndex = Extensions.RandomIndex(Classes);
				ChangeCurrentClass(Classes[randomClassIndex], true);
			}
		}
	}
}
