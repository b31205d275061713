/*
 * One entry of a citizen's level table: the XP cost to reach it and an optional profile the
 * villager must match before timed XP can reach it.
 */
using Kingdom.Run.Villager.Profiling;
using UnityEngine;

namespace Kingdom.Run.Villager.Citizen
{
	[System.Serializable]
	public class CitizenLevel
	{
		public float XPNeeded => refXPNeeded;

		public Citizen LinkedCitizen { get; set; }

		[SerializeField]
		[Range(1, 10000)]
		private float refXPNeeded = 100;

		[SerializeField]
		[SerializeReference]
		private Profiling.Profiling refNeededProfile;

		private Color NeededProfileColor
		{
			get
			{
				if (refNeededProfile == null)
					return new Color(1, 1, 1, 0.5f);

				return Color.white;
			}
		}

		/// <summary>
		/// Returns false until linked to a citizen; having no profile means there is no condition.
		/// </summary>
		public bool HasLevelProfile()
		{
			if (LinkedCitizen == null)
				return false;

			if (refNeededProfile == null)
				return true;

			return refNeededProfile.HasCharacteristic(LinkedCitizen.Villager);
		}

		public void Copy(CitizenLevel citizenLevelToCopy)
		{
			refXPNeeded = citizenLevelToCopy.refXPNeeded;
			refNeededProfile = citizenLevelToCopy.refNeededProfile;
		}

		public void Init()
		{
		}
	}
}
