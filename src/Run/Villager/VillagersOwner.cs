/*
 * Keeps the town's villager roster as a ScriptableObject: the list of living villagers, a history
 * list that also keeps villagers who are no longer living, and the templates and name tables used
 * to build new ones. New villagers all enter through AddLivingVillager, which fills both lists and
 * raises the added and list-changed events; RemoveLivingVillager takes them out of the living list
 * only. Init resets both lists and, when there is no save data, builds the start villagers from
 * templates. Serialize and Deserialize store and rebuild the whole history in order. Static
 * dev-console commands drive the same paths through the TownManager singleton's owner to set up
 * test families.
 */
using System;
using System.Collections.Generic;
using Framework;
using Framework.Save;
using Kingdom.Run.House;
using Kingdom.Run.Villager.Trait;
using Kingdom.Run.Villager.Legacy;
using Kingdom.Run.Villager.FilterBar.VillagerGroups;
using Kingdom.Run.TownEvent;
using Kingdom.Run.Couple;
using Kingdom.Run.Road;
using Kingdom.Run.Town;
using Kingdom.Application.Generic;
using TPLib;
using TPLib.Debugging;
using TPLib.Debugging.Console;
using UnityEngine;
using System.Linq;
using Random = UnityEngine.Random;
using Kingdom.Run.Villager.Identity;

namespace Kingdom.Run.Villager
{
	[CreateAssetMenu(fileName = "Villagers Owner 01", menuName = "Kingdom/Villager/New VillagerOwner")]
	public class VillagersOwner : Owner, ISerializable
	{
		// Class to manipulate villager from coding point of view
		
		////////////////////////////////////////////////////////////////
		// EVENT

		public event Action<Villager> OnVillagerAdded = villager => { };
		/// <summary>
		/// The instance and static events start with empty handlers, so they are raised below
		/// without a null check.
		/// </summary>
		public event Action OnVillagerListChanged = () => { };
		public event Action<Villager> OnVillagerRemoved = villager => { };
		public event Action<Villager> OnNeighbourWelcomed = villager => { };
		public event Action<Couple.Couple> OnAffectionDroppedToZero = couple => { };
		
		// STATIC EVENTS
		public static event Action<Villager> OnVillagerBirth = villager => { };
		// Event used for skin optimisation
		public static event Action OnDisableSkinsChanged = () => { };
		// Event used for camera optimisation
		public static event Action OnDisableRendererCamerasChanged = () => { };

		////////////////////////////////////////////////////////////////
		// PROPERTY

		public List<Villager> LivingVillagers { get; private set; } = new List<Villager>();

		/// <summary>
		/// Holds every villager ever added, living or not, in the order they were added; Serialize
		/// writes it in that order and Deserialize relies on it.
		/// </summary>
		public List<Villager> VillagersHistory { get; private set; } = new List<Villager>();
		
		// Debug Property
		public Villager DebugNewVillager
		{
			get => debugNewVillager;
		}

		/// <summary>
		/// Shared by every owner; set through the OptiDisplayCameras command, which then raises
		/// OnDisableRendererCamerasChanged so listeners can read the new value.
		/// </summary>
		public static bool CamerasDisabled
		{
			get;
			set;
		}
		
		public static bool SkinDisabled
		{
			get;
			set;
		} 

		////////////////////////////////////////////////////////////////
		// INSPECTOR

		[SerializeField] private Villager newBornVillager;
		/// <summary>
		/// Templates copied one by one into fresh villagers by InitFirstVillagers; its length sets
		/// how many villagers a new game starts with.
		/// </summary>
		[SerializeField] private Villager[] villagersGeneratedAtStart = new Villager[10];
		
		/// <summary>
		/// The inspector limits this to 12 through 24.
		/// </summary>
		[SerializeField, Range(12, 24)]
        private int adultAge = 16;
        [SerializeField]
        private int mentoringMinimumAge = 6;
        [SerializeField]
        private DataStringTable maleFirstNames;
        [SerializeField]
        private DataStringTable femaleFirstNames;
        [SerializeField]
        private DataStringTable lastNames;
		
