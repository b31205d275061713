/*
 * Checks whether a villager's current class has the same Id as a configured class. It builds a
 * localized short description from the class name. It also builds a rich-text tooltip line with
 * the class icon sprite and the class name in the class color.
 */
using System;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Class;
using TPLib;
using TPLib.Localization;
using UnityEngine;

namespace Kingdom.Run.Villager.Profiling
{
	[Serializable]
	public class MainClassProfiling : Profiling
	{
		[SerializeField] Class.Class profileClass;

		/// <summary>
		/// The prefix itself is the format string, and the localized class name is inserted into
		/// it.
		/// </summary>
		public override string ShortDescription => LocaKeyPrefix.Format(profileClass.NameLocaKey.Get());

		public override bool HasCharacteristic(Villager villager)
		{
			// Compares Ids rather than class references.
			bool result = villager.ClassesOwner.CurrentClass.Id == profileClass.Id;
			if (result == false && IsLogEnabled)
			{
				TPSingleton<TownManager>.Instance.VillagerOwner.Log($"{villager.Id} failed the MainClassProfiling (need to have {profileClass.Id} as main class).");
			}

			return result;
		}

		public override string GetLocalizedTextForEventTooltip(Villager villager)
		{
			string className = $"<b>{profileClass.NameLocaKey.Get()}</b>";

			// Layout: bold title, space, non-breaking space, "(", the icon sprite named by the
			// class Id at 80% size, two non-breaking spaces, then the colored bold name and ")".
			var tooltip = new System.Text.StringBuilder();
			// Title
			tooltip.AppendFormat("<b>{0}</b>", "EventTooltip_MainClass".Get()).AppendSpace().AppendUnbreakableSpace().Append("(");

			// ClassIcon 
			tooltip.AppendFormat($"<size=80%><sprite name=\"{profileClass.Id}\"></size>").ToString();

			// ClassName 

			tooltip.AppendUnbreakableSpace().AppendUnbreakableSpace();
			// The hex color is looked up by class Id from the class's color data.
			tooltip.AppendFormat("<color=#{0}>", profileClass.ClassColor.GetColorHexCodeById(profileClass.Id));
			tooltip.Append($"{className}").Append("</color>").Append(")");

			return tooltip.ToString();
		}
	}
}
