/*
 * Holds a single integer amount bonus that callers can read and set.
 */
using Kingdom.Run.Town;
using TPLib;

namespace Kingdom.Run.Villager.Citizen.Need
{
	public class NeedBonus
	{
		public int AmountBonus { get; set; }
	}
}