		[SerializeField] 
		private TitleHereditySettings titleHereditySettings;
		
		[SerializeField] private ScriptableObjectsVillagerItems villagerItems;
		
		/// <summary>
		/// Template that DBG_CreateAdult copies, while newBornVillager is the template for
		/// children.
		/// </summary>
		[SerializeField] private Villager debugNewVillager;
		
		public int AdultAge => adultAge;
		public int MentoringMinimumAge => mentoringMinimumAge;
		public DataStringTable FemaleFirstNames => femaleFirstNames;
		public DataStringTable MaleFirstNames => maleFirstNames;
		public Villager NewBornVillager => newBornVillager;
		public DataStringTable LastNames => lastNames;
		public TitleHereditySettings TitleHereditySettings => titleHereditySettings;
		public ScriptableObjectsVillagerItems VillagerItems => villagerItems;

    	/// <summary>
    	/// Created in Init if not already set.
    	/// </summary>
    	public VillagerGroups VillagerGroups { get; set; }

    	////////////////////////////////////////////////////////////////
		// API
		
		// DEBUG
		// CHEAT
		
		[DevConsoleCommand("OptiPortrait", Options = DevConsoleCommandOptions.CheatProtected)]
		public static void DBG_OptiPortrait(bool isDisabled = true)
		{
			// Sets both flags to the same value, raising each change event in turn.
			DBG_OptiDisplayCameras(isDisabled);
			DBG_OptiDisplaySkins(isDisabled);
		}
		[DevConsoleCommand("OptiDisplayCameras", Options = DevConsoleCommandOptions.CheatProtected)]
		public static void DBG_OptiDisplayCameras(bool isDisabled = true)
		{
			CamerasDisabled = isDisabled;
			OnDisableRendererCamerasChanged?.Invoke();
		}
		[DevConsoleCommand("OptiDisplaySkins", Options = DevConsoleCommandOptions.CheatProtected)]
		public static void DBG_OptiDisplaySkins(bool isDisabled = true)
		{
			SkinDisabled = isDisabled;
			OnDisableSkinsChanged?.Invoke();
		}
		
		[DevConsoleCommand("VillagerCreateAdult", Options = DevConsoleCommandOptions.CheatProtected)]
		public static void DBG_CreateAdult(int villagersCount = 1)
		{
			// Accepts 1 to 100; anything else logs an error and creates nobody.
			if (villagersCount <= 0 || villagersCount > 100)
			{
				TPSingleton<DebugManager>.Instance.LogDevConsoleError($"Can't generate {villagersCount} villagers.");
				return;
			}
			for (int i = 0; i < villagersCount; i++)
			{
				// Each adult is a new instance filled from the debug template, initialised, then
				// registered so it joins both lists and raises the add events.
				Villager villager = ScriptableObject.CreateInstance<Villager>();
				villager.Copy(TPSingleton<TownManager>.Instance.VillagerOwner.debugNewVillager);
				villager.Init();
				TPSingleton<TownManager>.Instance.VillagerOwner.AddLivingVillager(villager);
			}
		}
		
		[DevConsoleCommand("VillagerCreateAndMarry", Options = DevConsoleCommandOptions.CheatProtected)]
		public static void DBG_VillagerCreateAndMarry()
		{
			// With an empty roster this makes two adults so that the first and last living
			// villagers differ; otherwise one new adult is married to the first villager. For
			// example, with 0 living villagers two are created and index 0 is married to index 1.
			if (TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers.Count < 1)
			{
				DBG_CreateAdult();
			}
			DBG_CreateAdult();
			MarriedCouple.DBG_MarryVillagers(TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers[0].Id,
			TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers[TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers.Count - 1].Id);
		}
		
