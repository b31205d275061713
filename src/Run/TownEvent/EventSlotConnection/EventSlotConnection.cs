using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Kingdom.Run.TownEvent.EventSlotConnection
{
	/// <summary>
	/// Used to check if 1 potential villager could fit in a <see cref="EventChoice"/> slot given an existing Villager that fits in another slot.
	/// <br>For any checking, the first parameter is supposed to be the one that will drop in the related slot, the second one is supposed to be the one from the already settled slot.</br>
	/// </summary>
	[Serializable]
	public abstract class EventSlotConnection
	{
		#region Fields

		/// <summary>
		/// Id of the slot whose villager this connection is checked against; the only base state
		/// that Copy carries over.
		/// </summary>
		[SerializeField] private ActorId targetId;

		#endregion

		#region Properties
		public ActorId SlotId { get; set; }

		public ActorId TargetId
		{
			get { return targetId; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Cheap pre-filter on a villager alone, with no partner known yet: false rules the
		/// villager out of being the target of this connection.
		/// </summary>
		public abstract bool CouldBeTargeted(Villager.Villager potentialTargetedVillager);

		/// <summary>
		/// Cheap pre-filter on a villager alone for the slot that holds this connection: false
		/// rules the villager out of it.
		/// </summary>
		public abstract bool CouldBeTargeting(Villager.Villager potentialTargetingVillager);

		/// <summary>
		/// Copies all elements from the given condition to this.
		/// </summary>
		/// <param name="conditionToCopy"></param>
		public virtual void Copy(EventSlotConnection conditionToCopy)
		{
			this.targetId = conditionToCopy.targetId;
		}

		/// <summary>
		/// Return if <see cref="villagerInThisSlot"/> could occupy the same slot as <see cref="villagerTargeted"/> is in another slot.
		/// </summary>
		/// <returns></returns>
		public virtual bool CanBeTargeting(Villager.Villager villagerInThisSlot, Villager.Villager villagerTargeted)
		{
			// Rejects a missing villager on either side and a villager paired with itself, so one
			// villager never fills both linked slots. Derived classes call this with the arguments
			// swapped, which is harmless because the check is symmetric.
			if (villagerTargeted == null || villagerInThisSlot == null || villagerTargeted == villagerInThisSlot)
				return false;
			else
				return true;
		}

		/// <summary>
		/// Checks if villagerToReplace fit in the given slot, if true sends the found candidate.
		/// <br>This is mainly used with to try to replacing a villager that index changed, because we couldn't do it in the same time as the index as it may be false because of the current condition as <see cref="EventOwner.UpdateTargetSlots"/> is processed one by one (could add check to update everything at once if needed).</br>
		/// </summary>
		/// <returns></returns>
		public virtual bool CanFindConnection(Villager.Villager potentialVillager, List<Villager.Villager> slotCandidates)
		{
			// Find returns the matching villager or null, and the result is used as a bool, which
			// relies on the Villager type converting to bool (as Unity objects do). The candidate
			// equal to potentialVillager is skipped.
			return slotCandidates.Find(candidat => candidat != potentialVillager && CanBeTargeting(potentialVillager, candidat));
		}

		public virtual void Init()
		{
		}

		/// <summary>
		/// Check if the given villager is compatible with <see cref="eventSlots"/>.<see cref="TargetId"/> slot villager.
		/// </summary>
		/// <returns></returns>
		public virtual bool IsRelativeConditionMet(Villager.Villager potentialVillager, Dictionary<ActorId, EventSlot> eventSlots)
		{
			//If the villager is not in the target slot, every connection check must return false.
			EventSlot targetSlot = eventSlots[TargetId];

			if (targetSlot.Villager == null)
			{
				// An empty target slot is logged as an error and fails the check, so slots must be
				// filled in target order before dependent slots are checked.
				TPLib.TPSingleton<Town.TownManager>.Instance.EventOwner.LogError($"{GetType().Name} could not be right because {TargetId} slot is empty.", TPLib.Log.CLogLevel.Error);
				return false;
			}

			return CanBeTargeting(potentialVillager, targetSlot.Villager);
		}

		/// <summary>
		/// Get localized text for event tooltip.
		/// </summary>
		/// <returns></returns>
		public virtual string GetLocalizedTextForEventTooltip(Villager.Villager villager)
		{
			// An empty string means this connection adds nothing to the tooltip; only the social
			// relation connection overrides it.
			return string.Empty;
		}

		/// <summary>
		/// Makes a blank instance of the same concrete type, which Copy then fills; Copy needs both
		/// to share that type.
		/// </summary>
		public abstract EventSlotConnection CreateInstance();

		#endregion
	}

	/// <summary>
	/// Checks if the 2 villagers are married.
	/// </summary>
	[Serializable]
	public class MarriedEventSlotConnection : EventSlotConnection
	{
		#region Fields

		/// <summary>
		/// false does not require the villager to be single: any state other than married to the
		/// target passes.
		/// </summary>
		[SerializeField, Tooltip("If true the villager in the slot will have to be married TO the target, if false will have to not be married to the target (could be married to someone else).")]
		private bool isMarried;

		#endregion

		#region Methods

		public override bool CanBeTargeting(Villager.Villager villagerInThisSlot, Villager.Villager villagerTargeted)
		{
			// Children fail whenever isMarried is true and pass whenever it is false, without
			// checking the couple at all.
			if (!base.CanBeTargeting(villagerTargeted, villagerInThisSlot))
				return false;

			//If they are children, they must not be married.
			if (villagerInThisSlot.Family.IsChild(villagerInThisSlot))
				return !isMarried;
			else
			{
				//If they should not be married together, we check if A is married to B (using the partner check instead of IsMarriedTo because the couple could still be valid was two checks).
				if (isMarried)
					return villagerInThisSlot.Family.MarriedCouple.IsMarried() && villagerInThisSlot.Family.MarriedCouple.GetPartner(villagerInThisSlot) == villagerTargeted;
				else
					return !villagerInThisSlot.Family.MarriedCouple.IsMarried() || villagerInThisSlot.Family.MarriedCouple.GetPartner(villagerInThisSlot) != villagerTargeted;
			}
		}

		public override void Copy(EventSlotConnection conditionToCopy)
		{
			base.Copy(conditionToCopy);

			MarriedEventSlotConnection copiedCondition = conditionToCopy as MarriedEventSlotConnection;
			// The cast yields null for a different subclass, and the next line then throws, so
			// Copy must only get an instance of the same type.
			this.isMarried = copiedCondition.isMarried;
		}

		/// <summary>
		/// Only the married requirement filters here: a married adult can be a target, and anyone
		/// passes when isMarried is false.
		/// </summary>
		public override bool CouldBeTargeted(Villager.Villager potentialTargetedVillager)
		{
			//If married is required, the villager must be an adult that is married, otherwise we don't care.
			if (isMarried && (potentialTargetedVillager.Family.IsChild(potentialTargetedVillager) || !potentialTargetedVillager.Family.MarriedCouple.IsMarried()))
				return false;
			else
				return true;
		}

		public override bool CouldBeTargeting(Villager.Villager potentialTargetingVillager)
		{
			//If married is required, the villager must be an adult that is married, otherwise we don't care.
			if (isMarried && (potentialTargetingVillager.Family.IsChild(potentialTargetingVillager) || !potentialTargetingVillager.Family.MarriedCouple.IsMarried()))
				return false;
			else
				return true;
		}

		public override EventSlotConnection CreateInstance()
		{
			return new MarriedEventSlotConnection();
		}
		#endregion
	}

	/// <summary>
	/// Checks if the 2 villagers are parent/child.
	/// </summary>
	[Serializable]
	public class ParentEventSlotConnection : EventSlotConnection
	{
		#region Fields

		[SerializeField, Tooltip("If true the villager in the slot will have to be the parent OF the target, if false will have to not be the parent of the target (could be the parent of someone else or nobody).")]
		private bool isParent = true;

		#endregion

		#region Methods

		public override bool CanBeTargeting(Villager.Villager villagerInThisSlot, Villager.Villager villagerTargeted)
		{
			if (!base.CanBeTargeting(villagerTargeted, villagerInThisSlot))
				return false;

			// A null Children list counts as having no children rather than throwing.
			bool isParentOfTargeted = villagerInThisSlot.Legacy.Relative.Children != null && villagerInThisSlot.Legacy.Relative.Children.Contains(villagerTargeted);
			// Equivalent to isParent == isParentOfTargeted.
			return (isParent && isParentOfTargeted) || (!isParent && !isParentOfTargeted);
		}

		public override void Copy(EventSlotConnection conditionToCopy)
		{
			base.Copy(conditionToCopy);

			ParentEventSlotConnection copiedCondition = conditionToCopy as ParentEventSlotConnection;
			this.isParent = copiedCondition.isParent;
		}

		public override bool CouldBeTargeted(Villager.Villager potentialTargetedVillager)
		{
			// A target whose parents are unknown cannot be anyone's child, so it is excluded only
			// when being the parent is required.
			if (isParent && !potentialTargetedVillager.Legacy.Relative.ParentsKnown)
				return false;
			else
				return true;
		}

		public override bool CouldBeTargeting(Villager.Villager potentialTargetingVillager)
		{
			// A villager with a null or empty Children list cannot be a parent, so it is excluded
			// only when being the parent is required.
			if (isParent && (potentialTargetingVillager.Legacy.Relative.Children == null || potentialTargetingVillager.Legacy.Relative.Children.Count == 0))
				return false;
			else
				return true;
		}

		public override EventSlotConnection CreateInstance()
		{
			return new ParentEventSlotConnection();
		}

		#endregion
	}

	/// <summary>
	/// Checks if the two villagers are relative to each other.
	/// </summary>
	[Serializable]
	public class RelatedEventSlotConnection : EventSlotConnection
	{
		#region Fields

		[SerializeField, Tooltip("If true the villager in the slot will have to a relative of the target (married, parent/child, sibling, step sibling), if false will have to not be related to the target.")]
		private bool isRelated;

		#endregion

		#region Methods

		public override bool CanBeTargeting(Villager.Villager villagerInThisSlot, Villager.Villager villagerTargeted)
		{
			if (!base.CanBeTargeting(villagerTargeted, villagerInThisSlot))
				return false;

			// Any one link is enough. Sharing the same Family object counts as married, and a
			// shared parent counts as a step sibling.
			bool isRelatedToTargeted = (villagerInThisSlot.Legacy.Relative.Children != null && villagerInThisSlot.Legacy.Relative.Children.Contains(villagerTargeted))	  // Parent
			 						  || (villagerInThisSlot.Legacy.Relative.ParentPartner == villagerTargeted)													  // Parent
									  || (villagerInThisSlot.Legacy.Relative.ParentOwner == villagerTargeted)													  // Parent
									  || (villagerInThisSlot.Legacy.Relative.IsSibling(villagerTargeted))														  // Sibling
									  || (villagerInThisSlot.Legacy.Relative.GetSharedParent(villagerTargeted) != null)											  // Step sibling
									  || (villagerInThisSlot.Family == villagerTargeted.Family);																	// Married
			// With isRelated false, the villager passes only when none of the links above holds.
			return isRelated == isRelatedToTargeted;
		}

		public override void Copy(EventSlotConnection conditionToCopy)
		{
			base.Copy(conditionToCopy);

			RelatedEventSlotConnection copiedCondition = conditionToCopy as RelatedEventSlotConnection;
			this.isRelated = copiedCondition.isRelated;
		}

		/// <summary>
		/// No villager can be ruled out alone, since being related depends on the pair; only
		/// CanBeTargeting decides.
		/// </summary>
		public override bool CouldBeTargeted(Villager.Villager potentialTargetedVillager)
		{
			return true;
		}

		public override bool CouldBeTargeting(Villager.Villager potentialTargetingVillager)
		{
			return true;
		}

		public override EventSlotConnection CreateInstance()
		{
			return new RelatedEventSlotConnection();
		}
		#endregion
	}

	/// <summary>
	/// Checks if the two villagers are brother/sister
	/// </summary>
	[Serializable]
	public class SiblingEventSlotConnection : EventSlotConnection
	{
		#region Fields

		[SerializeField, Tooltip("If true the villager in the slot will have to be the brother or the sister (sibling) OF the target, if false will have to not be the sibling of the target (could be the sibling of someone else or nobody).")]
		private bool isSibling = true;

		#endregion

		#region Methods

		public override bool CanBeTargeting(Villager.Villager villagerInThisSlot, Villager.Villager villagerTargeted)
		{
			if (!base.CanBeTargeting(villagerTargeted, villagerInThisSlot))
				return false;

			// Being a sibling depends entirely on Relative.IsSibling.
			bool isSiblingOfTargeted = villagerInThisSlot.Legacy.Relative.IsSibling(villagerTargeted);

			return (isSibling && isSiblingOfTargeted) || (!isSibling && !isSiblingOfTargeted);
		}

		public override void Copy(EventSlotConnection conditionToCopy)
		{
			base.Copy(conditionToCopy);

			SiblingEventSlotConnection copiedCondition = conditionToCopy as SiblingEventSlotConnection;
			this.isSibling = copiedCondition.isSibling;
		}

		public override bool CouldBeTargeted(Villager.Villager potentialTargetedVillager)
		{
			// When siblings are required, parents must be known and both ParentPartner and
			// ParentOwner need at least 2 children. With exactly 1 child, that child is the
			// villager itself, so no sibling exists. These checks are only reached after
			// ParentsKnown is true.
			if (isSibling && (!potentialTargetedVillager.Legacy.Relative.ParentsKnown || potentialTargetedVillager.Legacy.Relative.ParentPartner.Legacy.Relative.Children == null || potentialTargetedVillager.Legacy.Relative.ParentPartner.Legacy.Relative.Children.Count <= 1 || potentialTargetedVillager.Legacy.Relative.ParentOwner.Legacy.Relative.Children == null || potentialTargetedVillager.Legacy.Relative.ParentOwner.Legacy.Relative.Children.Count <= 1))
				return false;
			else
				return true;
		}

		public override bool CouldBeTargeting(Villager.Villager potentialTargetingVillager)
		{
			if (isSibling && (!potentialTargetingVillager.Legacy.Relative.ParentsKnown || potentialTargetingVillager.Legacy.Relative.ParentPartner.Legacy.Relative.Children == null || potentialTargetingVillager.Legacy.Relative.ParentPartner.Legacy.Relative.Children.Count <= 1 || potentialTargetingVillager.Legacy.Relative.ParentOwner.Legacy.Relative.Children == null || potentialTargetingVillager.Legacy.Relative.ParentOwner.Legacy.Relative.Children.Count <= 1))
				return false;
			else
				return true;
		}

		public override EventSlotConnection CreateInstance()
		{
			return new SiblingEventSlotConnection();
		}
		#endregion
	}

	/// <summary>
	/// Checks if the related villager has a positive relation with the villager with the target ID.
	/// </summary>
	[Serializable]
	public class SocialRelationEventSlotConnection : EventSlotConnection
	{
		[SerializeField] private bool hasSocialRelation = true;
		[SerializeField] private Villager.SocialRelation.SocialRelationOwner.EnumCategory specificRelationCategory;
		[SerializeField] private bool checkSpecificLevel;
		[SerializeField] private TPHelpers.E_GenericComparison levelComparison = TPHelpers.E_GenericComparison.Equal;
		[SerializeField] private int specificLevel;

		/// <summary>
		/// Reused across reads so the property does not allocate a new builder each time; it is
		/// cleared before every use.
		/// </summary>
		StringBuilder explicativeString = new StringBuilder();
		private string ExplicativeString
		{
			get
			{
				if (explicativeString == null)
					explicativeString = new StringBuilder();
				else
					explicativeString.Clear();

				// The message is hard-coded English, not localized. Example: "Need to have a
				// <b>Friend</b> level equal <b>2</b> relation with <b>ActorA</b>."
				explicativeString.Append("Need to " + (hasSocialRelation ? "have" : "not have") + " a ");

				if (specificRelationCategory != Villager.SocialRelation.SocialRelationOwner.EnumCategory.None)
					explicativeString.Append("<b>" + specificRelationCategory.ToString() + "</b> ");

				if (checkSpecificLevel)
					explicativeString.Append($"level {levelComparison.ToText()} <b>{specificLevel}</b> ");

				explicativeString.Append("relation with <b>" + TargetId.ToString() + "</b>.");

				return explicativeString.ToString();
			}
		}


		public override bool CanBeTargeting(Villager.Villager villagerInThisSlot, Villager.Villager villagerTargeted)
		{
			if (!base.CanBeTargeting(villagerTargeted, villagerInThisSlot))
				return false;

			// The lookup passes None as the category so any relation is returned; the category is
			// filtered on the next line.
			Villager.SocialRelation.Relation socialRelation = villagerInThisSlot.SocialRelations.GetRelationWith(villagerTargeted, Villager.SocialRelation.SocialRelationOwner.EnumCategory.None);

			bool isInRelation;
			// A None specificRelationCategory means any category matches.
			isInRelation = socialRelation != null && (specificRelationCategory == Villager.SocialRelation.SocialRelationOwner.EnumCategory.None || specificRelationCategory == socialRelation.Category);

			if (isInRelation)
				isInRelation = !checkSpecificLevel || socialRelation.Level.GenericComparison(specificLevel, levelComparison);

			// With hasSocialRelation false, the villager passes if it has no relation with the
			// target, a relation of another category, or a level that fails the comparison.
			return hasSocialRelation == isInRelation;
		}

		public override void Copy(EventSlotConnection conditionToCopy)
		{
			base.Copy(conditionToCopy);

			SocialRelationEventSlotConnection copiedCondition = conditionToCopy as SocialRelationEventSlotConnection;
			this.hasSocialRelation = copiedCondition.hasSocialRelation;
			this.specificRelationCategory = copiedCondition.specificRelationCategory;
			this.checkSpecificLevel = copiedCondition.checkSpecificLevel;
			this.specificLevel = copiedCondition.specificLevel;
			this.levelComparison = copiedCondition.levelComparison;
		}

		public override bool CouldBeTargeted(Villager.Villager potentialTargetedVillager)
		{
			// A villager with no relations at all, or none of the required category, cannot take
			// part when a relation is required.
			if (hasSocialRelation && (potentialTargetedVillager.SocialRelations.Relations.Count == 0 || (specificRelationCategory != Villager.SocialRelation.SocialRelationOwner.EnumCategory.None && !potentialTargetedVillager.SocialRelations.HasRelationOfCategory(specificRelationCategory))))
				return false;
			else
				return true;
		}

		public override bool CouldBeTargeting(Villager.Villager potentialTargetingVillager)
		{
			if (hasSocialRelation && (potentialTargetingVillager.SocialRelations.Relations.Count == 0 || (specificRelationCategory != Villager.SocialRelation.SocialRelationOwner.EnumCategory.None && !potentialTargetingVillager.SocialRelations.HasRelationOfCategory(specificRelationCategory))))
				return false;
			else
				return true;
		}

		public override string GetLocalizedTextForEventTooltip(Villager.Villager villager)
		{
			// The category is only shown in the tooltip when a relation of that category is
			// required.
			if (specificRelationCategory == Villager.SocialRelation.SocialRelationOwner.EnumCategory.None || !hasSocialRelation)
				return $"<b>{TPLib.Localization.Localizer.Get("EventTooltip_Relation")}</b>";
			else
				return $"<b>{TPLib.Localization.Localizer.Get("EventTooltip_Relation")}</b> ({TPLib.Localization.Localizer.Get($"SocialRelation_Type_{specificRelationCategory}")})";
		}

		public override EventSlotConnection CreateInstance()
		{
			return new SocialRelationEventSlotConnection();
		}
	}
}
