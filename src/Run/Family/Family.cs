/*
 * Models a household: a married couple, a parent list, the children and the dwelling they share.
 * The constructor hooks each family to day ticks, where TryExpectBabyToday accumulates days and
 * rolls a chance once per full interval. TryExpectBaby then calls ExpectBaby on one partner's
 * traits, and WelcomeNewChild later strips the expecting-baby trait from both parents and asks the
 * villager owner to create the child. AddNewChildren and RemoveChild move children between
 * families and the dwelling's child slots, while CheckHomeless keeps the homeless trait in step
 * with whether the family has a dwelling. Static events and dev console commands expose family
 * changes and let cheats force these steps.
 */
using System;
using System.Collections.Generic;
using TPLib;
using TPLib.Debugging;
using TPLib.Debugging.Console;
using TPLib.Log;
using UnityEngine;
using Kingdom.Run.Couple;
using Kingdom.Run.House;
using Kingdom.Run.Timing;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Identity;
using Framework.Save;
using Kingdom.Run.Villager.Trait;
using Kingdom.Application.Generic;

namespace Kingdom.Run.Family
{
	/// <summary>
	/// A class that represent a marriage and the childs. It has a list of children and a married couple.
	/// The family defines what infos will need to be kept through each run of the characters.
	/// </summary>
	public class Family : ISerializable
	{
		public event Action OnChildrenChanged = () => { };
		public event Action OnBabyExpected = () => { };
		public event Action OnThisFamilyChanged = () => { };
		public event Action OnLiveableChanged = () => { };
		public event Action OnFamilyEmptied = () => { };
		public static event Action OnFamilyChanged = () => { };
		public static event Action<Family> OnFamilyTryToExpectBabyFailed = (_) => { };
		public static event Action OnForceExpectBaby = () => { };

		public ILiveable Liveable { get; protected set; }
		/// <summary>
		/// The family id is taken from its married couple.
		/// </summary>
		public string Id => MarriedCouple.Id;
		/// <summary>
		/// A family with no dwelling counts as homeless, so ChangeLiveable(null) makes every member
		/// homeless.
		/// </summary>
		public bool IsHomeless => Liveable == null;
		public MarriedCouple MarriedCouple { get; private set; } = null;
		public List<Villager.Villager> Parents { get; set; } = new List<Villager.Villager>();
		public List<Villager.Villager> Children { get; private set; } = new List<Villager.Villager>();

		#region Static - Constructor functions
		/// <summary>
		/// Any expecting-baby trait is cleared from both parents before the villager owner creates
		/// the child, and isAdoption is passed through unchanged.
		/// </summary>
		public static void WelcomeNewChild(Villager.Villager parentOwner, Villager.Villager parentPartner, bool isAdoption)
		{
			Trait expectBabyTrait = parentOwner.TraitsOwner.GetExpectingBabyTrait();
			if (expectBabyTrait != null)
			{
				parentOwner.TraitsOwner.RemoveTrait(expectBabyTrait.Id);
			}
			expectBabyTrait = parentPartner.TraitsOwner.GetExpectingBabyTrait();
			if (expectBabyTrait != null)
			{
				parentPartner.TraitsOwner.RemoveTrait(expectBabyTrait.Id);
			}

			int childNumber = UnityEngine.Random.Range(1, 2);
			for (int i = 0; i < childNumber; i++)
			{
				TPSingleton<TownManager>.Instance.VillagerOwner.CreateNewChild(parentOwner, parentPartner, isAdoption);
			}
		}
		public static void TriggerForceExpectBaby()
		{
			OnForceExpectBaby?.Invoke();
		}
		#endregion