		[DevConsoleCommand("VillagerCreateAndProcreate", Options = DevConsoleCommandOptions.CheatProtected)]
		public static void DBG_VillagerCreateAndProcreate()
		{
			DBG_VillagerCreateAndMarry();
			
			// Buys a house, which becomes the last in the road's list, and moves the first living
			// villager in there.
			Road.Road.DBG_RoadBuyNewHouse(true);
			Villager villager = TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers[0];
			Road.Road.DBG_RoadMoveIn(villager.Id,
				TPSingleton<TownManager>.Instance.Road.Houses.Count - 1);
			// Same-sex couples get a child through adoption, others through procreation.
			if (villager.Family.MarriedCouple.IsHomoparental)
			{
				Family.Family.DBG_FamilyAdopt(villager.Id);
			}
			else
			{
				Family.Family.DBG_FamilyProcreate(villager.Id);
			}
			
			// Sends the family into the home it was moved into.
			villager.Family.Liveable.GoToLiveable(true, true);
		}
		
		[DevConsoleCommand("VillagerCreateChild", Options = DevConsoleCommandOptions.CheatProtected)]
		public static void DBG_CreateChild(int villagersCount = 1)
		{
			if (villagersCount <= 0 || villagersCount > 100)
			{
				TPSingleton<DebugManager>.Instance.LogDevConsoleError($"Can't generate {villagersCount} villagers.");
				return;
			}
			for (int i = 0; i < villagersCount; i++)
			{
				Villager villager = ScriptableObject.CreateInstance<Villager>();
				// Same as DBG_CreateAdult but copies the newborn template.
				villager.Copy(TPSingleton<TownManager>.Instance.VillagerOwner.newBornVillager);
				villager.Init();
				TPSingleton<TownManager>.Instance.VillagerOwner.AddLivingVillager(villager);
			}
		}
		
		[DevConsoleCommand("VillagerExile", Options = DevConsoleCommandOptions.CheatProtected)]
		public static void DBG_ExileVillager([StringConverter(typeof(Identity.Identity.StringToVillagerIdConverter))]string villagerId = null)
		{
			// With no id the command acts on the villager shown in the villager popup.
			Villager villager = villagerId == null
				? TPSingleton<UILinker>.Instance.VillagerPopup.Villager
				: Identity.Identity.GetVillagerById(villagerId);
			if (villager == null)
			{
				TPSingleton<DebugManager>.Instance.LogDevConsoleError($"The villager {villagerId} does not exist.");
				return;
			}
			if (!villager.CanExile)
			{
				TPSingleton<DebugManager>.Instance.LogDevConsoleError($"The villager {villagerId} is already exiled.");
				return;
			}
			villager.Exile();
		}
		
		[DevConsoleCommand("VillagerKill", Options = DevConsoleCommandOptions.CheatProtected)]
		public static void DBG_KillVillager([StringConverter(typeof(Identity.Identity.StringToVillagerIdConverter))]string villagerId = null)
		{
			Villager villager = villagerId == null
				? TPSingleton<UILinker>.Instance.VillagerPopup.Villager
				: Identity.Identity.GetVillagerById(villagerId);
			if (villager == null)
			{
				TPSingleton<DebugManager>.Instance.LogDevConsoleError($"The villager {villagerId} does not exist.");
				return;
			}
			// Uses the same CanExile check as the exile command before calling Die.
			if (!villager.CanExile)
			{
				TPSingleton<DebugManager>.Instance.LogDevConsoleError($"The villager {villagerId} is already exiled.");
				return;
			}
			villager.Die();
		}
		
		[DevConsoleCommand("VillagerRandomKill", Options = DevConsoleCommandOptions.CheatProtected)]
		public static void DBG_RandomKillVillager(int killAmount = 1)
		{
			// Kills random living villagers one at a time; if the roster runs empty first, it logs
			// how many were left and stops.
			while (killAmount > 0)
			{
				if (TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers.Count == 0)
				{
					TPSingleton<DebugManager>.Instance.LogDevConsole($"Remains {killAmount} villagers to kill but everyone is dead.");
					return;
				}
				TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers.RandomElement().Die();
				killAmount--;
			}
		}
		
