/*
 * Exposes a serialized multi-bar resource display. Subclasses can look up a town resource by id
 * through the town manager's resources owner.
 */
using Kingdom.Run.Resource;
using Kingdom.Run.Resource.Display;
using Kingdom.Run.Town;
using UnityEngine;

namespace Kingdom.Run.TownEvent.EventPopup
{
	public class EventPopupResourcesBar : EventPopupElement
	{
		#region Fields

		[SerializeField] ResourcesMultipleBarsDisplay resourcesBar;

		#endregion

		#region Properties

		public ResourcesMultipleBarsDisplay ResourcesBar { get { return resourcesBar; } }

		#endregion

		#region Methods

		public override void Refresh()
		{
			
		}

		/// <summary>
		/// Resolves an id against the town's resources owner at call time.
		/// </summary>
		protected Resource.Resource GetResource(string resourceId)
		{
			return TPLib.TPSingleton<TownManager>.Instance.ResourcesOwner.GetResourceById(resourceId);
		}
		#endregion
	}
}
