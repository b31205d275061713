/*
 * Work asset for apprentices; its only behaviour is to give ClothId the fixed value kept in
 * Constants, replacing whatever the base Work returns.
 */
using UnityEngine;

namespace Kingdom.Run.Villager.Work
{
	[CreateAssetMenu(fileName = "Apprentice Work 01", menuName = "Kingdom/Villager/Work/Apprentice Work")]
	public class ApprenticeWork : Work
	{
		/////////////////////////////////////////////////////////////////////
		// CONSTANTS

		public static class Constants
		{
			public const string ApprenticeClothId = "Apprentice";
		}

		/////////////////////////////////////////////////////////////////////
		// PROPERTY

		public override string ClothId => Constants.ApprenticeClothId;
	}
}