		[DevConsoleCommand("VillagerExiledPopup", Options = DevConsoleCommandOptions.CheatProtected)]
		public static void DBG_NeighbourRecruitmentVillagerPopup(
			[StringConverter(typeof(Identity.Identity.StringToVillagerExiledIdConverter))] string villagerId)
		{
			// Searches the history rather than the living list, so villagers who are no longer
			// living can still be shown.
			Villager villager = TPSingleton<TownManager>.Instance.VillagerOwner.VillagersHistory.Find(v => v.Id == villagerId);
			if (villager == null)
			{
				TPSingleton<DebugManager>.Instance.LogDevConsoleError(
					$"The villager {villagerId} does not exist.");
				return;
			}

			// Points the popup at the villager, refreshes its content, then opens it.
			TPSingleton<UILinker>.Instance.VillagerPopup.ChangeVillager(villager);
			TPSingleton<UILinker>.Instance.VillagerPopup.Refresh();
			TPSingleton<UILinker>.Instance.VillagerPopup.Open();
		}

		[DevConsoleCommand("VillagerChangeAge", Options = DevConsoleCommandOptions.CheatProtected)]
		public static void DBG_ChangeAge(int newAge,
			[StringConverter(typeof(Identity.Identity.StringToVillagerIdConverter))] string villagerId = null)
		{
			PhysicalAging.DBG_ChangeAge(newAge, villagerId);
		}

		/// <summary>
		/// Builds a villager with its own parents: two new adults are married and housed, one child
		/// is made, and that newest living villager is aged to 16 and returned.
		/// </summary>
		public static Villager CreateParent()
		{
			DBG_CreateAdult();
			// Last() picks the villager just added, since AddLivingVillager appends to the end.
			Villager femaleParent = TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers.Last();

			DBG_CreateAdult();
			Villager maleParent = TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers.Last();

			MarriedCouple.DBG_MarryVillagers(femaleParent.Id, maleParent.Id);
			Road.Road.DBG_RoadBuyNewHouse(true);
			Road.Road.DBG_RoadMoveIn(femaleParent.Id, TPSingleton<TownManager>.Instance.Road.Houses.Count - 1);
			Family.Family.DBG_FamilyProcreate(femaleParent.Id);

			Villager child = TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers.Last();
			DBG_ChangeAge(16, child.Id);

			return child;
		}

		[DevConsoleCommand("VillagerCreateGenealogicalTree", Options = DevConsoleCommandOptions.CheatProtected)]
		public static void DBG_VillagerCreateGenealogicTree(int childrenAmount)
		{
			// Each CreateParent call yields a 16-year-old with parents of its own, so the children
			// produced below have two generations above them.
			Villager parent1 = CreateParent();
			Villager parent2 = CreateParent();
			
			MarriedCouple.DBG_MarryVillagers(parent1.Id, parent2.Id);
			Road.Road.DBG_RoadBuyNewHouse(true);
			Road.Road.DBG_RoadMoveIn(parent1.Id, TPSingleton<TownManager>.Instance.Road.Houses.Count - 1);
			for (int i = 0; i < childrenAmount; i++)
			{
				// After each birth one more child slot of the couple's home is unlocked, so the
				// next iteration has room.
				Family.Family.DBG_FamilyProcreate(parent1.Id);
				House.House.DBG_HouseUnlockChildSlot(true, parent1.Family.Liveable as House.House);
			}
		}

		public static Villager CreateAdult()
		{
			DBG_CreateAdult();
			return TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers.Last();
		}