		/// <summary>
		/// Used when a new couple is married by the player in the City scene
		/// </summary>
		public Family(Villager.Villager villager)
		{
			// Starts a one-member couple with a null partner. The day-tick and dwelling hooks
			// added here are removed by RemoveRefresh on restart; the restart hook itself is added
			// only when a scene loader exists, while the time manager is used without a check.
			MarriedCouple = new MarriedCouple(villager, null);
			Parents.Add(villager);

			TPSingleton<TimeManager>.Instance.OnAmountOfDaysPassed += TryExpectBabyToday;
			if (TPSingleton<SceneLoader>.Exist())
				TPSingleton<SceneLoader>.Instance.OnRestart += CheckOnRestart;

			// Re-evaluates the couple's resource production whenever the dwelling changes.
			OnLiveableChanged += MarriedCouple.CoupleAffection.UpdateResourceProduction;
		}
		public bool IsChild(Villager.Villager villager)
		{
			return Children.Contains(villager);
		}
		/// <summary>
		/// Add a child list to the child list already on the villager. And try to put them in their parents housing. If empty slot available : set direcltly its reference into the slot and its family in the villager child
		/// </summary>
		/// <param name="newChild"></param>
		public void AddNewChildren(Villager.Villager[] newChild)
		{
			// This is null when the family is homeless; child i may take slot i only while there
			// are more than i empty slots.
			ILiveableSlot[] emptyChildSlots = Liveable?.GetEmptyChildSlots();

			for (int i = 0; i < newChild.Length; i++)
			{
				// Example: with 3 children and 2 empty slots, children 0 and 1 join this family
				// and take the slots, and child 2 gets a family of its own. With no dwelling,
				// every child joins without a slot.
				if (Liveable == null || (emptyChildSlots != null && emptyChildSlots.Length > i))
				{
					Children.Add(newChild[i]);

					// Detaches the child from a different former family first, so that it isn't
					// listed as a child in two families; families are compared by hash code.
					if (newChild[i].Family != null && newChild[i].Family.GetHashCode() != this.GetHashCode() && newChild[i].Family.IsChild(newChild[i]))
					{
						newChild[i].Family.RemoveChild(newChild[i]);
					}
					newChild[i].Family = this;
					// Affectation dans une slot de maison si il y en a
					if (emptyChildSlots != null && emptyChildSlots.Length > i)
					{
						emptyChildSlots[i].ChangeVillager(newChild[i]);
					}
				}
				else
				{
					if (newChild[i].Family != null && newChild[i].Family.GetHashCode() != this.GetHashCode() && newChild[i].Family.IsChild(newChild[i]))
					{
						newChild[i].Family.RemoveChild(newChild[i]);
					}
					// No room is left, so the child becomes the head of a new one-member family.
					newChild[i].Family = new Family(newChild[i]);
				}
				// Runs on whichever family the child ended in, updating the homeless trait of all
				// that family's members.
				newChild[i].Family.CheckHomeless();
			}
			OnChildrenChanged.Invoke();
		}

		/// <summary>
		/// Swap old house for a new house and create or update household
		/// </summary>
		public void ChangeLiveable(ILiveable newLiveable)
		{
			// Assigning the same dwelling does nothing, so no events fire.
			if (Liveable != newLiveable)
			{
				Liveable = newLiveable;
				CheckHomeless();
				OnLiveableChanged.Invoke();
			}
		}

		/// <summary>
		/// Check if each thing of this couple is homeless and apply trait accordingly
		/// </summary>
		public void CheckHomeless()
		{
			// Children are only checked when a couple exists.
			if (MarriedCouple != null)
			{
				if (MarriedCouple.Owner != null)
					CheckVillagerHomeless(MarriedCouple.Owner);
				if (MarriedCouple.Partner != null)
					CheckVillagerHomeless(MarriedCouple.Partner);
				if (Children != null && Children.Count > 0)
				{
					for (int i = 0; i < Children.Count; i++)
					{
						CheckVillagerHomeless(Children[i]);
					}
				}
			}
		}

		public void TriggerFamilyChanged()
		{
			OnThisFamilyChanged.Invoke();
			OnFamilyChanged.Invoke();
		}

		/// <summary>
		/// Returns early and raises the static failure event when the couple can't expect a baby.
		/// Couples flagged IsHomoparental go through adoption and the rest through procreation.
		/// </summary>
		public void TryExpectBaby()
		{
			if (!MarriedCouple.CanExpectBaby())
			{
				OnFamilyTryToExpectBabyFailed(this);
				return;
			}

			if (MarriedCouple.IsHomoparental)
			{
				ExpectBabyAdopt();
			}
			else
			{
				ExpectBabyProcreate();
			}

			OnBabyExpected?.Invoke();
		}

