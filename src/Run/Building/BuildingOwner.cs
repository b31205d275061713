/*
 * Creates and holds the run's buildings. Init turns the serialized legal buildings, illegal
 * buildings and timelines into fresh instances, indexes every building by Id in Buildings, and on
 * a new game builds each timeline's starting levels. Timelines decide which building comes next;
 * UnlockNextBuilding builds it, advances that timeline's level and raises OnBuildingUnlocked for
 * listeners. Save and load walk Buildings and BuildingsTimelines by position, so both must be
 * rebuilt the same way before Deserialize runs. The static dev console commands act on the owner
 * held by the TownManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Framework;
using Framework.Save;
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Sound;
using Kingdom.Run.Building.BuildingUpgrade;
using Kingdom.Run.Building.Castle;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Identity;
using Kingdom.Run.Villager.Work;
using TPLib;
using TPLib.Debugging;
using TPLib.Debugging.Console;
using UnityEngine;

namespace Kingdom.Run.Building
{
	[CreateAssetMenu(fileName = "BuildingOwner 01", menuName = "Kingdom/Building/New BuildingOwner", order = 0)]
	public class BuildingOwner : Owner, ISerializable, IAccessibleToPlayer
	{
		#region Attributes

		[SerializeField] private BuildingsTimeline[] buildingsTimelines;
		
		/// <summary>
		/// Templates only; Init creates the runtime copies exposed through LegalBuildings.
		/// </summary>
		[SerializeField] private Building[] legalBuildings;
		
		/// <summary>
		/// Each key is a villager limit. Init stores the key on its illegal building's
		/// VillagerLimit and builds the buildings in ascending key order.
		/// </summary>
		[SerializeField] private SortedList<int, IllegalBuilding> illegalBuildings;
		
		[SerializeField] private Dictionary<AgeStepId, WorkBodyPartDictionary> workBodyPartDictionary;
		
		/// <summary>
		/// Both events start with an empty handler, so they can be invoked without a null check.
		/// </summary>
		public event Action OnBuildingUnlocked = () => { };
		public event Action<bool> OnIsAccessibleToPlayerChanged = (_) => { };

		#endregion
		
		#region Getter / Setter
		public Builder Builder { get; set; }

		/// <summary>
		/// Every legal and illegal building, keyed by Id; a later building with the same Id
		/// replaces an earlier one.
		/// </summary>
		public Dictionary<string, Building> Buildings { get; private set; }

		public Kingdom.Run.Building.Castle.Castle Castle { get; set; }
		
		public Kingdom.Run.Building.Building[] LegalBuildings { get; private set; }
		
		public IllegalBuilding[] IllegalBuildings { get; private set; }

		public bool IsAccessibleToPlayer { get; private set; } = true;
		
		public Dictionary<AgeStepId, WorkBodyPartDictionary> WorkBodyPartDictionary => workBodyPartDictionary;

		public BuildingsTimeline[] BuildingsTimelines { get; set; }

		/// <summary>
		/// Sum of every timeline's CurrentBuildingLevel; for example, levels 2, 0 and 3 give 5.
		/// </summary>
		public int BuildingBuildCount => BuildingsTimelines.Sum(x=>x.CurrentBuildingLevel);
		
		/// <summary>
		/// Smallest production BaseTime among the legal buildings, set by Init. It stays
		/// Int32.MaxValue when there are no legal buildings.
		/// </summary>
		public int MinBaseTime { get; set; }
        
		#endregion

		/// <summary>
		/// Raises OnIsAccessibleToPlayerChanged only when the value actually changes. Deserialize
		/// sets the property directly and raises nothing.
		/// </summary>
		public void ChangeIsAccessibleToPlayer(bool newAccessible)
		{
			if (newAccessible == IsAccessibleToPlayer)
			{
				return;
			}
			
			IsAccessibleToPlayer = newAccessible;
			OnIsAccessibleToPlayerChanged(IsAccessibleToPlayer);
		}

		/// <summary>
		/// ownerToCopy must be a BuildingOwner. The instance id is appended to the name so each
		/// copy gets its own name. The template's arrays and collections are shared by reference,
		/// not duplicated.
		/// </summary>
		public override void Copy(Owner ownerToCopy)
		{
			base.Copy(ownerToCopy);
			BuildingOwner buildingOwner = ownerToCopy as BuildingOwner;
			name = buildingOwner.name + GetInstanceID();
	
			legalBuildings = buildingOwner.legalBuildings;
			illegalBuildings = buildingOwner.illegalBuildings;
			workBodyPartDictionary = buildingOwner.workBodyPartDictionary;
			buildingsTimelines = buildingOwner.buildingsTimelines;
		}
		
		/// <summary>
		/// Returns null for an unknown id instead of throwing.
		/// </summary>
		public Building GetBuildingById(string buildingId)
		{
			if (Buildings.ContainsKey(buildingId))
			{
				return Buildings[buildingId];
			} 
			
			return null;
		}

		/// <summary>
		/// Tries timelines in index order and returns the first next building found. Returns null
		/// when no timeline can supply one.
		/// </summary>
		public Building GetNextBuilding()
		{
			Building nextBuilding = null;
			for (int i = 0; i < BuildingsTimelines.Length; i++)
			{
				nextBuilding = GetNextBuilding(i);
				if (nextBuilding != null)
				{
					break;
				}
			}

			return nextBuilding;
		}
		
		/// <summary>
		/// An index past the end only logs a warning and yields null. A timeline whose
		/// CanGetNextBuilding is false also yields null.
		/// </summary>
		public Building GetNextBuilding(int timelineIndex)
		{
			if (BuildingsTimelines.Length <= timelineIndex)
			{
				LogWarning($"We're trying to find a building in an non existent timeline (index : {timelineIndex}");
				return null;
			}
			
			if (!BuildingsTimelines[timelineIndex].CanGetNextBuilding())
			{
				return null;
			}
			return BuildingsTimelines[timelineIndex].GetNextBuilding();
			
		}
		
		/// <summary>
		/// Searches LegalBuildings or IllegalBuildings. A building qualifies only if it is built,
		/// its service effect exists and targets services, and one of the targeted services has the
		/// given Id.
		/// </summary>
		public Building[] GetServiceBuildings(string serviceId, bool isLegalBuilding = true)
		{
			List<Building> serviceBuildings = new List<Building>();

			foreach (var building in isLegalBuilding ? LegalBuildings : IllegalBuildings)
			{
				if (building.IsBuilt
				    && building.BuildingEffects.ProductionsEffects.ServiceModification.ServiceEffect is { HasATargetedService: true } productModifService
				    && productModifService.GetTargetedServices().FirstOrDefault(x => x.Id == serviceId) != null)
				{
					serviceBuildings.Add(building);
				}
			}
			
			return serviceBuildings.ToArray();
		}
		
		/// <summary>
		/// Returns the index of the first timeline whose Buildings contain the building, or -1 when
		/// none does.
		/// </summary>
		public int FindBuildingTimelineIndex(Building linkedBuilding)
		{
			
			for (int i = 0; i < BuildingsTimelines.Length; i++)
			{
				if (BuildingsTimelines[i].Buildings.Contains(linkedBuilding))
				{
					return i;
				}
			}
			
			return -1;
		}

		#region Methods Public

		/// <summary>
		/// Order matters: base setup runs first. Next, the static noble id list is replaced with an
		/// empty one and upgrade ids are initialised. Then come the buildings, and the timelines
		/// come last.
		/// </summary>
		public override void Init(ISerializedData serializedData = null)
		{
            base.Init(serializedData);
            
            NobleBuilding.NobleIds = new List<string>();
            BuildingUpgrades.InitUpgradeIds();
            Buildings = new Dictionary<string, Building>();
            // Starting at the maximum lets the first legal building's BaseTime always replace it;
            // BaseTimes 30, 12 and 45 end at 12.
            MinBaseTime = Int32.MaxValue;
            
            LegalBuildings = new Building[legalBuildings.Length];
            for (int i = 0; i < legalBuildings.Length; i++)
            {
                // Each template gets a new instance, which copies the template and is initialised
                // before it is indexed by Id.
                LegalBuildings[i] = legalBuildings[i].CreateInstance();
                LegalBuildings[i].Copy(legalBuildings[i]);
                LegalBuildings[i].Init();

                if (LegalBuildings[i].BuildingEffects.ProductionsEffects.BaseTime < MinBaseTime)
                {
	                MinBaseTime = LegalBuildings[i].BuildingEffects.ProductionsEffects.BaseTime;
                }
                
                Buildings[LegalBuildings[i].Id] = LegalBuildings[i];
            }

            if (illegalBuildings != null)
            {
	            IllegalBuildings = new IllegalBuilding[illegalBuildings.Count];

	            for (int i = 0; i < illegalBuildings.Count; i++)
	            {
		            // SortedList.Keys is ascending, so IllegalBuildings is ordered by villager
		            // limit; with limits 10 and 25, the building keyed 10 lands at index 0.
		            int key = illegalBuildings.Keys[i];
		            IllegalBuildings[i] = illegalBuildings[key].CreateInstance() as IllegalBuilding;
		            IllegalBuildings[i].Copy(illegalBuildings[key]);
		            IllegalBuildings[i].VillagerLimit = key;
		            IllegalBuildings[i].Init();

		            Buildings[IllegalBuildings[i].Id] = IllegalBuildings[i];
	            }
            }
            
            // Timelines are created after all buildings are indexed; each one copies its template
            // and is then initialised.
            BuildingsTimelines = new BuildingsTimeline[buildingsTimelines.Length];

            for (int i = 0; i < buildingsTimelines.Length; i++)
            {
	            BuildingsTimelines[i] = buildingsTimelines[i].CreateInstance();
	            BuildingsTimelines[i].Copy(buildingsTimelines[i]);
	            BuildingsTimelines[i].Init();
            }
            
            // With save data, the starting builds and the ambiance refresh below are skipped; only
            // a fresh start runs them here.
            if (serializedData != null)
            {
	            return;
            }
            
            foreach (BuildingsTimeline buildingTimeline in BuildingsTimelines)
            {
	            if (buildingTimeline.CurrentBuildingLevel == 0)
	            {
		            continue;
	            }
	            
	            // A timeline at level 2 force-builds its Buildings[0] and Buildings[1], so the
	            // first CurrentBuildingLevel entries are the built ones.
	            for (int i = 0; i < buildingTimeline.CurrentBuildingLevel; i++)
	            {
		            buildingTimeline.Buildings[i].Build(true);
	            }
            }
            
            // Runs after the starting builds, so the ambiance sees the final building count.
            TPSingleton<SoundManager>.Instance.AmbiancePlayer.RefreshBuildingCount();
		}
		
		/// <summary>
		/// Matches by Id, so any instance carrying an illegal building's Id counts as illegal.
		/// </summary>
		public bool IsAnIllegalBuilding(Building newBuilding)
		{
			return IllegalBuildings.FirstOrDefault(x => x.Id == newBuilding.Id) != null;
		}
		
		/// <summary>
		/// Expects the timeline to have a next building. After building it, CurrentBuildingLevel
		/// goes up by one, which keeps the level equal to the number of buildings built there, as
		/// Init and BuildingBuildCount assume. Listeners are told last.
		/// </summary>
		public void UnlockNextBuilding(int timelineIndex = 0, bool force = false)
		{
			GetNextBuilding(timelineIndex).Build(force);
			BuildingsTimelines[timelineIndex].CurrentBuildingLevel++;
			OnBuildingUnlocked();
		}

		#endregion

		#region Methods Dev Console Debug

		/// <summary>
		/// Checks run in order: building id, building, slots, villager id, villager. If no slot is
		/// empty, forceAdd puts the villager into slot 0 even though it is occupied; otherwise the
		/// command stops with an error.
		/// </summary>
		[DevConsoleCommand("BuildingAddWorker")]
		public static void DBG_BuildingAddWorker([StringConverter(typeof(Building.StringToBuiltBuildingIdConverter))] string buildingId, [StringConverter(typeof(Identity.StringToVillagerIdConverter))] string villagerId, bool forceAdd = false)
		{
			if(buildingId == string.Empty)
			{
				TPSingleton<DebugManager>.Instance.LogDevConsoleError($"The buildingId is empty => Abort.");
				return;
			}
			
			Building building = TPSingleton<TownManager>.Instance.BuildingOwner.GetBuildingById(buildingId);
			if (building == null)
			{
				TPSingleton<DebugManager>.Instance.LogDevConsoleError($"The building {buildingId} does not exists.");
				return;
			}
			
			if (!building.HasSlots())
			{
				TPSingleton<DebugManager>.Instance.LogDevConsoleError($"The building {buildingId} have no slots.");
				return;
			}
			
			if(villagerId == string.Empty)
			{
				TPSingleton<DebugManager>.Instance.LogDevConsoleError($"The villagerId is empty => Abort.");
				return;
			}
			
			Villager.Villager villager = Identity.GetVillagerById(villagerId);
			if (villager == null)
			{
				TPSingleton<DebugManager>.Instance.LogDevConsoleError($"The villager {villagerId} does not exists.");
				return;
			}
			
			BuildingSlot buildingSlot = building.FindEmptySlot();
			if (buildingSlot == null) 
			{
				if (forceAdd)
				{
					buildingSlot = building.BuildingSlots[0];
				}
				else
				{
					TPSingleton<DebugManager>.Instance.LogDevConsoleError($"All slots are full. You can forceAdd if you want.");
					return;
				}
			}
			
			buildingSlot.ChangeVillager(villager);
			TPSingleton<DebugManager>.Instance.LogDevConsole($"{villagerId} added to slot {Array.IndexOf(building.BuildingSlots ,buildingSlot)} of {buildingId}.");
		}

        [DevConsoleCommand("BuildingClosePopup")]
        public static void DBG_BuildingClosePopup()
        {
			TPSingleton<UILinker>.Instance.BuildingPopup.Close();
        }

		/// <summary>
		/// Logs the next building's id and, when it has costs, each amount with its resource id.
		/// </summary>
		[DevConsoleCommand("BuildingGetNext")]
		public static void DBG_BuildingGetNext()
		{
			Building nextBuilding = TPSingleton<TownManager>.Instance.BuildingOwner.GetNextBuilding();
			
			if (nextBuilding == null)
			{
				TPSingleton<DebugManager>.Instance.LogDevConsole($"All buildings cere built or the next building is null.");
			}
			else
			{
				TPSingleton<DebugManager>.Instance.LogDevConsole($"Next building: {nextBuilding.Id}");

				if (nextBuilding.ResourceCosts != null)
				{
					TPSingleton<DebugManager>.Instance.LogDevConsole($"Needs:");
					for (int i = 0; i < nextBuilding.ResourceCosts.Costs.Length; i++)
					{
						TPSingleton<DebugManager>.Instance.LogDevConsole($"- {nextBuilding.ResourceCosts.Costs[i].Amount} {nextBuilding.ResourceCosts.Costs[i].Resource.Id}");
					}
				}
			}
		}

		[DevConsoleCommand("BuildingOpenPopup")]
        public static void DBG_BuildingOpenPopup([StringConverter(typeof(Building.StringToBuiltBuildingIdConverter))] string buildingId)
        {
			if(buildingId == string.Empty)
			{
				TPSingleton<DebugManager>.Instance.LogDevConsoleError($"The buildingId is empty => Abort.");
				return;
			}
			
			Building building = TPSingleton<TownManager>.Instance.BuildingOwner.GetBuildingById(buildingId);
			if (building == null)
			{
				TPSingleton<DebugManager>.Instance.LogDevConsoleError($"The building {buildingId} does not exists.");
				return;
			}
			
			// The popup is pointed at the building and refreshed before it opens, so it shows that
			// building's data.
			TPSingleton<UILinker>.Instance.BuildingPopup.ChangeBuilding(building);
			TPSingleton<UILinker>.Instance.BuildingPopup.Refresh();
			TPSingleton<UILinker>.Instance.BuildingPopup.Open();
        }

		[DevConsoleCommand("BuildingRemoveWorker")]
		public static void DBG_BuildingRemoveWorker([StringConverter(typeof(Building.StringToBuiltBuildingIdConverter))] string buildingId, int slotIndex = 0)
		{
			if(buildingId == string.Empty)
			{
				TPSingleton<DebugManager>.Instance.LogDevConsoleError($"The buildingId is empty => Abort.");
				return;
			}
			
			Building building = TPSingleton<TownManager>.Instance.BuildingOwner.GetBuildingById(buildingId);
			if (building == null)
			{
				TPSingleton<DebugManager>.Instance.LogDevConsoleError($"The building {buildingId} does not exists.");
				return;
			}
			
			if (!building.HasSlots())
			{
				TPSingleton<DebugManager>.Instance.LogDevConsoleError($"The building {buildingId} have no slots.");
				return;
			}
			
			// Out-of-range indices, including negative ones, give a null slot and an error.
			BuildingSlot buildingSlot = slotIndex >= 0 && slotIndex < building.BuildingSlots.Length ? building.BuildingSlots[slotIndex] : null;
			if (buildingSlot == null)
			{
				TPSingleton<DebugManager>.Instance.LogDevConsoleError($"There is not any slot at index {slotIndex} in {buildingId}.");
				return;
			}
			
			if (buildingSlot.Villager == null)
			{
				TPSingleton<DebugManager>.Instance.LogDevConsoleError($"There is not any worker in slot at index {slotIndex} in {buildingId}.");
				return;
			}
			
			// The villager's id is logged before the slot is cleared, while it can still be read.
			TPSingleton<DebugManager>.Instance.LogDevConsole($"{buildingSlot.Villager.Id} was removed to slot {Array.IndexOf(building.BuildingSlots ,buildingSlot)} of {buildingId}.");
			buildingSlot.ChangeVillager(null);
		}

        [DevConsoleCommand("BuildingUnlockNext")]
        public static void DBG_BuildingUnlockNext(bool forceBuild = false)
        {
	        Building nextBuilding = TPSingleton<TownManager>.Instance.BuildingOwner.GetNextBuilding();
			
	        if (nextBuilding == null)
	        {
		        TPSingleton<DebugManager>.Instance.LogDevConsole($"All buildings were built or the next building is null.");
		        return;
	        }
			
	        // The owning timeline is looked up so UnlockNextBuilding advances the right one.
	        // Without forceBuild, the building must be payable.
	        int timelineIndex = TPSingleton<TownManager>.Instance.BuildingOwner.FindBuildingTimelineIndex(nextBuilding);
	        if (forceBuild)
	        {
		        TPSingleton<TownManager>.Instance.BuildingOwner.UnlockNextBuilding(timelineIndex: timelineIndex, force: true);
		        TPSingleton<DebugManager>.Instance.LogDevConsole($"{nextBuilding.Id} was built.");
	        }
	        else
	        {
		        if (nextBuilding.IsPayable())
		        {
			        TPSingleton<TownManager>.Instance.BuildingOwner.UnlockNextBuilding(timelineIndex: timelineIndex);
			        TPSingleton<DebugManager>.Instance.LogDevConsole($"{nextBuilding.Id} was built.");
		        }
		        else
		        {
			        TPSingleton<DebugManager>.Instance.LogDevConsole($"{nextBuilding.Id} is not payable.");
		        }
	        }
        }

		[DevConsoleCommand("BuildingUnlockSlot")]
		public static void DBG_BuildingUnlockSlot([StringConverter(typeof(Building.StringToBuiltBuildingIdConverter))] string buildingId, bool forceUnlock = false, int slotCount = 1)
		{
			if(buildingId == string.Empty)
			{
				TPSingleton<DebugManager>.Instance.LogDevConsoleError($"The buildingId is empty => Abort.");
				return;
			}
			
			Building building = TPSingleton<TownManager>.Instance.BuildingOwner.GetBuildingById(buildingId);
			if (building == null)
			{
				TPSingleton<DebugManager>.Instance.LogDevConsoleError($"The building {buildingId} does not exists.");
				return;
			}
			
			if (!building.HasSlots())
			{
				TPSingleton<DebugManager>.Instance.LogDevConsoleError($"The building {buildingId} have no slots.");
				return;
			}
			
			// Each of the slotCount passes unlocks the first locked slot it finds, either forced
			// or through TryUnlock(false). The command stops with an error once no locked slot
			// remains.
			for (int i = 0; i < slotCount; i++)
			{
				BuildingSlot buildingSlot = null;
				int slotIndex = 0;

				for (; slotIndex < building.BuildingSlots.Length; slotIndex++)
				{
					if (building.BuildingSlots[slotIndex].IsLocked)
					{
						buildingSlot = building.BuildingSlots[slotIndex];
						break;
					}
				}
				
				if (buildingSlot == null)
				{
					TPSingleton<DebugManager>.Instance.LogDevConsoleError($"All the slots are already unlocked in {buildingId}.");
					return;
				}

				if (forceUnlock)
				{
					buildingSlot.Unlock();
				}
				else
				{
					buildingSlot.TryUnlock(false);	
				}
				
				TPSingleton<DebugManager>.Instance.LogDevConsole($"Unlock slot {slotIndex} in {buildingId}.");	
			}
		}

		[DevConsoleCommand("BuildingIllicitBuild")]
		public static void DBG_BuildIllicitBuilding([StringConverter(typeof(Building.StringToIllicitBuildingIdConverter))] string buildingId)
		{
			// Builds directly by id with force and advances no timeline level, so the event is
			// raised here by hand.
			TPSingleton<TownManager>.Instance.BuildingOwner.GetBuildingById(buildingId).Build(true);
            TPSingleton<TownManager>.Instance.BuildingOwner.OnBuildingUnlocked();
		}

		[DevConsoleCommand("BuildingBuild")]
		public static void DBG_BuildBuilding([StringConverter(typeof(Building.StringToBuildingIdConverter))] string buildingId)
		{
			// Same as BuildingIllicitBuild apart from the converter used for the id argument.
			TPSingleton<TownManager>.Instance.BuildingOwner.GetBuildingById(buildingId).Build(true);
            TPSingleton<TownManager>.Instance.BuildingOwner.OnBuildingUnlocked();
		}

		[DevConsoleCommand("BuildingBuildAll")]
		public static void DBG_BuildBuildingAll()
		{
			Building nextBuilding = TPSingleton<TownManager>.Instance.BuildingOwner.GetNextBuilding();
			
			// Force-unlocks until no timeline has a next building. Each unlock already raises
			// OnBuildingUnlocked, and it is raised once more at the end.
			while (nextBuilding != null)
			{
				DBG_BuildingUnlockNext(true);
				nextBuilding = TPSingleton<TownManager>.Instance.BuildingOwner.GetNextBuilding();
			}
			
            TPSingleton<TownManager>.Instance.BuildingOwner.OnBuildingUnlocked();
		}
		#endregion

		#region Serialisation
		/// <summary>
		/// Building entries follow Buildings enumeration order, and timeline entries follow
		/// timeline index order.
		/// </summary>
		public class BuildingOwnerSerialized : ISerializedData
		{
			public Building.BuildingSerialized[] BuildingsSerialized { get; set; }
			public BuildingsTimeline.BuildingsTimelineSerialized[] BuildingsTimelinesSerialized { get; set; }
			public bool IsAccessibleToPlayerSerialized { get; set; }
		}
		

		public void Deserialize(ISerializedData serializedData)
		{
			BuildingOwnerSerialized buildingInfos = serializedData as BuildingOwnerSerialized;
			IsAccessibleToPlayer = buildingInfos.IsAccessibleToPlayerSerialized;
			
			// Entries are matched by position, so Buildings and BuildingsTimelines must have the
			// same order and count as when Serialize ran.
			for (int i = 0; i < Buildings.Count; i++)
			{
				Buildings.ElementAt(i).Value.Deserialize(buildingInfos.BuildingsSerialized[i]);
			}
			
			for (int i = 0; i < BuildingsTimelines.Length; i++)
			{
				BuildingsTimelines[i].Deserialize(buildingInfos.BuildingsTimelinesSerialized[i]);
			}
		}

		// Sauvegarde des informations du batiment
		public ISerializedData Serialize()
		{
			// One entry per building, in Buildings enumeration order; Deserialize reads them back
			// by position.
			var buildingsInfos = new Building.BuildingSerialized[Buildings.Count];

			for (int i = 0; i < Buildings.Count; i++)
			{
				buildingsInfos[i] = Buildings.ElementAt(i).Value.Serialize() as Building.BuildingSerialized;
			}

			BuildingsTimeline.BuildingsTimelineSerialized[] timelineInfos = new BuildingsTimeline.BuildingsTimelineSerialized[buildingsTimelines.Length];
			for (int i = 0; i < BuildingsTimelines.Length; i++)
			{
				timelineInfos[i] = BuildingsTimelines[i].Serialize() as BuildingsTimeline.BuildingsTimelineSerialized;
			}
			
			return new BuildingOwnerSerialized
			{
				BuildingsSerialized = buildingsInfos,
				BuildingsTimelinesSerialized = timelineInfos,
				IsAccessibleToPlayerSerialized = IsAccessibleToPlayer,
			};
		}
		#endregion Serialization
		
	}
}
