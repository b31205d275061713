/*
 * Models a title a villager holds and passes on: the heir is the villager in the heir slot when
 * there is one, and otherwise the owner's heredity supplies a default. Init must run before any
 * ownership or heir call, because it sets the slot and the item and subscribes to scene and town
 * events that CheckOnRestart later removes. Ownership changes go through ChangeOwner, which may
 * pick a designated heir automatically. Newly added villagers may be selected as designated heir
 * or replace the current one.
 */
using System;
using Framework.Save;
using Kingdom.Application.Generic;
using Kingdom.Run.Building;
using Kingdom.Run.Town;
using Sirenix.OdinInspector;
using TPLib;
using TPLib.Log;
using UnityEngine;

namespace Kingdom.Run.Villager.HeritableTitle
{
	[CreateAssetMenu(fileName = "Heritable Title 01", menuName = "Kingdom/Villager/Heritable Title/New Heritable Title")]
	public class HeritableTitle : SerializedScriptableObject, ISerializable, IInstanceCreator<HeritableTitle>
	{
		/// <summary>
		/// Raised for every title, after the instance event. The empty handlers let all these
		/// events be invoked without a null check.
		/// </summary>
		public static event Action<HeritableTitle, Villager> OnTitleDesignatedHeirChanged = (HeritableTitle, Villager) => {};
		
		public event Action OnDefaultHeirChanged = () => {};
		public event Action<Villager> OnDesignatedHeirRemoved = (heir) => {};
		public event Action<Villager> OnDesignatedHeirChanged = (heir) => {};
		
		[SerializeField]
		private string type;
		[SerializeField]
		private int priority = 1;
		[SerializeField]
		private HeritableTitleEffects heritableTitleEffects;
		[SerializeField]
		private string heirClothId;

		private int idSuffix;
		/// <summary>
		/// Last default heir seen by CheckDefaultHeirChanged, compared by reference. Init clears
		/// it.
		/// </summary>
		private Villager previousDefaultHeir;
		
		/// <summary>
		/// False from Init until the run-started event fires, so revoking the title before then
		/// skips the revoke effects.
		/// </summary>
		public bool CanTriggerEffects { get; protected set; }
		public Villager DefaultHeir
		{
			get
			{
				if (Owner == null)
				{
					return null;
				}
				return Owner.Legacy.TitleHeredity.GetFirstHeir(this);
			}
		}
		public Villager DesignatedHeir
		{
			get
			{
				if (HeirSlot == null)
				{
					return null;
				}
				return HeirSlot.Villager;
			}
		}
		public string HeirClothId
		{
			get { return heirClothId; }
		}
		public ICanInheritHeritableTitle HeirSlot { get; protected set; }
		public Villager Heir
		{
			get
			{
				return DesignatedHeir != null ? DesignatedHeir : DefaultHeir;
			}
		}
		public HeritableTitleEffects HeritableTitleEffects
		{
			get { return heritableTitleEffects; }
		}
		public HeritableTitlesOwner HeritableTitlesOwner { get; set; }
		public Villager Owner { get; protected set; }
		public string Id
		{
			get
			{
				// For example, type "Crown" with suffix 2 gives "Crown_2".
				return $"{type}_{idSuffix}";
			}
		}
		public IHeritableTitleInheritableItem InheritableItem { get; protected set; }
		public int Priority
		{
			get { return priority; }
		}
		public string Type
		{
			get
			{
				return type;
			}
		}
		
		/// <summary>
		/// True only when the designated heir is not the owner's child and the candidate is. False
		/// when there is no owner or no designated heir.
		/// </summary>
		public virtual bool CanAutoReplaceDesignatedHeir(Villager potentialHeirToReplace)
		{
			if (Owner == null || DesignatedHeir == null)
			{
				return false;
			}
			return 
				!DesignatedHeir.Legacy.Relative.IsChild(Owner)
				&& potentialHeirToReplace.Legacy.Relative.IsChild(Owner);
		}

		public virtual bool CanBeGiven(Villager villager)
		{
			return true;
		}
		
		/// <summary>
		/// The candidate must be among the owner's potential heirs for this title. Beyond that, the
		/// only refusal is swapping a designated heir who is the owner's child for someone who
		/// isn't. No designated heir, a non-child designated heir, or a child candidate all pass.
		/// </summary>
		public virtual bool CanBeDesignatedHeir(Villager potentialHeir)
		{
			if (potentialHeir == null || Owner == null)
			{
				return false;
			}
			
			bool canBeSelectedAsHeir = Owner.Legacy.TitleHeredity.HasPotentialHeir(this, potentialHeir);
			
			if (!canBeSelectedAsHeir)
			{
				return false;
			}
			
			bool hasDesignatedHeir = DesignatedHeir != null;
			bool formerDesignatedHeirIsChild = hasDesignatedHeir && DesignatedHeir.Legacy.Relative.IsChild(Owner);
			bool willingToSelectChildAsHeir = potentialHeir.Legacy.Relative.IsChild(Owner);
			
			return !(formerDesignatedHeirIsChild && !willingToSelectChildAsHeir);
		}

