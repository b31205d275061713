/*
 * Asset holding a Sprite-to-EventBackground dictionary, filled through the serialized-object base
 * class and read through the Equivalent property.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
using Kingdom.Run.TownEvent.EventPopup;

namespace Kingdom.Application
{
	[CreateAssetMenu(fileName = "Dico Temp", menuName = "FlemmeManuelle", order = 0)]
	public class DicoToSetGOSwitchSprite : SerializedScriptableObject
	{
		public Dictionary<Sprite, EventBackground> Equivalent { get { return equivalent; } }
		[SerializeField]
		private Dictionary<Sprite, EventBackground > equivalent = new Dictionary<Sprite, EventBackground>();

	}
}