		/// <summary>
		/// A null child or a villager who isn't a child here is logged and ignored; otherwise
		/// RemoveChild detaches it.
		/// </summary>
		public void EmancipateChild(Villager.Villager child)
		{
			if (child == null)
			{
				TPSingleton<TownManager>.Instance.LogError("Child is null --> Abort emancipation.");
				return;
			}

			if (!IsChild(child))
			{
				TPSingleton<TownManager>.Instance.Log("Try to emancipate " + child.Id + " from family " + Id + " but not in child list --> Abort emancipation.", CLogLevel.Info, false);
				return;
			}

			TPSingleton<TownManager>.Instance.Log(child.Id + " leaves the family " + Id + " and create a new one.", CLogLevel.Debug, false);
			RemoveChild(child);
		}

		public void WelcomeNewChild(bool isAdoption)
		{
			// On the dev console path it refuses with the couple's details when no baby is
			// possible. Adoption passes the owner and then the partner as parents.
			if (!MarriedCouple.CanExpectBaby())
			{
				TPSingleton<DebugManager>.Instance.LogDevConsoleError("This couple can't have a baby. " + MarriedCouple.CanExpectBabyDetails());
				return;
			}

			if (isAdoption)
				WelcomeNewChild(MarriedCouple.Owner, MarriedCouple.Partner, true);
			else
			{
				// For procreation the female member is passed as the first parent: the owner if
				// she is female, otherwise the partner.
				Villager.Villager parentOwner = MarriedCouple.Owner.Identity.PhysicalIdentity.Female ? MarriedCouple.Owner : MarriedCouple.Partner;
				WelcomeNewChild(parentOwner, (parentOwner == MarriedCouple.Owner ? MarriedCouple.Partner : MarriedCouple.Owner), false);
			}
		}
		/// <summary>
		/// Remove a child from its family and set a new family for it
		/// </summary>
		public void RemoveChild(Villager.Villager child)
		{
			// The slot is found through child.Family before that field is cleared below, so this
			// order matters. The slot that holds this child is emptied.
			Children.Remove(child);
			//Remove from house if he lived there
			if (child.Family?.Liveable?.ChildSlots != null)
			{
				Array.Find(child.Family.Liveable.ChildSlots, childSlot => childSlot.Villager == child)?.ChangeVillager(null);
			}

			child.Family = null;
			OnChildrenChanged.Invoke();
			// A family left with no parents and no children raises OnFamilyEmptied.
			if (Parents.Count == 0 && Children.Count == 0)
			{
				OnFamilyEmptied?.Invoke();
			}
		}
		/// <summary>
		/// Return a list of each existing villager of this family
		/// </summary>
		/// <returns></returns>
		public List<Villager.Villager> GetVillagerList()
		{
			// Children come first, then the owner and the partner when present; Parents is not
			// consulted.
			List<Villager.Villager> villagerList = new List<Villager.Villager>();
			for (int i = 0; i < Children.Count; i++)
			{
				villagerList.Add(Children[i]);
			}
			if (MarriedCouple != null)
			{
				if (MarriedCouple.Owner != null)
					villagerList.Add(MarriedCouple.Owner);
				if (MarriedCouple.Partner != null)
					villagerList.Add(MarriedCouple.Partner);
			}
			return villagerList;
		}

		/// <summary>
		/// Check the existence of a homeless trait and apply it if the villager houseless OR remove it if they found a house
		/// </summary>
		/// <param name="villager"></param>
		protected void CheckVillagerHomeless(Villager.Villager villager)
		{
			// Adds the homeless trait only if it is missing and removes it only if it is present,
			// so repeated calls don't stack or fail.
			Trait homelessTrait = TPSingleton<TownManager>.Instance.TraitItems.HomelessTrait;
			if (villager.IsHomeless)
			{
				if (!villager.TraitsOwner.HasTrait(homelessTrait.Id))
				{
					villager.TraitsOwner.AddTraits(new[] { homelessTrait });
				}
			}
			else if (villager.TraitsOwner.HasTrait(homelessTrait.Id))
			{
				villager.TraitsOwner.RemoveTrait(homelessTrait.Id);
			}
		}
		#region Private Methods
		/// <summary>
		/// Unsubscribes itself before RemoveRefresh so that the constructor's day-tick and dwelling
		/// hooks are dropped once.
		/// </summary>
		private void CheckOnRestart()
		{
			TPSingleton<SceneLoader>.Instance.OnRestart -= CheckOnRestart;
			RemoveRefresh();
		}

