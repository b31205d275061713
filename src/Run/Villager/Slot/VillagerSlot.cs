/*
 * Base for a place that holds at most one villager, with optional profiling requirements checked
 * by CanPopulate. ChangeVillager raises the villager and slot change events only on a real change.
 * Deserialize re-seats a saved villager by id from the town's villager history.
 */
using System;
using Framework;
using Framework.Save;
using Kingdom.Application.Generic;
using Kingdom.Run.Misc;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Profiling;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Villager.Slot
{
		public abstract class VillagerSlot:ISerializable,ICanHoldVillager
		{
			public Kingdom.Run.Villager.Villager Villager { get; protected set; }
			
			public bool CanPopulate(Run.Villager.Villager villager)
			{
				// With no profilings, any villager fits. Otherwise every profiling must accept the
				// villager, so if one of two profilings fails, the method returns false.
				if (profilings == null || profilings.Length == 0) return true;
				
				for (int i = 0; i < profilings.Length; i++)
				{
					if (!profilings[i].HasCharacteristic(villager))
						return false;
				}
				return true;
			}

			public event Action OnSlotChanged=delegate {  };
			
			public event Action<Run.Villager.Villager> OnVillagerChanged=delegate {  };
			
			[SerializeReference] [SerializeField] private Profiling.Profiling[] profilings;
			
			
			public virtual void ChangeVillager(Kingdom.Run.Villager.Villager newVillager)
			{
				if (newVillager == Villager) return;
				Villager = newVillager;
				TriggerOnVillagerChanged();
			}
			
			
			public abstract void Init();

			/// <summary>
			/// The profilings array reference is shared with the source slot, not duplicated.
			/// </summary>
			public virtual void Copy(VillagerSlot refSlot)
			{
				profilings = refSlot.profilings;
			}
			
			public override string ToString()
			{
				if (Villager != null)
				{
					return string.Format("{0} in {1}", Villager, base.ToString());
				}
				return "Empty "+base.ToString();
				
			}
			
			/// <summary>
			/// The villager event fires before the general slot event.
			/// </summary>
			protected virtual void TriggerOnVillagerChanged()
			{
				OnVillagerChanged?.Invoke(Villager);
				OnSlotChanged?.Invoke();
			}

			public virtual void Deserialize(ISerializedData serializedData)
			{
				VillagerSlotSerialized dataSerialized= serializedData as VillagerSlotSerialized;
				if (dataSerialized != null)
				{
					// A null id, which is written when the slot was empty, leaves the slot as it
					// is.
					if (dataSerialized.VillagerId != null)
					{
						
						ChangeVillager(TownManager.Instance.VillagerOwner.VillagersHistory.Find(villager=>villager.Id==dataSerialized.VillagerId));
						
					}
				}
			}

			public abstract class VillagerSlotSerialized:ISerializedData
			{
				public string VillagerId { get; set; }
			}

			public abstract ISerializedData Serialize();
		}
}
