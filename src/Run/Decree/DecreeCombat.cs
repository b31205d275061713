/*
 * A Decree subtype, made as a combat decree asset, that adds no behaviour.
 */
using UnityEngine;

namespace Kingdom.Run.Decree
{
	[CreateAssetMenu(fileName = "DecreeCombat 01", menuName = "Kingdom/Decree/New DecreeCombat", order = 0)]
	public class DecreeCombat : Decree
	{

	}
}