		private void ExpectBabyAdopt()
		{
			MarriedCouple.Owner.TraitsOwner.ExpectBaby(false, MarriedCouple.Partner);
		}
		private void ExpectBabyProcreate()
		{
			// The female member carries the expectation, and the other member is named as the
			// second parent.
			var dataOwner = MarriedCouple.Owner.Identity.PhysicalIdentity.Female ? MarriedCouple.Owner : MarriedCouple.Partner;
			dataOwner.TraitsOwner.ExpectBaby(true, MarriedCouple.Owner.Identity.PhysicalIdentity.Female ? MarriedCouple.Partner : MarriedCouple.Owner);
		}

		private void RemoveRefresh()
		{
			TPSingleton<TimeManager>.Instance.OnAmountOfDaysPassed -= TryExpectBabyToday;
			OnLiveableChanged -= MarriedCouple.CoupleAffection.UpdateResourceProduction;
		}

		/// <summary>
		/// Days accumulate across ticks, and the interval is subtracted rather than zeroed so the
		/// surplus carries over. With an interval of 10 and a counter at 8, a tick of 5 gives 13, a
		/// roll happens and 3 remain. There is at most one roll per tick.
		/// </summary>
		private void TryExpectBabyToday(int daysPassed)
		{
			MarriedCouple.TryToExpectABabyCurrentTime += daysPassed;
			if (MarriedCouple.TryToExpectABabyCurrentTime >= TPSingleton<TownManager>.Instance.DatingOwner.CoupleParenthoodSettings.TryToExpectABabyTime)
			{
				// Security
				MarriedCouple.TryToExpectABabyCurrentTime -= TPSingleton<TownManager>.Instance.DatingOwner.CoupleParenthoodSettings.TryToExpectABabyTime;

				// A value in [0, 1] is compared to the chances; with chances of 0.3, the roll
				// succeeds when the value is below 0.3.
				float random = UnityEngine.Random.Range(0f, 1f);
				float babyChances = MarriedCouple.GetExpectBabyChances();

				if (random < babyChances)
				{
					TryExpectBaby();
				}
			}
		}

		#endregion

		/// <summary>
		/// Adding a parent already listed does nothing.
		/// </summary>
		public void AddParent(Villager.Villager parent)
		{
			if (!Parents.Contains(parent))
			{
				Parents.Add(parent);
			}
		}

		/// <summary>
		/// Raises OnFamilyEmptied whenever both lists end up empty, even if the parent wasn't
		/// listed.
		/// </summary>
		public void RemoveParent(Villager.Villager parent)
		{
			if (Parents.Contains(parent))
			{
				Parents.Remove(parent);
			}
			if (Parents.Count == 0 && Children.Count == 0)
			{
				OnFamilyEmptied?.Invoke();
			}
		}

		/// <summary>
		/// Cheat command that chooses adoption when the villager and the partner share the same
		/// Female flag and procreation otherwise; unlike TryExpectBaby, it doesn't raise
		/// OnBabyExpected.
		/// </summary>
		[DevConsoleCommand("FamilyExpectBaby", Options = DevConsoleCommandOptions.CheatsOnly)]
		public static void DBG_FamilyExpectBaby([StringConverterAttribute(typeof(StringToFamilyOwnerIdConverter))] string familyId)
		{
			var villager = Identity.GetVillagerById(familyId);
			if (villager == null)
			{
				TPSingleton<DebugManager>.Instance.LogDevConsoleError("The villager " + familyId + " does not exist.");
				return;
			}

			if (!villager.Family.MarriedCouple.CanExpectBaby())
			{
				TPSingleton<DebugManager>.Instance.LogDevConsoleError("The family of " + familyId + " can not expect a baby. " + villager.Family.MarriedCouple.CanExpectBabyDetails());
				return;
			}

			if (villager.Identity.PhysicalIdentity.Female == villager.Family.MarriedCouple.Partner.Identity.PhysicalIdentity.Female)
			{
				villager.Family.ExpectBabyAdopt();
			}
			else
			{
				villager.Family.ExpectBabyProcreate();
			}
		}