		[DevConsoleCommand("VillagerCreateExs", Options = DevConsoleCommandOptions.CheatProtected)]
		public static void DBG_VillagerCreateExs([StringConverter(typeof(Identity.Identity.StringToVillagerIdConverter))] string villagerId, 
			int amount = 1)
		{
			// Each pass creates a new adult, marries it to the given villager and breaks the
			// couple up at once, leaving one more ex per pass.
			for (int i = 0; i < amount; i++)
			{
				Villager exVillager = CreateAdult();
				
				MarriedCouple.DBG_MarryVillagers(villagerId, exVillager.Id);
				MarriedCouple.DBG_MarriedCoupleBreakUp(villagerId);
			}
		}
		
		[DevConsoleCommand("VillagerSetupForMentoringTests", Options = DevConsoleCommandOptions.CheatProtected)]
		public static void DBG_VillagerSetupForMentoringTests()
		{
			// Turns off town events while the test family is built.
			EventOwner.EventDisabled = true;
			
			DBG_VillagerCreateAndProcreate();

			Villager baby = TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers.Last();
			DBG_ChangeAge(6, baby.Id);
			// Replaces the first aspiration trait that is not MuscleheadAspiration with
			// MuscleheadAspiration, then stops; if the child has no such trait, nothing is
			// changed.
			foreach (string traitId in baby.TraitsOwner.Traits.Keys)
			{
				if (baby.TraitsOwner.Traits[traitId].GetSubCategory() != Trait.Trait.EnumSubCategory.Aspiration 
					|| baby.TraitsOwner.Traits[traitId].Id == "MuscleheadAspiration")
				{
					continue;
				}
				TraitsOwner.DBG_TraitRemove(baby.TraitsOwner.Traits[traitId].Id, baby.Id);
				TraitsOwner.DBG_TraitAdd("MuscleheadAspiration", baby.Id);
				break;
			}
		}
		
		[DevConsoleCommand("VillagerCreateAndProcreateWithAspirationTrait", Options = DevConsoleCommandOptions.CheatProtected)]
		public static void DBG_VillagerCreateAndProcreateWithAspirationTrait(
			[StringConverter(typeof(TraitsOwner.StringToAspirationTraitIdConverter))] string aspirationTraitId)
		{
			// Same setup as the mentoring test but with the given aspiration trait, and with town
			// events left as they are.
			DBG_VillagerCreateAndProcreate();

			Villager baby = TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers.Last();
			DBG_ChangeAge(6, baby.Id);
			foreach (string traitId in baby.TraitsOwner.Traits.Keys)
			{
				if (baby.TraitsOwner.Traits[traitId].GetSubCategory() != Trait.Trait.EnumSubCategory.Aspiration 
					|| baby.TraitsOwner.Traits[traitId].Id == aspirationTraitId)
				{
					continue;
				}
				TraitsOwner.DBG_TraitRemove(baby.TraitsOwner.Traits[traitId].Id, baby.Id);
				TraitsOwner.DBG_TraitAdd(aspirationTraitId, baby.Id);
				break;
			}
		}
		
		[DevConsoleCommand("VillagerForceRefreshMaritalSituation", Options = DevConsoleCommandOptions.CheatProtected)]
		public static void DBG_VillagerForceRefreshMaritalSituation(
			[StringConverter(typeof(Identity.Identity.StringToVillagerIdConverter))]string villagerId)
		{
			Villager villager = villagerId == null
				? TPSingleton<UILinker>.Instance.VillagerPopup.Villager
				: Identity.Identity.GetVillagerById(villagerId);

			// Raises the before and after family-situation notifications back to back, with no
			// change made here in between, so listeners recompute their state.
			villager.TriggerOnFamilyBeforeSituationChanged();
			villager.TriggerOnFamilyAfterSituationChanged();
		}

