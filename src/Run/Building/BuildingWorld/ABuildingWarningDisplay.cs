/*
 * Base for world-space building warning icons: ChangeBuilding swaps which building's events are
 * subscribed, then shows or hides the warning object according to MustShowWarning. Subclasses
 * extend RegisterEvents, UnregisterEvents and MustShowWarning and call base, so the global
 * hidden-warnings toggle stays subscribed and respected.
 */
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using TPLib.UI.Tooltips;
using UnityEngine;

namespace Kingdom.Run.Building.BuildingWorld
{
	public abstract class ABuildingWarningDisplay : MonoBehaviour
	{
		public Building Building { get; private set; }

		public TPGenericTooltipDisplayer TooltipDisplayer => tooltipDisplayer;

		[SerializeField] private GameObject warningFeedback;
		[SerializeField] private TPGenericTooltipDisplayer tooltipDisplayer;

		public void ChangeBuilding(Building newBuilding)
		{
			// Reassigning the same building, including null to null, does nothing, so handlers are
			// never subscribed twice.
			if (newBuilding == Building)
			{
				return;
			}

			if (Building != null)
			{
				UnregisterEvents(Building);
			}

			if (newBuilding != null)
			{
				RegisterEvents(newBuilding);
			}

			// Assigned only after both event calls, so UnregisterEvents receives the old building
			// and RegisterEvents the new one.
			Building = newBuilding;

			RefreshWarning();
		}

		protected virtual void UnregisterEvents(Building building)
		{
			UILinker.OnIsWarningDisplayHiddenChanged -= RefreshWarning;
		}

		protected virtual void RegisterEvents(Building building)
		{
			UILinker.OnIsWarningDisplayHiddenChanged += RefreshWarning;
		}

		protected virtual bool MustShowWarning()
		{
			return !UILinker.IsWarningDisplayHidden;
		}

		protected IconString CreateIconString(string textContent, Sprite textIcon = null)
		{
			IconString iconString = new IconString(null, null)
			{
				Text = textContent,
				Icon = textIcon
			};

			return iconString;
		}

		protected void RefreshWarning()
		{
			warningFeedback.SetActive(MustShowWarning());
		}
	}
}
