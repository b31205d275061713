/*
 * Tracks which heritable titles a villager currently holds and the ids of every title it has ever
 * taken. TakeTitle admits a title only when no held title outranks it or shares its type and the
 * title's CanBeGiven agrees, then records it in both lists. RemoveTitle and RevokeTitle drop a
 * title from the current list after notifying it. Only the id history is saved and loaded; the
 * current titles are not part of the serialized data. Init must supply the villager before titles
 * are taken, removed or revoked.
 */
namespace Kingdom.Run.Villager.HeritableTitle
{
	using System.Collections.Generic;
	using Framework.Save;
	using TPLib;
	using TPLib.Debugging;
	using TPLib.Debugging.Console;
	using Identity;
	using UnityEngine;

	public class HeritableTitlesOwner : ISerializable
	{
		#region CLASSES

		/// <summary>
		/// Save payload carrying only the title id history.
		/// </summary>
		public class HeritableTitlesOwnerSerialized : ISerializedData
		{
			#region FIELDS

			#region SERIALIZED

			public string[] TitlesHistorySerialized
			{
				get;
				set;
			}

			#endregion

			#region NOT SERIALIZED
			#endregion

			#endregion
		}

		#endregion

			//  ███████╗██╗ ██████╗ ██╗     ██████╗ ███████╗
			//  ██╔════╝██║██╔════╝ ██║     ██╔══██╗██╔════╝
			//  █████╗  ██║██║  ███╗██║     ██║  ██║███████╗
			//  ██╔══╝  ██║██║   ██║██║     ██║  ██║╚════██║
			//  ██║     ██║╚██████╔╝███████╗██████╔╝███████║
			//  ╚═╝     ╚═╝ ╚═════╝ ╚══════╝╚═════╝ ╚══════╝

			#region FIELDS

			#region SERIALIZED
			#endregion

			#region NOT SERIALIZED
			#endregion

			#endregion

			//  ███╗   ███╗███████╗████████╗██╗  ██╗ ██████╗ ██████╗ ███████╗
			//  ████╗ ████║██╔════╝╚══██╔══╝██║  ██║██╔═══██╗██╔══██╗██╔════╝
			//  ██╔████╔██║█████╗     ██║   ███████║██║   ██║██║  ██║███████╗
			//  ██║╚██╔╝██║██╔══╝     ██║   ██╔══██║██║   ██║██║  ██║╚════██║
			//  ██║ ╚═╝ ██║███████╗   ██║   ██║  ██║╚██████╔╝██████╔╝███████║
			//  ╚═╝     ╚═╝╚══════╝   ╚═╝   ╚═╝  ╚═╝ ╚═════╝ ╚═════╝ ╚══════╝

			#region METHODS

			#region PUBLIC

			#region STATIC

			[DevConsoleCommand("HeritableTitleGet")]
			public static void DBG_HeritableTitleGet([StringConverter(typeof(Identity.StringToVillagerIdConverter))] string villagerId)
			{
				// Dev console command that lists the type and id of each title the given villager
				// holds, or reports an unknown villager id.
				Villager villager = Identity.GetVillagerById(villagerId);
				
				if (villager == null)
				{
					TPSingleton<DebugManager>.Instance.LogDevConsoleError("The villager " + villagerId + " does not exist.");
					return;
				}

				if (villager.Legacy.TitleHeredity.HeritableTitlesOwner.HasTitles())
				{
					foreach (var titles in villager.Legacy.TitleHeredity.HeritableTitlesOwner.CurrentTitles)
					{
						TPSingleton<DebugManager>.Instance.LogDevConsole("Type: " + titles.Type + ", id: " + titles.Id);
					}
				}
			}

			#endregion

			#region CLASS & STRUCT
			#endregion

			#region INHERITED
			#endregion

			#region ABSTRACT
			#endregion

			#region VIRTUAL
			#endregion

			#endregion

			#region PROTECTED

			#region STATIC
			#endregion

			#region CLASS & STRUCT
			#endregion

			#region INHERITED
			#endregion

			#region ABSTRACT
			#endregion

			#region VIRTUAL
			#endregion

			#endregion

			#region PRIVATE

			#region STATIC
			#endregion

			#region CLASS & STRUCT
			#endregion

			#region INHERITED
			#endregion

			#region ABSTRACT
			#endregion

			#region VIRTUAL
			#endregion

			#endregion

			#endregion

			//  ██████╗ ██████╗  ██████╗ ██████╗ ███████╗██████╗ ████████╗██╗███████╗███████╗
			//  ██╔══██╗██╔══██╗██╔═══██╗██╔══██╗██╔════╝██╔══██╗╚══██╔══╝██║██╔════╝██╔════╝
			//  ██████╔╝██████╔╝██║   ██║██████╔╝█████╗  ██████╔╝   ██║   ██║█████╗  ███████╗
			//  ██╔═══╝ ██╔══██╗██║   ██║██╔═══╝ ██╔══╝  ██╔══██╗   ██║   ██║██╔══╝  ╚════██║
			//  ██║     ██║  ██║╚██████╔╝██║     ███████╗██║  ██║   ██║   ██║███████╗███████║
			//  ╚═╝     ╚═╝  ╚═╝ ╚═════╝ ╚═╝     ╚══════╝╚═╝  ╚═╝   ╚═╝   ╚═╝╚══════╝╚══════╝

			#region PROPERTIES

			public Villager              Villager { get; protected set; }
			/// <summary>
			/// Filled by TakeTitle and emptied by RemoveTitle and RevokeTitle; not part of the
			/// saved data.
			/// </summary>
			public List<HeritableTitle> CurrentTitles { get; private set; } = new List<HeritableTitle>();

