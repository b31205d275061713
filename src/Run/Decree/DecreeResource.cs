/*
 * A Decree subtype whose class order DecreeOwner walks in its periodic needs check.
 */
using UnityEngine;

namespace Kingdom.Run.Decree
{
	[CreateAssetMenu(fileName = "DecreeResource 01", menuName = "Kingdom/Decree/New DecreeResource", order = 0)]
	public class DecreeResource : Decree
	{
	}
}
