/*
 * One slot in a decree's class order: the class it holds and whether ChangeOrder may replace it.
 * SetOrder itself writes without checking that flag.
 */
using Sirenix.OdinInspector;
using System;
using UnityEngine;
using static Kingdom.Run.Decree.Decree;
namespace Kingdom.Run.Decree
{
	[Serializable]
	public class DecreeClass
	{
		[SerializeField]
		private ClassEnum classOrdered = default;

		[SerializeField]
		private bool canBeMoved = true;

		public ClassEnum ClassOrdered => classOrdered;

		public bool CanBeMoved => canBeMoved;

		public void SetOrder(ClassEnum classOrdered)
		{
			this.classOrdered = classOrdered;
		}
	}
}
