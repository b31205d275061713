/*
 * Toggles a female and a male object from a sex filter value. ChangeSearchingSex only stores the
 * value until Refresh is called.
 */
using UnityEngine;

namespace Kingdom.Run.Villager.Identity.Display
{
	public class SexSpritesDisplay : MonoBehaviour
	{
		public PhysicalIdentity.Sex SearchingSex { get; private set; }
		[SerializeField]
		private GameObject femaleGameObject;
		[SerializeField]
		private GameObject maleGameObject;

		public void ChangeSearchingSex(PhysicalIdentity.Sex newSearchingSex)
		{
			if (newSearchingSex == SearchingSex)
			{
				return;
			}
			SearchingSex = newSearchingSex;
		}

		public void Refresh()
		{
			// The female object shows for any value except Male; the male object shows for any
			// value ordered after Female in the enum.
			femaleGameObject.SetActive(SearchingSex != PhysicalIdentity.Sex.Male);
			maleGameObject.SetActive(SearchingSex > PhysicalIdentity.Sex.Female);
		}
	}
}
