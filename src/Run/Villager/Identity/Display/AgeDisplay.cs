/*
 * Shows a villager identity's age as text and follows that identity's birthday event, so the
 * number refreshes when the age changes. ChangeVillagerIdentity does not redraw, so callers must
 * call Refresh themselves.
 */
using TMPro;
using UnityEngine;

namespace Kingdom.Run.Villager.Identity.Display
{
	public class AgeDisplay : MonoBehaviour
	{
		[SerializeField]
		private TextMeshProUGUI villagerAge;
		public Identity VillagerIdentity { get; private set; }

		public void ChangeVillagerIdentity(Identity newIdentity)
		{
			if (newIdentity == VillagerIdentity)
			{
				return;
			}
			if (VillagerIdentity != null)
			{
				VillagerIdentity.PhysicalIdentity.PhysicalAging.OnBirthday -= Refresh;
			}
			if (newIdentity != null)
			{
				newIdentity.PhysicalIdentity.PhysicalAging.OnBirthday += Refresh;
			}
			VillagerIdentity = newIdentity;
		}

		public void Refresh()
		{
			gameObject.SetActive(VillagerIdentity != null);
			villagerAge.text = VillagerIdentity != null ? $"{VillagerIdentity.PhysicalIdentity.PhysicalAging.Age}" : string.Empty;
		}

		/// <summary>
		/// Unsubscribing stops the identity's birthday event from calling Refresh on a destroyed
		/// component.
		/// </summary>
		private void OnDestroy()
		{
			if (VillagerIdentity != null)
			{
				VillagerIdentity.PhysicalIdentity.PhysicalAging.OnBirthday -= Refresh;
			}
		}
	}
}
