using System;
using Framework.Save;
using Kingdom.Application.Generic;
using Kingdom.Run.Couple.Affection;
using Kingdom.Run.Resource;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Affinity;
using TPLib;

namespace Kingdom.Run.Couple
{
	/// <summary>
	/// Base for both kinds of couple. Id and UniqueId are derived from the two members and must be
	/// rebuilt whenever they change.
	/// </summary>
	public abstract class Couple : ISerializable, IResourceProducer
	{
		#region Events

		/// <summary>
		/// Static and shared by every couple, so listeners on it hear from all housed couples, not
		/// one instance.
		/// </summary>
		public static event Action OnHousedCoupleRiskCouldChanged = delegate { };

		public event Action OnThisCoupleRiskCouldChanged = delegate { };
        
		public event Action OnMaritalSituationChanged = delegate { };

		public event Action OnOwnerChanged = delegate { };

		public event Action OnPartnerChanged = delegate { };

		#endregion

		#region Properties

		public string Id { get; protected set; }

		public Villager.Villager Owner { get; private set; }

		public Villager.Villager Partner { get; private set; }

		public CoupleAffection CoupleAffection { get; protected set; }

		public CoupleAffinity CoupleAffinity { get; protected set; }

		public UniqueIdentifier UniqueId { get; set; }

		#endregion

		#region Constructors

		protected Couple(Villager.Villager owner, Villager.Villager partner = null)
		{
			Owner = owner;
			Partner = partner;
			UpdateId();
			// This is redundant, since UpdateId already assigns UniqueId. It is kept so the
			// identifier always matches Id after construction.
			UniqueId = new UniqueIdentifier(typeof(Couple).Name, Int32.MinValue, Id);
			CoupleAffection = new CoupleAffection(this);
			CoupleAffinity = new CoupleAffinity(this);
			// Affection, affinity and marital changes all route to one risk notification, because
			// IsAtRisk reads all three.
			CoupleAffection.OnAffectionChanged += TriggerRiskCouldChanged;
			CoupleAffinity.OnAffinityChanged += TriggerRiskCouldChanged;
			OnMaritalSituationChanged += TriggerRiskCouldChanged;
			// These handlers are removed on restart by CheckOnRestart, so couples from the old
			// scene do not keep firing.
			TPSingleton<SceneLoader>.Instance.OnRestart += CheckOnRestart;
		}

		#endregion

		/// <summary>
		/// Returns the other member, or null when the villager is not in this couple. It also
		/// returns null when the villager is the owner and there is no partner.
		/// </summary>
		public Villager.Villager GetPartner(Villager.Villager villager)
		{
			if(villager == Owner)
			{
				return Partner;
			}
			if(villager == Partner)
			{
				return Owner;
			}
			return null;
		}

		/// <summary>
		/// Check if the villager is in the couple.
		/// </summary>
		/// <param name="villager"> The villager to check. </param>
		/// <returns> True if the villager is in the couple, false otherwise. </returns>
		public virtual bool IsInCouple(Villager.Villager villager)
		{
			return IsOwner(villager) || IsPartner(villager);
		}

		/// <summary>
		/// Check if one of the villagers is in the couple.
		/// </summary>
		/// <param name="firstVillager"> The first villager to check. </param>
		/// <param name="secondVillager"> The second villager to check. </param>
		/// <returns> True if one of the villagers is in the couple, false otherwise. </returns>
		public virtual bool IsSomeoneInCouple(Villager.Villager firstVillager, Villager.Villager secondVillager)
		{
			return IsInCouple(firstVillager) || IsInCouple(secondVillager);
		}

		/// <summary>
		/// Check if both villagers are in the couple.
		/// </summary>
		/// <param name="firstVillager"> The first villager to check. </param>
		/// <param name="secondVillager"> The second villager to check. </param>
		/// <returns> True if both villagers are in the couple, false otherwise. </returns>
		public virtual bool AreInCouple(Villager.Villager firstVillager, Villager.Villager secondVillager)
		{
			return IsInCouple(firstVillager) && IsInCouple(secondVillager);
		}

		/// <summary>
		/// Check if the couple is at risk to break up
		/// </summary>
		/// <returns> true if the couple is at risk </returns>
		public virtual bool IsAtRisk()
		{
			// A couple is at risk only when it is married and both affection and affinity are
			// strictly below their thresholds. A low value on one measure alone is not enough.
			return IsMarried() && CoupleAffection.GetAffection() < TPSingleton<TownManager>.Instance.DatingOwner.CoupleHistorySettings.AffectionRiskValue
			                   && CoupleAffinity.GetAffinity() < TPSingleton<TownManager>.Instance.DatingOwner.CoupleHistorySettings.AffinityRiskValue;
		}

