/*
 * Warning icon over a building that appears when the building lacks a worker, enough resources or
 * a mentor, unless warnings are hidden globally. It subscribes RefreshWarning to every building
 * slot's occupant and lock changes, to every student slot when the building has mentoring, and to
 * each needed resource when production has conditions. It also serves as its own tooltip client,
 * listing the problems that are currently active.
 */
using System;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Run.Town;
using TPLib;
using TPLib.Localization;
using TPLib.UI.Tooltips.TooltipClassInterface;
using UnityEngine;

namespace Kingdom.Run.Building.BuildingWorld
{
	public class BuildingWarningDisplay : ABuildingWarningDisplay, ITooltipMinimalisticClient
	{
		/// <summary>
		/// Must remove exactly the handlers that RegisterEvents added, walking the same slots,
		/// student groups and resource ids.
		/// </summary>
		protected override void UnregisterEvents(Building building)
		{
			base.UnregisterEvents(building);

			for (int i = 0; i < building.BuildingSlots.Length; i++)
			{
				building.BuildingSlots[i].OnSlotChanged -= RefreshWarning;
				building.BuildingSlots[i].OnLockedChanged -= RefreshWarning;
			}

			if (Building.HasMentoring)
			{
				for (int j = 0; j < building.StudentSlotsGroups.Length; j++)
				{
					for (int i = 0; i < building.StudentSlotsGroups[j].StudentSlots.Length; i++)
					{
						building.StudentSlotsGroups[j].StudentSlots[i].OnSlotChanged -= RefreshWarning;
					}
				}
			}

			if (building.BuildingEffects.HasConditions && building.BuildingEffects.ProductionsEffects.ResourceNeed.ResourcesIds.Count > 0)
			{
				// ResourcesIds is copied to an array before the loop, and each id is resolved
				// through the town's resource owner.
				string[] resourcesNeededEffectIds = building.BuildingEffects.ProductionsEffects.ResourceNeed.ResourcesIds.ToArray();
				for (int i = 0; i < resourcesNeededEffectIds.Length; i++)
				{
					TPSingleton<TownManager>.Instance.ResourcesOwner.GetResourceById(resourcesNeededEffectIds[i]).OnResourceChanged -= RefreshWarning;
				}
			}
		}

		protected override void RegisterEvents(Building building)
		{
			base.RegisterEvents(building);

			for (int i = 0; i < building.BuildingSlots.Length; i++)
			{
				building.BuildingSlots[i].OnSlotChanged += RefreshWarning;
				building.BuildingSlots[i].OnLockedChanged += RefreshWarning;
			}

			if (building.HasMentoring)
			{
				for (int j = 0; j < building.StudentSlotsGroups.Length; j++)
				{
					for (int i = 0; i < building.StudentSlotsGroups[j].StudentSlots.Length; i++)
					{
						building.StudentSlotsGroups[j].StudentSlots[i].OnSlotChanged += RefreshWarning;
					}
				}
			}

			// Resources are watched only when production has conditions and names at least one
			// resource; otherwise stock changes never refresh the icon.
			if (building.BuildingEffects.HasConditions && building.BuildingEffects.ProductionsEffects.ResourceNeed.ResourcesIds.Count > 0)
			{
				string[] resourcesNeededEffectIds = building.BuildingEffects.ProductionsEffects.ResourceNeed.ResourcesIds.ToArray();
				for (int i = 0; i < resourcesNeededEffectIds.Length; i++)
				{
					TPSingleton<TownManager>.Instance.ResourcesOwner.GetResourceById(resourcesNeededEffectIds[i]).OnResourceChanged += RefreshWarning;
				}
			}
		}

		protected override bool MustShowWarning()
		{
			// Building != null is checked before the Has calls, so an unassigned display is hidden
			// instead of throwing.
			return base.MustShowWarning() &&
			       Building != null &&
			       (Building.HasNoWorker() || Building.HasNotEnoughResources() || Building.HasMissingMentor());
		}

		#region ITooltipMinimalisticClient

		private void Start()
		{
			// Registers this component as the tooltip client of the serialized displayer.
			TooltipDisplayer.SetTooltipClient(this, true);
		}

		public bool CanDisplayTooltip()
		{
			return MustShowWarning();
		}

		/// <summary>
		/// Adds one line per active problem, in the order worker, mentor, resources; for example, a
		/// building missing only a worker and resources gets two lines.
		/// </summary>
		public IconString[] GetTooltipLines()
		{
			var iconStrings = new System.Collections.Generic.List<IconString>();

			if (Building.HasNoWorker())
			{
				iconStrings.Add(CreateIconString(Localizer.Get("BuildingWarningTooltip_Sentence_Worker")));
			}

			if (Building.HasMissingMentor())
			{
				iconStrings.Add(CreateIconString(Localizer.Get("BuildingWarningTooltip_Sentence_Mentor")));
			}

			if (Building.HasNotEnoughResources())
			{
				iconStrings.Add(CreateIconString(Localizer.Get("BuildingWarningTooltip_Sentence_Resources")));
			}

			return iconStrings.ToArray();
		}

		public event Action OnRefreshTooltip = () => { };

		#endregion
	}
}
