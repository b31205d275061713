/*
 * Base holder for the building, resource, service and villagers that a tutorial entry or sequence
 * refers to. Entry data objects fill it through the setters below. The setters overwrite, so the
 * last entry to set a value wins, while villagers are appended in the order they arrive.
 */
using Kingdom.Run.Building;
using Kingdom.Run.Resource;
using Kingdom.Run.Service;
using Kingdom.Run.Villager;
using System.Collections.Generic;

namespace Kingdom.Run.Tutorial.EntryData
{
	public abstract class TutorialEntryAllUsableData
	{
		public List<Villager.Villager> Villagers { get; protected set; } = new List<Villager.Villager>();

		public Building.Building Building { get; protected set; }
		public Resource.Resource Resource { get; protected set; }
		public Service.Service Service { get; protected set; }

		public abstract void Init();

		public void SetBuilding(Building.Building newBuilding)
		{
			this.Building = newBuilding;
		}
		public void SetResource(Resource.Resource newResource)
		{
			this.Resource = newResource;
		}
		public void SetService(Service.Service newService)
		{
			this.Service = newService;
		}
		/// <summary>
		/// The list is recreated if a subclass has set it to null, so appending never dereferences
		/// null.
		/// </summary>
		public void AddVillager(Villager.Villager newVillager)
		{
			if (this.Villagers == null)
			{
				this.Villagers = new List<Villager.Villager>();
			}
			this.Villagers.Add(newVillager);
		}

		/// <summary>
		/// Subclasses call this from Init, so every Init starts from an empty holder.
		/// </summary>
		protected virtual void ResetData()
		{
			this.Building = null;
			this.Resource = null;
			this.Service = null;

			if (this.Villagers == null)
			{
				this.Villagers = new List<Villager.Villager>();
			}
			this.Villagers.Clear();
		}
	}
}