		[DevConsoleCommand("FamilyProcreate", Options = DevConsoleCommandOptions.CheatsOnly)]
		public static void DBG_FamilyProcreate([StringConverterAttribute(typeof(StringToFamilyOwnerIdConverter))] string familyId)
		{
			var villager = Identity.GetVillagerById(familyId);
			if (villager != null)
			{
				villager.Family.WelcomeNewChild(false);
			}
		}

		[DevConsoleCommand("FamilyAdopt", Options = DevConsoleCommandOptions.CheatsOnly)]
		public static void DBG_FamilyAdopt([StringConverterAttribute(typeof(StringToFamilyOwnerIdConverter))] string familyId)
		{
			var villager = Identity.GetVillagerById(familyId);
			if (villager != null)
			{
				villager.Family.WelcomeNewChild(true);
			}
		}

		[DevConsoleCommand("FamilyGetChildList", Options = DevConsoleCommandOptions.CheatsOnly)]
		public static void DBG_FamilyGetChildList([StringConverterAttribute(typeof(StringToFamilyOwnerIdConverter))] string familyId)
		{
			var villager = Identity.GetVillagerById(familyId);
			if (villager != null)
			{
				TPDebug.Log("The family " + familyId + " has these childs:");
				for (int i = 0; i < villager.Family.Children.Count; i++)
				{
					TPSingleton<DebugManager>.Instance.LogDevConsole(villager.Family.Children[i].Id);
				}
			}
		}

		/// <summary>
		/// Builds the console's accepted entries: ids of living villagers who are the owner of a
		/// married couple.
		/// </summary>
		public class StringToFamilyOwnerIdConverter : StringToStringCollectionEntryConverter
		{
			protected override List<string> Entries
			{
				get
				{
					var list = new List<string>();
					for (int i = 0; i < TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers.Count; i++)
					{
						if (TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers[i].Family.MarriedCouple.IsOwner(TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers[i]) && TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers[i].Family.MarriedCouple.IsMarried())
						{
							list.Add(TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers[i].Id);
						}
					}
					return list;
				}
			}
		}

		#region save
		/// <summary>
		/// Stores the children by id only, and the couple serializes itself.
		/// </summary>
		public ISerializedData Serialize()
		{
			var childsId = new string[Children.Count];
			for (int i = 0; i < Children.Count; i++)
			{
				childsId[i] = Children[i].Id;
			}

			return new FamilySerialized()
			{
				ChildsId = childsId,
				MarriedCoupleSerialized = MarriedCouple.Serialize() as MarriedCouple.MarriedCoupleSerialized
			};
		}

		public void Deserialize(ISerializedData serializedData)
		{
			var familySerialized = serializedData as FamilySerialized;

			// Deserialize only data on Save owner during the save
			for (int childIndex = 0; childIndex < familySerialized.ChildsId.Length; childIndex++)
			{
				// Each child is looked up by id in the villager history and pointed back at this
				// family. MarriedCouple must already exist, which the constructor ensures.
				Children.Add(TPSingleton<TownManager>.Instance.VillagerOwner.VillagersHistory.Find(villager => villager.Id == familySerialized.ChildsId[childIndex]));
				Children[Children.Count - 1].Family = this;
			}
			MarriedCouple.Deserialize(familySerialized.MarriedCoupleSerialized);
		}

		public class FamilySerialized : ISerializedData
		{
			public string[] ChildsId { get; set; }
			public MarriedCouple.MarriedCoupleSerialized MarriedCoupleSerialized { get; set; }
		}

		#endregion
	}
}
