/*
 * Concrete class owner asset whose starting class comes from the inherited default flags or the
 * random fallback in Copy.
 */
using UnityEngine;

namespace Kingdom.Run.Villager.Class
{
	
	[CreateAssetMenu(fileName = "Determined Class Owner 01", menuName = "Kingdom/Villager/Class/New DeterminedClassOwner", order = 0)]
	public class DeterminedClassOwner : ClassesOwner
	{
		public override ClassesOwner CreateInstance()
		{
			return CreateInstance<DeterminedClassOwner>();
		}
	}
}