		[DevConsoleCommand("VillagerCreatesCouplesWithChildren", Options = DevConsoleCommandOptions.CheatProtected)]
		public static void DBG_VillagerCreatesCouplesWithChildren(int amountOfCouples = 2, int amountOfChildren = 1)
		{
			for (int i = 0; i < amountOfCouples; i++)
			{
				DBG_CreateAdult(2);
				
				// DBG_CreateAdult(2) appends two villagers, so the last two entries are the new
				// pair.
				Villager parent1 = TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers[TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers.Count - 2];
				Villager parent2 = TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers[TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers.Count - 1];
				
				MarriedCouple.DBG_MarryVillagers(parent1.Id, parent2.Id);
				Road.Road.DBG_RoadBuyNewHouse(true);
				Road.Road.DBG_RoadMoveIn(parent1.Id, TPSingleton<TownManager>.Instance.Road.Houses.Count - 1);
				// The road view is refreshed after the move-in and again before each slot unlock.
				TPSingleton<RoadView>.Instance.RoadWorld.Refresh();
				
				ILiveableSlot[] unlockedSlots = parent1.Family.Liveable.GetEmptyChildSlots();
				// Counts how many locked child slots must be opened. For example, 3 children
				// wanted with 1 empty slot gives 2, so the first two locked slots found are
				// unlocked.
				int childrenToUnlockAmount = amountOfChildren - unlockedSlots.Length;
				
				if (childrenToUnlockAmount > 0)
				{
					for (int j = 0; j < parent1.Family.Liveable.ChildSlots.Length; j++)
					{
						if (!parent1.Family.Liveable.ChildSlots[j].IsLocked) continue;
						
						TPSingleton<RoadView>.Instance.RoadWorld.Refresh();
						((IUnlockable)parent1.Family.Liveable.ChildSlots[j]).TryUnlock(true);
						childrenToUnlockAmount--;
						if (childrenToUnlockAmount <= 0) break;
					}
				}
				
				for (int j = 0; j < amountOfChildren; j++)
				{
					if (parent1.Family.MarriedCouple.IsHomoparental)
					{
						Family.Family.DBG_FamilyAdopt(parent1.Id);
					}
					else
					{
						Family.Family.DBG_FamilyProcreate(parent1.Id);
					}
				}
			}
		}

		/// <summary>
		/// Builds a newborn from the newborn template and ties it to both parents. The welcome step
		/// runs before Init and the birthday is set after it; the child is added to each parent's
		/// children list and to the owner parent's family, then registered as living before
		/// OnVillagerBirth is raised.
		/// </summary>
		public Villager CreateNewChild(Villager parentOwner, Villager parentPartner, bool isAdoption)
		{
			Villager child = ScriptableObject.CreateInstance<Villager>();
			child.Copy(newBornVillager);
			child.BeWelcomedBy(parentOwner, parentPartner, isAdoption);
			child.Init();
			child.Identity.PhysicalIdentity.PhysicalAging.SetBirthday();
			child.ClassesOwner.InheritClassFromParent(parentOwner, parentPartner);
			parentOwner.Legacy.Relative.Children.Add(child);
			parentPartner.Legacy.Relative.Children.Add(child);
			parentOwner.Family.AddNewChildren(new Villager[] { child });
			AddLivingVillager(child);
			OnVillagerBirth(child);
			return child;
		}

		/// <summary>
		/// Copies settings from another VillagersOwner; the array and tables are assigned by
		/// reference, so both owners share them. The name gets this instance's id appended so
		/// copies can be told apart.
		/// </summary>
		public override void Copy(Owner ownerToCopy)
		{
			base.Copy(ownerToCopy);
			VillagersOwner tempOwner = ownerToCopy as VillagersOwner;
			// The argument must be a VillagersOwner; the as cast leaves tempOwner null otherwise.
			Debug.Assert(tempOwner != null, "Must not be null");
			name = tempOwner.name + GetInstanceID();

			villagersGeneratedAtStart = tempOwner.villagersGeneratedAtStart;
			newBornVillager = tempOwner.newBornVillager;
			adultAge = tempOwner.adultAge;
			mentoringMinimumAge = tempOwner.mentoringMinimumAge;
			maleFirstNames = tempOwner.maleFirstNames;
			femaleFirstNames = tempOwner.femaleFirstNames;
			lastNames = tempOwner.lastNames;
			titleHereditySettings = tempOwner.titleHereditySettings;
			debugNewVillager = tempOwner.debugNewVillager;

			villagerItems = tempOwner.villagerItems;
		}