		/// <summary>
		/// Check if the couple is married
		/// </summary>
		public abstract bool IsMarried();
		/// <summary>
		/// Check if the villager is the owner.
		/// </summary>
		/// <param name="villager"> The villager to check. </param>
		/// <returns> True if the villager is the owner, false otherwise. </returns>
		public virtual bool IsOwner(Villager.Villager villager)
		{
			if(villager == null)
			{
				// IsInCouple and the pair checks reach this path, so passing a null villager to
				// any of them throws.
				throw new ArgumentException("Villager should not be null!");
			}
			return Owner == villager;
		}

		/// <summary>
		/// Check if the villager is the partner.
		/// </summary>
		/// <param name="villager"> The villager to check. </param>
		/// <returns> True if the villager is the partner, false otherwise. </returns>
		public virtual bool IsPartner(Villager.Villager villager)
		{
			if(villager == null)
			{
				throw new ArgumentException("Villager should not be null!");
			}
			return Partner == villager;
		}

		/// <summary>
		/// Swap the owners of the couple.
		/// </summary>
		public virtual void SwitchOwnership()
		{
			// An owner-only couple has no one to swap with, so this does nothing.
			if(Partner == null)
			{
				return;
			}
			Villager.Villager tempVillager = Owner;
			Owner = Partner;
			Partner = tempVillager;
			// Affinity caches which villager sits in which role, so it must be rebuilt after the
			// swap.
			CoupleAffinity.InitVillagers();
		}

		/// <summary>
		/// Couples add nothing of their own, so production passes through unchanged.
		/// </summary>
		public int GetResourceProduction(int baseVal)
		{
			return baseVal;
		}

		#region Serialization

		public virtual void Deserialize(ISerializedData serializedData)
		{
			// Only affection is restored here. Members and affinity are left to the derived types.
			if(serializedData is CoupleSerialized couple)
			{
				if(couple.CoupleAffectionSerialized != null)
				{
					if(CoupleAffection == null)
					{
						CoupleAffection = new CoupleAffection(this);
					}
					CoupleAffection.Deserialize(couple.CoupleAffectionSerialized);
				}
			}
		}

		public abstract ISerializedData Serialize();

		public abstract class CoupleSerialized : ISerializedData
		{
			public string OwnerId { get; set; }

			public string PartnerId { get; set; }

			public CoupleAffection.CoupleAffectionSerialized CoupleAffectionSerialized { get; set; }
		}

		#endregion

		public virtual void UpdateId()
		{
			if(Partner == null)
			{
				// A single-member couple takes the owner's Id, so Owner must not be null.
				Id = Owner.Id;
			}
			else
			{
				// Orders the two Ids so the couple Id is the same whichever member is owner. For
				// example, "b" with "a" gives "ab".
				if(String.Compare(Owner.Id, Partner.Id) > 0) // The following alphabetical order.
				{
					Id = Partner.Id + Owner.Id;
				}
				else
				{
					Id = Owner.Id + Partner.Id;
				}
			}
			UniqueId = new UniqueIdentifier(typeof(Couple).Name, Int32.MinValue, Id);
		}


		/// <summary>
		/// Unlike SwitchOwnership, this does not call UpdateId, so callers must refresh the Id
		/// themselves if it has to follow the change.
		/// </summary>
		protected virtual void ChangeOwner(Villager.Villager newOwner)
		{
			if(newOwner == Owner)
			{
				return;
			}
			Owner = newOwner;
			OnOwnerChanged.Invoke();
		}

		protected virtual void ChangePartner(Villager.Villager newPartner)
		{
			if(newPartner == Partner)
			{
				return;
			}
			Partner = newPartner;
			OnPartnerChanged.Invoke();
		}

		protected void CheckOnRestart()
		{
			// Unsubscribes itself first, so each couple handles a restart at most once.
			TPSingleton<SceneLoader>.Instance.OnRestart -= CheckOnRestart;
			UnSubscribeEvents();
		}

		protected void TriggerRiskCouldChanged()
		{
			// Couples without a family are ignored. Only housed couples raise the shared static
			// event, while the per-couple event fires for any family.
			if (Owner?.Family == null)
			{
				return;
			}
			if (!Owner.Family.IsHomeless)
			{
				OnHousedCoupleRiskCouldChanged.Invoke();
			}
			OnThisCoupleRiskCouldChanged.Invoke();
		}

		protected void TriggerOnMaritalSituationChanged()
		{
			OnMaritalSituationChanged.Invoke();
		}

		protected virtual void UnSubscribeEvents()
		{
			if(CoupleAffection != null)
			{
				CoupleAffection.OnAffectionChanged -= TriggerRiskCouldChanged;
			}
			if(CoupleAffinity != null)
			{
				CoupleAffinity.OnAffinityChanged -= TriggerRiskCouldChanged;
			}
			OnMaritalSituationChanged -= TriggerRiskCouldChanged;
		}
	}
}
