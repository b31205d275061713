/*
 * Checks a villager's standing as heir to heritable titles. Two flags pick the mode: whether the
 * villager must or must not be an heir, and whether "heir" means the title they are designated to
 * inherit or any title they can be designated for. A single heritable title narrows the check to
 * one title type. When no single title is set in the broader mode, the titles list is used
 * instead. A readable description of the configured rule is built for the failure log.
 */
using System;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.HeritableTitle;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Villager.Profiling
{
	[Serializable]
	public class IsHeirProfiling : Profiling
	{
		[SerializeField, Tooltip("If IsPotentialHeir is not checked the villager will have to NOT be a potential heir")] private bool isPotentialHeir = true;
		[SerializeField, Tooltip("If UseDesignatedHeir checked, the potential heir needs to be or not be the designated heir")] bool useDesignatedHeir = true;
		/// <summary>
		/// When set, only this title's type counts; when null, the designated-heir mode accepts any
		/// title and the broader mode uses heritableTitlesList.
		/// </summary>
		[SerializeField] private HeritableTitle.HeritableTitle heritableTitle = null;
		[SerializeField] private HeritableTitle.HeritableTitle[] heritableTitlesList = null;

		public override string ShortDescription => "TODO Loca";
		/// <summary>
		/// True only in the mode where the list decides the result: not using the designated heir,
		/// and no single title set.
		/// </summary>
		public bool MustShowTitlesList => !useDesignatedHeir && heritableTitle == null;

		private string HeritableTitleInfoBoxText
		{
			get
			{
				return heritableTitle != null ? $"Only the title {heritableTitle.Type} is targeted." : "Any heritable title works.";
			}
		}

		/// <summary>
		/// Mirrors the branches of HasCharacteristic to describe the configured rule, with title
		/// names colored. It gives a warning text when the list would be needed but is empty.
		/// </summary>
		private string ProfilingInfoText
		{
			get
			{
				string result = string.Empty;
				if (isPotentialHeir)
				{
					if (useDesignatedHeir)
					{
						if (heritableTitle != null)
						{
							result = $"The villager must be a designated heir of the title {SurroundTextWithColor(heritableTitle.Type)}";
						}
						else
						{
							result = $"The villager must be a designated heir.";
						}
					}
					else
					{
						if (heritableTitle != null)
						{
							result = $"The villager must be a potential heir of the title {SurroundTextWithColor(heritableTitle.Type)}";
						}
						else if (heritableTitlesList == null || heritableTitlesList.Length == 0)
						{
							result = $"<b> /!\\ </b> You must link at least one heritable title in <b>heritableTitlesList</b> ! <b> /!\\ </b>";
						}
						else
						{
							result = $"The villager must be a potential heir of any title: {SurroundTextWithColor(GetHeritableTitlesListStr())}";
						}
					}
				}
				else
				{
					if (useDesignatedHeir)
					{
						if (heritableTitle != null)
						{
							result = $"The villager must <b>NOT</b> be a designated heir of the title {SurroundTextWithColor(heritableTitle.Type)}";
						}
						else
						{
							result = $"The villager must <b>NOT</b> be a designated heir.";
						}
					}
					else
					{
						if (heritableTitle != null)
						{
							result = $"The villager must <b>NOT</b> be a potential heir of the title {SurroundTextWithColor(heritableTitle.Type)}";
						}
						else if (heritableTitlesList == null || heritableTitlesList.Length == 0)
						{
							result = $"<b> /!\\ </b> You must link at least one heritable title in <b>heritableTitlesList</b> ! <b> /!\\ </b>";
						}
						else
						{
							result = $"The villager must <b>NOT</b> be a potential of all titles: {SurroundTextWithColor(GetHeritableTitlesListStr())}";
						}
					}
				}

				return result;
			}
		}

		public override bool HasCharacteristic(Villager villager)
		{
			bool result = false;
			if (isPotentialHeir)
			{
				if (useDesignatedHeir)
				{
					// Passes when the villager has any title to inherit as designated heir; the
					// type is then compared only if a single title is configured.
					result = villager.Legacy.TitleHeredity.TitleToInheritAsDesignatedHeir != null;
					if (heritableTitle != null && result)
					{
						result = villager.Legacy.TitleHeredity.TitleToInheritAsDesignatedHeir.Type == heritableTitle.Type;
					}
				}
				else
				{
					// Uses CanBeDesignatedHeir rather than the actual designation, so eligibility
					// is enough here.
					if (heritableTitle != null)
					{
						result = CheckVillagerIsDesignatedHeir(villager, heritableTitle);
					}
					else if (heritableTitlesList != null && heritableTitlesList.Length > 0)
					{
						// The loop has no break, but the result is the same: true once any listed
						// title passes.
						foreach (HeritableTitle.HeritableTitle title in heritableTitlesList)
						{
							if (CheckVillagerIsDesignatedHeir(villager, title))
							{
								result = true;
							}
						}
					}
				}

				if (result == false && IsLogEnabled)
				{
					TPSingleton<TownManager>.Instance.VillagerOwner.Log(GetLogMessage(villager));
				}
			}
			else
			{
				if (useDesignatedHeir)
				{
					if (heritableTitle == null)
					{
						// Without a single title, the villager must have no designated-heir title
						// at all.
						result = villager.Legacy.TitleHeredity.TitleToInheritAsDesignatedHeir == null;
					}
					else
					{
						// With a single title, the villager passes if not designated, or
						// designated for a different title type.
						result = villager.Legacy.TitleHeredity.TitleToInheritAsDesignatedHeir == null || villager.Legacy.TitleHeredity.TitleToInheritAsDesignatedHeir != null &&
								 villager.Legacy.TitleHeredity.TitleToInheritAsDesignatedHeir.Type != heritableTitle.Type;
					}
				}
				else
				{
					if (heritableTitle != null)
					{
						result = CheckVillagerIsDesignatedHeir(villager, heritableTitle) == false;
					}
					else if (heritableTitlesList != null && heritableTitlesList.Length > 0)
					{
						// Starts true and turns false if the villager is eligible for any listed
						// title, so they must be ineligible for all of them.
						result = true;
						foreach (HeritableTitle.HeritableTitle title in heritableTitlesList)
						{
							if (CheckVillagerIsDesignatedHeir(villager, title))
							{
								result = false;
							}
						}
					}
				}

				if (result == false && IsLogEnabled)
				{
					TPSingleton<TownManager>.Instance.VillagerOwner.Log(GetLogMessage(villager));
				}
			}

			return result;
		}

		protected bool CheckVillagerIsDesignatedHeir(Villager villager, HeritableTitle.HeritableTitle title)
		{
			return villager.Legacy.TitleHeredity.CanBeDesignatedHeir(title);
		}

		/// <summary>
		/// Joins the title types with ", " and removes the trailing two characters; titles A and B
		/// give "A, B, " and then "A, B".
		/// </summary>
		protected string GetHeritableTitlesListStr()
		{
			string result = string.Empty;
			if (heritableTitlesList != null && heritableTitlesList.Length > 0)
			{
				foreach (HeritableTitle.HeritableTitle title in heritableTitlesList)
				{
					result += $"{title.Type}" + ", ";
				}

				result = result.Remove(result.Length - 2);
			}

			return result;
		}

		protected string GetLogMessage(Villager villager)
		{
			return $"{villager.Id} failed the IsHeirgProfiling ({this.ProfilingInfoText})";
		}

		/// <summary>
		/// Wraps text in a rich-text color tag, yellow by default.
		/// </summary>
		private string SurroundTextWithColor(string textToColor, string hexColor = "FFFF00")
		{
			return $"<color=#{hexColor}>{textToColor}</color>";
		}
	}
}