		public override void Init(ISerializedData serializedData = null)
		{
			base.Init(serializedData);
			
			// Keeps an existing VillagerGroups and only creates one when missing, then initialises
			// it in both cases.
			VillagerGroups ??= new VillagerGroups();
            VillagerGroups.Init();
			
			// Both lists are emptied first, so repeated Init calls do not keep old villagers; with
			// save data they stay empty for Deserialize to fill.
			LivingVillagers.Clear();
			VillagersHistory.Clear();
			if (serializedData == null)
			{
				InitFirstVillagers();
			}
			// Runs on new and loaded games alike.
			VillagerItems.Init();
		}

		public void RemoveLivingVillager(Villager villager)
		{
			// Only the living list changes; the villager stays in the history so it is still
			// saved.
			LivingVillagers.Remove(villager);
			OnVillagerRemoved(villager);
			OnVillagerListChanged();
		}

		public void CheckGameOverCondition()
		{
			// Opens the victory popup with false, the losing result, once nobody is alive.
			if (LivingVillagers.Count <= 0)
			{
				// We lost (No more villager)
				TPSingleton<TownManager>.Instance.OpenVictoryPopup(false);
			}
		}

		public void WelcomeNeighbourAsVillager(Villager villager)
		{
			// Registers the neighbour like any other new villager, then raises the
			// neighbour-specific event after the general ones.
			AddLivingVillager(villager);
			OnNeighbourWelcomed(villager);
		}
		
		////////////////////////////////////////////////////////////////
		// FUNCTIONS

		public List<Villager> GetVillagersOfClass(string requiredClass)
		{
			List<Villager> validVillagers = new List<Villager>();

			for (int i = 0; i < LivingVillagers.Count; i++)
			{
				// Compares the current class id exactly; a new list is returned on each call,
				// empty when nobody matches.
				if (LivingVillagers[i].ClassesOwner.CurrentClass.Id == requiredClass)
				{
					validVillagers.Add(LivingVillagers[i]);
				}
			}
			return validVillagers;
		}

		/// <summary>
		/// Sums selection weights: without the bonus each villager counts 1, so the total is the
		/// list count; with it, only positive EncounterBonus values are added. A null list gives 0.
		/// </summary>
		private float GetTotalVillagerWeight(List<Villager> list, bool useEncounterBonus = false)
		{
			float total = 0f;

			if (list != null)
			{
				for (int i = 0; i < list.Count; i++)
				{
					if (useEncounterBonus && list[i].PassiveBonus.EncounterBonus > 0f || !useEncounterBonus)
					{
						total += (useEncounterBonus ? list[i].PassiveBonus.EncounterBonus : 1f);
					}
				}
			}
			return total;
		}

		public Villager GetRandomVillager(List<Villager> list, bool useEncounterBonus = false)
		{
			if (list.Count == 0)
			{
				return null;
			}

			Villager selectedVillager = null;
			// Weighted pick: a random point in [0, total] is walked through the running sum of
			// weights. With three villagers of weight 1 and a draw of 1.5, indexes 0 and 1 are
			// passed (sum 2), then 2 > 1.5 stops the loop and index 1 is returned.
			float randomValue = Random.Range(0f, GetTotalVillagerWeight(list, useEncounterBonus));
			float accumulatedWeight = 0f;

			for (int i = 0; i < list.Count; i++)
			{
				if (accumulatedWeight > randomValue)
				{
					break;
				}
				accumulatedWeight += (useEncounterBonus ? list[i].PassiveBonus.EncounterBonus : 1f);
				selectedVillager = list[i];
			}
			return selectedVillager;
		}
		