			/// <summary>
			/// Ids only, without duplicates; entries stay after a title is removed or revoked.
			/// </summary>
			public List<string> TitlesHistory { get; private set; } = new List<string>();

			#endregion

			#region METHODS

			#region PUBLIC

			#region STATIC
			#endregion

			#region CLASS & STRUCT
			#endregion

			#region INHERITED
			#endregion

			#region ABSTRACT
			#endregion

			#region VIRTUAL

			public virtual void Deserialize(ISerializedData serializedData) 
			{
				HeritableTitlesOwnerSerialized serialized = serializedData as HeritableTitlesOwnerSerialized;
				
				// Loaded ids are merged into the existing history rather than replacing it, and
				// ids already present are skipped.
				foreach (string serializedTitleHistory in serialized.TitlesHistorySerialized)
				{
					if(!TitlesHistory.Contains(serializedTitleHistory)) TitlesHistory.Add(serializedTitleHistory);
				}
				
			}

			public ISerializedData Serialize()
			{
				HeritableTitlesOwnerSerialized serialized = new HeritableTitlesOwnerSerialized();
				serialized.TitlesHistorySerialized        = TitlesHistory.ToArray();
				return serialized;
			}

			#endregion

			public bool CanAddTitle(HeritableTitle title)
			{
				if(CurrentTitles.Count > 0)
				{
					foreach (var ownedTitle in CurrentTitles)
					{
						// Example: while a priority 3 title is held, a priority 2 title is
						// refused, a priority 5 title of another type is accepted, and any title
						// of the same type is refused; equal priority with another type passes.
						if (title.Priority < ownedTitle.Priority || title.Type == ownedTitle.Type) return false;
					}
				}
				
				return true;
			}

			public HeritableTitle GetAnotherTitleOfLessPriority(HeritableTitle title)
			{
				if (title == null)
				{
					return null;
				}

				HeritableTitle returnValue = null;
				
				for (int i = 0; i < CurrentTitles.Count; i++)
				{
					// Only titles of a type other than the given one are considered; among them
					// the highest priority wins, and on a tie the earliest in the list stays. Null
					// comes back when no held title differs in type.
					if(CurrentTitles[i].Type != title.Type)
					{
						if (returnValue == null)
						{
							returnValue = CurrentTitles[i];
						}
						else if(returnValue.Priority < CurrentTitles[i].Priority)
						{
							returnValue = CurrentTitles[i];
						}

					}
				}

				return returnValue;
			}

			/// <summary>
			/// Get the title with the highest priority
			/// </summary>
			public HeritableTitle GetHighestPriorityTitle()
			{
				if (HasTitles())
				{

					HeritableTitle returnValue = CurrentTitles[0];

					for (int i = 0; i < CurrentTitles.Count; i++)
					{
						// The strict comparison keeps the earliest title on a priority tie.
						if (returnValue.Priority < CurrentTitles[i].Priority)
						{
							returnValue = CurrentTitles[i];
						}
					}

					return returnValue;
				}

				return null;
			}

			public HeritableTitle GetTitleFromType(HeritableTitle heritableTitle)
			{
				// Matches by Type and returns the first held title of that type, or null.
				return heritableTitle == null ? null : CurrentTitles.Find((aTitle) => aTitle.Type == heritableTitle.Type);
			}

			public bool HasTitleInHistory(HeritableTitle title)
			{
				if (title == null) return false;

				return TitlesHistory.Contains(title.Id);
			}

			public bool HasTitle(HeritableTitle title)
			{
				if (title == null) return false;

				// Checks membership of this exact title, unlike HasTitleFromType, which accepts
				// any held title of the same type.
				return CurrentTitles.Contains(title);
			}

			public bool HasTitleFromType(HeritableTitle title)
			{
				return GetTitleFromType(title) != null;
			}

			public bool HasTitles()
			{
				return CurrentTitles.Count > 0;
			}

			public void Init(Villager newVillager)
			{
				Villager = newVillager;
			}

			public void RemoveTitle(HeritableTitle title)
			{
				if (HasTitle(title))
				{
					// Differs from RevokeTitle only in calling RemoveOwner on the title instead of
					// RevokeOwner; a title that is not held is ignored.
					title.RemoveOwner(Villager.Legacy.Self);
					CurrentTitles.Remove(title);
				}
			}

			public void RevokeTitle(HeritableTitle title)
			{
				if (HasTitle(title))
				{
					title.RevokeOwner(Villager.Legacy.Self);
					CurrentTitles.Remove(title);
				}
			}

			public void TakeTitle(HeritableTitle title)
			{
				if(!CanAddTitle(title)) return;

				// Both checks must pass, the owner-side rules of CanAddTitle and the title's own
				// CanBeGiven; otherwise nothing changes.
				if (title.CanBeGiven(Villager.Legacy.Self))
				{
					// The title is listed and recorded in history before Give runs, so the owner
					// already holds it during that call.
					CurrentTitles.Add(title);

					AddTitleToHistory(title);

					title.Give(Villager.Legacy.Self);
				}
			}

			protected void AddTitleToHistory(HeritableTitle title)
			{
				// History is keyed by title id, so taking the same title again adds no second
				// entry.
				if(!HasTitleInHistory(title)) TitlesHistory.Add(title.Id);
			}

			#endregion

			#region PROTECTED

			#region STATIC
			#endregion

			#region CLASS & STRUCT
			#endregion

			#region INHERITED
			#endregion

			#region ABSTRACT
			#endregion

			#region VIRTUAL
			#endregion

			#endregion

			#region PRIVATE

			#region STATIC
			#endregion

			#region CLASS & STRUCT
			#endregion

			#region INHERITED
			#endregion

			#region ABSTRACT
			#endregion

			#region VIRTUAL
			#endregion

			#endregion

			#endregion
		}
}