		/// <summary>
		/// Needs InheritableItem from Init. The villager's own titles owner must accept this title,
		/// and the item must accept the villager.
		/// </summary>
		public virtual bool CanInheritItem(Villager villager)
		{
			return (
				villager != null
				&& villager.Legacy.TitleHeredity.HeritableTitlesOwner.CanAddTitle(this)
				&& InheritableItem.IsInheritable(villager)
			);
		}

		public virtual bool CanInheritItemIfEmpty(Villager villager)
		{
			return (
				villager != null
				&& villager.Legacy.TitleHeredity.HeritableTitlesOwner.CanAddTitle(this)
				&& InheritableItem.IsInheritableIfEmpty(villager)
			);
		}

		public void ChangeDesignatedHeir(Villager newDesignatedHeir)
		{
			HeirSlot.ChangeVillager(newDesignatedHeir);
		}
		
		/// <summary>
		/// Copies serialized configuration only. Owner, heir slot, id suffix and subscriptions are
		/// left as they are.
		/// </summary>
		public void Copy(HeritableTitle titleToCopy)
		{
			type = titleToCopy.type;
			priority = titleToCopy.priority;
			heritableTitleEffects = titleToCopy.heritableTitleEffects;
			heirClothId = titleToCopy.heirClothId;
		}

		public HeritableTitle CreateInstance()
		{
			return ScriptableObject.CreateInstance<HeritableTitle>();
		}

		/// <summary>
		/// Null unless the owner still lists this title and the heir passes CanInheritItem, which
		/// also rejects a null heir.
		/// </summary>
		public Villager GetHeirToPassTitle()
		{
			Villager heir = Heir;
			bool isInheritableTitle = Owner != null && Owner.Legacy.TitleHeredity.HeritableTitlesOwner.HasTitle(this) && CanInheritItem(heir);
			return isInheritableTitle ? heir : null;
		}

		public void Give(Villager newOwner)
		{
			ChangeOwner(newOwner);
		}

		public virtual void Init(IHeritableTitleInheritableItem inheritableItem, HeirSlot heirSlot, int newIdSuffix = 0)
		{
			InheritableItem = inheritableItem;
			HeirSlot = heirSlot;
			idSuffix = newIdSuffix;
			previousDefaultHeir = null;
			CanTriggerEffects = false;
			
			HeritableTitleEffects.Init();
			HeirSlot.SetHeritableTitle(this);

			SceneLoader.Instance.OnRestart += CheckOnRestart;
			SceneLoader.Instance.OnRunStarted += SetCanTriggerEffects;

			TownManager.Instance.VillagerOwner.OnVillagerAdded += CheckPotentialHeirAdded;
			TownManager.Instance.VillagerOwner.OnVillagerListChanged += CheckDefaultHeirChanged;
		}

		/// <summary>
		/// Matching by Id lets only the current owner release the title. Unlike RevokeOwner, it
		/// keeps the designated heir and triggers no effects.
		/// </summary>
		public void RemoveOwner(Villager previousOwner)
		{
			if (previousOwner != null && Owner != null && previousOwner.Id == Owner.Id)
			{
				Log("Removing title " + Type + " to " + Owner.Id);
				ChangeOwner(null);
			}
		}

		public void RevokeOwner(Villager previousOwner)
		{
			if (previousOwner != null && Owner != null && previousOwner.Id == Owner.Id)
			{
				Log("Revoking title " + Type + " to " + Owner.Id);
				if (CanTriggerEffects)
				{
					HeritableTitleEffects.TriggerRevokeTitleEffects(previousOwner);
				}
				ChangeOwner(null);
				ChangeDesignatedHeir(null);
			}
		}
		
		public void TriggerOnDesignatedHeirChanged(Villager newDesignaterHeir)
		{
			Log(
				"Changing heir of title '" + Type +
				"', owner: " + (Owner != null ? Owner.Id : "(no designated owner)") +
				", new heir: " + newDesignaterHeir?.Id
			);
			OnDesignatedHeirChanged.Invoke(newDesignaterHeir);
			OnTitleDesignatedHeirChanged(this, newDesignaterHeir);
		}

		public void TriggerOnDesignatedHeirRemoved(Villager heir)
		{
			OnDesignatedHeirRemoved(heir);
		}