		public Villager GetVillagerById(string villagerId)
		{
			// Looks only at living villagers; unknown ids return null.
			Villager villager = LivingVillagers.Find(x => x.Id == villagerId);
			if (villager == null) return null;
			
			return villager;
		}

		private void AddLivingVillager(Villager villager)
		{
			// Checks the family's homeless state before the villager is listed and the add events
			// fire.
			villager.Family.CheckHomeless();
			VillagersHistory.Add(villager);
			LivingVillagers.Add(villager);
			OnVillagerAdded(villager);
			OnVillagerListChanged();
		}

		private void InitFirstVillagers()
		{
			// Each template gives one fresh instance, so a template shared between slots still
			// produces separate villagers.
			Log($"Init {villagersGeneratedAtStart.Length} villagers.", TPLib.Log.CLogLevel.Verbose);
			for (int i = 0; i < villagersGeneratedAtStart.Length; i++)
			{
				Villager villager = ScriptableObject.CreateInstance<Villager>();
				villager.Copy(villagersGeneratedAtStart[i]);
				villager.Init();
				AddLivingVillager(villager);
			}
		}

		/// <summary>
		/// Save payload: the owner's own fields as JSON plus one entry per history villager, in
		/// history order.
		/// </summary>
		public class VillagerOwnerSerialized : ISerializedData
		{
			public string VillagerOwnerJson
			{
				get; 
				set;
			}

			public Villager.VillagerSerialized[] VillagersSerialized
			{
				get;
				set;
			}
		}

		public void Deserialize(ISerializedData serializedData)
		{
			// Collects the villagers that VillagerGroups reports as affected by each living
			// villager, and passes the list on once at the end.
			List<Villager> affectedVillagers = null;
			VillagerOwnerSerialized villagerOwnerSerialized = serializedData as VillagerOwnerSerialized;
			// First pass creates every villager: living ones go through AddLivingVillager, exiled
			// ones straight into the history. Both branches append once in array order, so history
			// index i matches serialized index i when the history starts empty, as Init leaves it.
			for (int i = 0; i < villagerOwnerSerialized.VillagersSerialized.Length; i++)
			{
				Villager villager = ScriptableObject.CreateInstance<Villager>();
				villager.Deserialize(villagerOwnerSerialized.VillagersSerialized[i]);
				if (!villager.IsExiled)
				{
					VillagerGroups.GetAffectedVillagers(ref affectedVillagers, villager);
					AddLivingVillager(villager);
				}
				else
				{
					VillagersHistory.Add(villager);
				}
			}
			// Legacy and then family data are applied only after every villager exists in the
			// list, in two separate passes.
			for (int i = 0; i < VillagersHistory.Count; i++)
			{
				VillagersHistory[i].DeserializeLegacy(villagerOwnerSerialized.VillagersSerialized[i].LegacySerialized);
			}
			for (int i = 0; i < VillagersHistory.Count; i++)
			{
				// Family data is optional per villager and skipped when absent.
				if (villagerOwnerSerialized.VillagersSerialized[i].FamilySerialized != null)
				{
					VillagersHistory[i].DeserializeFamily(villagerOwnerSerialized.VillagersSerialized[i].FamilySerialized);
				}
			}
			VillagerGroups.OnFamiliesSituationChanged?.Invoke(affectedVillagers);
		}
		
		public ISerializedData Serialize()
		{
			Villager.VillagerSerialized[] villagersSerialized = new Villager.VillagerSerialized[VillagersHistory.Count];
			for (int i = 0; i < VillagersHistory.Count; i++)
			{
				// Writes every history villager, living or not, in order, which is the order
				// Deserialize reads back.
				villagersSerialized[i] = VillagersHistory[i].Serialize() as Villager.VillagerSerialized;
			}
			return new VillagerOwnerSerialized
			{
				VillagerOwnerJson = JsonUtility.ToJson(this),
				VillagersSerialized = villagersSerialized
			};
		}
	}
}
