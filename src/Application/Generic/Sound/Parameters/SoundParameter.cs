using UnityEngine;

namespace Kingdom.Application.Generic.Sound.Parameters
{
	//Inherit from this class to create a specific parameter class.
	public class SoundParameter : ScriptableObject
	{
		[SerializeField] private string id;

		public string Id
		{
			get
			{
				return id;
			}
		}
	}
}
