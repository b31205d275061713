/*
 * Holds an ordered array of social-class slots that callers can reassign in place, and captures
 * that same array for saving. DecreeOwner reads the order of the resource decree when it decides
 * which villagers to check first.
 */
using System;
using System.Collections.Generic;
using TPLib;
using UnityEngine;
using Sirenix.Serialization;
using Kingdom.Run.Timing;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using Kingdom.Application.Generic;
using Framework.Save;
using Sirenix.OdinInspector;

namespace Kingdom.Run.Decree
{
	[Serializable]
	public class Decree : SerializedScriptableObject, ISerializable
	{
		[SerializeField]
		private DecreeClass[] classOrdered;

		public virtual Decree NewInstance => CreateInstance<Decree>();

		public DecreeClass[] ClassOrdered => classOrdered;

		public enum ClassEnum
		{
			Peasant,
			Artisan,
			Noble,
			Homeless
		}

		/// <summary>
		/// Slot i takes listClass[i] unless the slot is locked, and a locked slot keeps its class.
		/// listClass must not be longer than the slot array, or indexing throws.
		/// </summary>
		public void ChangeOrder(List<ClassEnum> listClass)
		{
			for (int i = 0; i < listClass.Count; i++)
			{
				if (ClassOrdered[i].CanBeMoved)
				{
					ClassOrdered[i].SetOrder(listClass[i]);
				}
			}
		}

		#region Save
		public ISerializedData Serialize()
		{
			// The saved object refers to the live array rather than a copy, because arrays are
			// reference types.
			return new DecreeSerialized()
			{
				ClassOrdered = classOrdered
			};
		}

		public void Deserialize(ISerializedData serializedData)
		{
		}

		public class DecreeSerialized : ISerializedData
		{
			public DecreeClass[] ClassOrdered { get; set; }
		}

		#endregion
	}
}
