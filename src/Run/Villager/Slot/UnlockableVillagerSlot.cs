/*
 * Holds a villager slot that can start locked and can be unlocked by paying resource costs or by
 * force. Init turns the serialized lock flag and cost array into the live IsLocked and
 * UnlockCosts. Lock empties the slot, and TryUnlock pays and then calls Unlock; each raises
 * OnLockedChanged only when the state actually flips. Save data stores the lock flag alongside the
 * villager id.
 */
using System;
using Framework;
using Framework.Save;
using Kingdom.Application.Generic;
using Kingdom.Run.Resource;
using Kingdom.Run.Town;
using TPLib;
using UnityEngine;
using ResourceCost = Kingdom.Run.Resource.ResourceCost;

namespace Kingdom.Run.Villager.Slot
{
	public class UnlockableVillagerSlot:VillagerSlot,IUnlockable
	{
		public bool IsLocked { get; protected set; }
		public ResourceCosts UnlockCosts { get; protected set; }
		protected virtual bool CanBeDiscounted => false;
		public event Action OnPayed=delegate {  };
		public event Action OnLockedChanged=delegate {  };

		public virtual bool CanUnlock()
		{
			// With no costs set, the slot counts as unlockable.
			if (UnlockCosts == null) return true;
			else
			{
				return UnlockCosts.IsPayable();
			}
		}

		public override void ChangeVillager(Kingdom.Run.Villager.Villager newVillager)
		{
			base.ChangeVillager(newVillager);
		}

		public override void Copy(VillagerSlot refSlot)
		{
			base.Copy(refSlot);
			UnlockableVillagerSlot refUnlockableSlot=refSlot as UnlockableVillagerSlot;
			isLocked = refUnlockableSlot.isLocked;
			unlockCosts = refUnlockableSlot.unlockCosts;
		}

		public override void Init()
		{
			IsLocked = isLocked;
			// Without a serialized cost array, UnlockCosts is not built here, so CanUnlock returns
			// true.
			if (unlockCosts != null)
			{
				UnlockCosts = new ResourceCosts(unlockCosts,CanBeDiscounted);
			}
		}
		
		public virtual void Lock()
		{
			if(IsLocked) return;
			IsLocked = true;
			// The occupant is removed before OnLockedChanged fires, so villager-change listeners
			// run first and lock listeners see an empty slot.
			if (Villager != null)
			{
				ChangeVillager(null);
			}
			OnLockedChanged?.Invoke();
		}
		
		public virtual bool TryUnlock(bool forceUnlock=false)
		{
			if (!CanUnlock()&&!forceUnlock)
			{
				return false;
			}
			
			// A forced unlock skips both the payment and OnPayed. A paid unlock raises OnPayed
			// before Pay runs.
			if (!forceUnlock)
			{
				OnPayed?.Invoke();
				UnlockCosts?.Pay();
			}
			Unlock();
			return true;
		}

		public virtual void Unlock()
		{
			if(!IsLocked) return;
			IsLocked = false;
			OnLockedChanged?.Invoke();
		}
		
		[SerializeField] private bool isLocked;
		[SerializeField] private ResourceCost[] unlockCosts;

		public void DebugFillResourceCostDifficultyModifiers()
		{
			if (unlockCosts == null || unlockCosts.Length == 0)
				return;

			for (int i = 0; i < unlockCosts.Length; i++)
			{
				unlockCosts[i].DebugFillDifficultyModifierIfEmpty();
			}
		}

		public class UnlockableSlotSerialized:VillagerSlotSerialized
		{
			public bool IsLocked { get; set; }
		}

		public override void Deserialize(ISerializedData serializedData)
		{
			UnlockableSlotSerialized dataSerialized= serializedData as UnlockableSlotSerialized;
			// The lock flag is restored before base.Deserialize may re-seat the villager, and no
			// OnLockedChanged is raised.
			IsLocked = dataSerialized.IsLocked;
			base.Deserialize(serializedData);
		}

		public override ISerializedData Serialize()
		{
			return new UnlockableSlotSerialized()
			{
				IsLocked = IsLocked,
				VillagerId = Villager==null?null:Villager.Id
			};
		}
	}

}
