/*
 * Shows a sex symbol for a villager identity and hides itself when there is none. Setting the
 * identity does not redraw, so Refresh must be called afterwards.
 */
using TMPro;
using UnityEngine;

namespace Kingdom.Run.Villager.Identity.Display
{
	public class SexDisplay : MonoBehaviour
	{
		public static class Constants
		{
			public const string FemaleString = "♀";
			public const string MaleString = "♂";
		}

		[SerializeField]
		private TextMeshProUGUI villagerSex;
		public Identity VillagerIdentity { get; private set; }

		public void ChangeVillagerIdentity(Identity newIdentity)
		{
			if (newIdentity == VillagerIdentity)
			{
				return;
			}
			VillagerIdentity = newIdentity;
		}

		public void Refresh()
		{
			gameObject.SetActive(VillagerIdentity != null);
			// Female identities get the female symbol; every other identity gets the male one.
			villagerSex.text = VillagerIdentity != null ? (VillagerIdentity.PhysicalIdentity.Female ? SexDisplay.Constants.FemaleString : SexDisplay.Constants.MaleString) : string.Empty;
		}
	}
}