		/// <summary>
		/// Moves the OnHeirAdded subscription to the new owner. With auto-assign, an owner holding
		/// more than one title borrows the heir of a lower-priority title when CanBeDesignatedHeir
		/// allows it, and otherwise leaves the heir unchanged. An owner with one title or none gets
		/// heredity's first heir. The default-heir check runs in every case.
		/// </summary>
		protected void ChangeOwner(Villager newOwner, bool autoAssignHeir = true)
		{
			if (Owner != null)
			{
				Owner.Legacy.TitleHeredity.OnHeirAdded -= CheckPotentialHeirAdded;
			}
			Owner = newOwner;
			HeritableTitlesOwner = newOwner?.Legacy.TitleHeredity.HeritableTitlesOwner;
			if (newOwner != null)
			{
				Owner.Legacy.TitleHeredity.OnHeirAdded += CheckPotentialHeirAdded;
				Log($"Giving title {Type} to {Owner.Id}, autoAssignHeir: {autoAssignHeir}");
			}

			bool canAssignAutomaticHeir = Owner != null && autoAssignHeir;
			if (canAssignAutomaticHeir)
			{
				// Assign another heir that has not the same title
				if (Owner.Legacy.TitleHeredity.HeritableTitlesOwner.CurrentTitles.Count > 1)
				{
					Villager newDesignatedHeir;
					HeritableTitle anotherTitle = Owner.Legacy.TitleHeredity.HeritableTitlesOwner.GetAnotherTitleOfLessPriority(this);
					bool hasAnotherTitle = anotherTitle != null;
					if (hasAnotherTitle)
					{
						newDesignatedHeir = anotherTitle.Heir;
						if (anotherTitle != null && CanBeDesignatedHeir(newDesignatedHeir))
						{
							ChangeDesignatedHeir(newDesignatedHeir);
						}
					}
				}
				// Assign heir
				else
				{
					ChangeDesignatedHeir(Owner.Legacy.TitleHeredity.GetFirstHeir(this));
				}
			}
			
			CheckDefaultHeirChanged();
		}
		
		protected void CheckDefaultHeirChanged()
		{
			// After Init clears the cache, the first non-null default heir raises the event.
			if (DefaultHeir != previousDefaultHeir)
			{
				previousDefaultHeir = DefaultHeir;
				OnDefaultHeirChanged.Invoke();
			}
		}

		protected virtual void CheckOnRestart()
		{
			SceneLoader.Instance.OnRestart -= CheckOnRestart;
			SceneLoader.Instance.OnRunStarted -= SetCanTriggerEffects;
			
			TownManager.Instance.VillagerOwner.OnVillagerAdded -= CheckPotentialHeirAdded;
			TownManager.Instance.VillagerOwner.OnVillagerListChanged -= CheckDefaultHeirChanged;
		}

		protected void SetCanTriggerEffects()
		{
			CanTriggerEffects = true;
		}
		
		protected void CheckPotentialHeirAdded(Villager newPotentialHeir)
		{
			// Shared by the town's villager-added event and the owner's heir-added event. It skips
			// when there is no owner, or when the villager is uninitialized or not among the
			// owner's heirs.
			if (Owner == null || !newPotentialHeir.IsInitialized || !Owner.Legacy.TitleHeredity.Heirs.Contains(newPotentialHeir))
			{
				return;
			}
			
			bool canAutoReplaceHeir = DesignatedHeir != null && CanAutoReplaceDesignatedHeir(newPotentialHeir);
			if (canAutoReplaceHeir)
			{
				Log(
					$"{DesignatedHeir.Id} has been automatically replaced by {newPotentialHeir.Id} to be heir of {Owner.Id} for title {Type}"
				);
				ChangeDesignatedHeir(newPotentialHeir);
				return;
			}
			
			// Otherwise only an owner's sole child is picked, and only when there is no designated
			// heir. The first child is selected; a second child (Count 2) is not.
			bool isOnlyChild = Owner.Legacy.Relative.Children.Count == 1;
			bool canBeDesignatedHeir =  newPotentialHeir.Legacy.Relative.IsChild(Owner) && CanBeDesignatedHeir(newPotentialHeir);
			bool canSelectDesignatedHeir = isOnlyChild && DesignatedHeir == null && canBeDesignatedHeir;
			
			if (canSelectDesignatedHeir)
			{
				Log(
					newPotentialHeir.Id + " has been automatically selected as designated heir of " +
					Owner.Id + " for title " + Type
				);
				ChangeDesignatedHeir(newPotentialHeir);
			}
		}

		protected void Log(string content)
		{
			TownManager.Instance.VillagerOwner.Log(content, CLogLevel.Verbose);
		}

		#region Save
		
		public virtual void Deserialize(ISerializedData serializedData)
		{
		}
		
		public ISerializedData Serialize()
		{
			return new HeritableTitleSerialized();
		}
		
		public class HeritableTitleSerialized : ISerializedData
		{
			public virtual HeritableTitle CreateInstance()
			{
				return ScriptableObject.CreateInstance<HeritableTitle>();
			}
		}
		#endregion
	}
}
