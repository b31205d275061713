/*
 * Builds and holds the state of one town run. On Init, each template asset assigned in the
 * inspector gets a new runtime instance: it is created, copied from the template, then initialised
 * from its section of an optional save. Other code reaches these runtime owners through the public
 * properties of the singleton. Serialize gathers each owner's snapshot into a
 * TownManagerSerialized, and Deserialize pushes one back into the live owners, so Init has to run
 * first. OpenVictoryPopup settles the end-of-game state and raises OnGameFinished, and two console
 * commands fill a town with buildings and workers for testing.
 */
using System;
using System.Linq;
using Framework;
using Framework.Save;
using Kingdom.Application.Generic;
using Kingdom.Run.Building;
using Kingdom.Run.Couple;
using Kingdom.Run.Decree;
using Kingdom.Run.Resource;
using Kingdom.Run.Road;
using Kingdom.Run.Service;
using Kingdom.Run.Stat;
using Kingdom.Run.TownEvent;
using Kingdom.Run.Town.TownJournal;
using Kingdom.Run.Town.YearReport;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Citizen;
using Kingdom.Run.Villager.Identity.Portrait;
using Kingdom.Run.Villager.SocialRelation;
using Kingdom.Run.Villager.Trait;
using Kingdom.Run.Building.Mentoring;
using Kingdom.Run.Villager.Citizen.Need;
using Sirenix.Utilities;
using TPLib;
using TPLib.Debugging;
using TPLib.Debugging.Console;
using UnityEngine;

namespace Kingdom.Run.Town
{
    /// <summary>
    /// Each serialized owner field is the template, and the property with the matching name is the
    /// per-run copy built by Init, so gameplay code should go through the properties.
    /// </summary>
    public class TownManager : Manager<TownManager>, ISerializable
    {
        /// <summary>
        /// Every child under this transform is destroyed at the start of each Init.
        /// </summary>
        [SerializeField]
        Transform portraitParent;
        [SerializeField]
        VillagerPortraitRenderer portraitRendererPrefab;

        /// <summary>
        /// Reached statically through MoraleStat rather than copied per run like the owners.
        /// </summary>
        [Header("This is probably a temporary way to access these stats.")]
        [SerializeField]
        Stat.Stat moraleStat;
        [SerializeField]
        DataStringTable traitTagsList;
        
        /// <summary>
        /// Within this class these owner templates are only read in Init, as copy sources for the
        /// runtime instances.
        /// </summary>
        [SerializeField]
        VillagersOwner villagerOwner;
        [SerializeField]
        ResourcesOwner resourcesOwner;
        [SerializeField]
        BuildingOwner buildingOwner;
        [SerializeField]
        Road.Road road;
        [SerializeField]
        DatingOwner datingOwner;
        [SerializeField]
        SocialRelationOwner socialRelationOwner;
        [SerializeField]
        ServicesOwner servicesOwner;
        [SerializeField]
        EventOwner eventOwner;
        [SerializeField]
        TownJournalOwner townJournalOwner;
        [SerializeField]
        YearReportOwner yearReportOwner;
        [SerializeField] 
        private MentoringOwner mentoringOwner;
        [SerializeField]
        VillagerNamePool villagerNamePool;
        [SerializeField]
        DecreeOwner decreeOwner;
        /// <summary>
        /// Unlike the owners, these two assets are not copied: Init calls Init on the assets
        /// themselves, and the properties return them directly.
        /// </summary>
        [SerializeField]
        NeedLevelDistribution needLevelDistribution;
        [SerializeField]
        ScriptableObjectsTraitItems traitItems;

        /// <summary>
        /// Starts with an empty handler, so invoking it never meets a null delegate; the argument
        /// is true only for Victory.
        /// </summary>
        public event Action<bool> OnGameFinished = a => { };

        public enum EnumEndGameState { Victory, Defeat, GivingUp }
        public EnumEndGameState EndGameState;
        
        /// <summary>
        /// Reads through Instance, so it needs the singleton to exist.
        /// </summary>
        public static Stat.Stat MoraleStat => Instance.moraleStat;
        
        /// <summary>
        /// These properties are assigned only in Init and stay null until the first Init.
        /// </summary>
        public BuildingOwner BuildingOwner { get; private set; }        
        public DatingOwner DatingOwner { get; private set; }        
        public SocialRelationOwner SocialRelationOwner { get; private set; }
        public EventOwner EventOwner { get; private set; }
        public Transform PortraitParent => portraitParent;
        public VillagerPortraitRenderer PortraitRendererPrefab => portraitRendererPrefab;
        public ResourcesOwner ResourcesOwner { get; private set; }
        public Road.Road Road { get; private set; }
        public ServicesOwner ServicesOwner { get; private set; }
        public DataStringTable TraitTagsList => traitTagsList;
        public TownJournalOwner TownJournalOwner { get; private set; }
        public VillagersOwner VillagerOwner { get; private set; }
        public YearReportOwner YearReportOwner { get; private set; }
        public MentoringOwner MentoringOwner { get; private set; }
        public VillagerNamePool VillagerNamePool { get; private set; }
        public DecreeOwner DecreeOwner { get; private set; }
        public NeedLevelDistribution NeedLevelDistribution => needLevelDistribution;
        public ScriptableObjectsTraitItems TraitItems => traitItems;

        /// <summary>
        /// Passing null starts a new town, because every townManagerSave?.X section then reaches
        /// its owner's Init as null. Calling it again rebuilds every owner from the templates and
        /// drops the previous instances. The order below is kept so that later owners find earlier
        /// ones already in place: resources, services and dating come first, then the name pool and
        /// villagers, then buildings, road, events and the rest.
        /// </summary>
        public void Init(TownManagerSerialized townManagerSave = null)
        {
            // Only the registered singleton instance builds state; any other copy of the component
            // does nothing.
            if (Instance != this) return;

            //preventing linking of events to a destroyed and non-null owner
            if (TownJournalOwner != null){
                TownJournalOwner.RemoveAllEntriesTemplatesListeners();
                // Until the journal is recreated further down, this property still refers to the
                // destroyed instance.
                Destroy(TownJournalOwner);
            }
            
            // These shared assets are re-initialised on every Init, not only the first.
            NeedLevelDistribution.Init();
            TraitItems.Init();

            TPHelpers.DestroyChildren(PortraitParent);

            // Same three-step pattern for each owner: create a new ScriptableObject, copy the
            // template into it, then Init with the saved section, or null for a new town.
            ResourcesOwner = ScriptableObject.CreateInstance<ResourcesOwner>();
            ResourcesOwner.Copy(resourcesOwner);
            ResourcesOwner.Init(townManagerSave?.ResourcesOwnerSerialized);

            ServicesOwner = ScriptableObject.CreateInstance<ServicesOwner>();
            ServicesOwner.Copy(servicesOwner);
            ServicesOwner.Init(townManagerSave?.ServicesOwnerSerialized);

            DatingOwner = ScriptableObject.CreateInstance<DatingOwner>();
            DatingOwner.Copy(datingOwner);
            DatingOwner.Init(townManagerSave?.DatingOwnerSerialized);

            StatBonus.ResetStatBonus(); //Because of a bug when unit test runs, I have to reset this cache class

            VillagerNamePool = ScriptableObject.CreateInstance<VillagerNamePool>();
            VillagerNamePool.Copy(villagerNamePool);
            VillagerNamePool.Init(townManagerSave?.VillagerNamePoolSerialized);
            
            VillagerOwner = ScriptableObject.CreateInstance<VillagersOwner>();
            VillagerOwner.Copy(villagerOwner);
            VillagerOwner.Init(townManagerSave?.VillagerOwnerSerialized);

            // Runs only after the new VillagerOwner has been created and initialised just above.
            DatingOwner.InitCheckOnVillagerRemoved();
            
            // Same teardown as the journal: listeners are removed before the old report owner is
            // destroyed.
            if (YearReportOwner != null)
            {
                YearReportOwner.RemoveAllPartsListeners();
                Destroy(YearReportOwner);
            }
            YearReportOwner = ScriptableObject.CreateInstance<YearReportOwner>();
            YearReportOwner.Copy(yearReportOwner);
            // Init takes no save data here; saved year-report content comes back only through
            // Deserialize.
            YearReportOwner.Init();
            
            BuildingOwner = ScriptableObject.CreateInstance<BuildingOwner>();
            BuildingOwner.Copy(buildingOwner);
            BuildingOwner.Init(townManagerSave?.BuildingOwnerSerialized);

            // Road builds its instance through its own CreateInstance call rather than
            // ScriptableObject.CreateInstance, then copies and initialises like the others.
            Road = road.CreateInstance();
            Road.Copy(road); 
            Road.Init(townManagerSave?.RoadSerialized);

            EventOwner = ScriptableObject.CreateInstance<EventOwner>();
            EventOwner.Copy(eventOwner);
            EventOwner.Init(townManagerSave?.EventOwnerSerialized);

            MentoringOwner = ScriptableObject.CreateInstance<MentoringOwner>();
            MentoringOwner.Copy(mentoringOwner);
            // Mentoring gets no save section in Init, and neither Serialize nor Deserialize
            // handles it.
            MentoringOwner.Init();
            
            // The journal is created here, but its Init waits until DecreeOwner and
            // SocialRelationOwner below have been set up.
            TownJournalOwner = ScriptableObject.CreateInstance<TownJournalOwner>();
            TownJournalOwner.Copy(townJournalOwner);

            DecreeOwner = ScriptableObject.CreateInstance<DecreeOwner>();
            DecreeOwner.Copy(decreeOwner);
            DecreeOwner.Init(townManagerSave?.DecreeOwnerSerialized);

            SocialRelationOwner = ScriptableObject.CreateInstance<SocialRelationOwner>();
            SocialRelationOwner.Copy(socialRelationOwner);
            SocialRelationOwner.Init(townManagerSave?.SocialRelationOwnerSerialized);

            TownJournalOwner.Init(townManagerSave?.TownJournalOwnerSerialized);

            //Must be after Village.Init() because UIOptionPopup get all buildings from village.Init()
            UIApplicationLinker.Instance.OptionPopup.SwitchScene();
        }

        /// <summary>
        /// Giving up overrides everything; otherwise any living villager means Victory and none
        /// means Defeat. For example, giveUp false with 0 living villagers gives Defeat and raises
        /// OnGameFinished(false). The popup is refreshed before it opens, so it shows the state
        /// that was just set.
        /// </summary>
        public void OpenVictoryPopup(bool giveUp = false)
        {
            EndGameState = giveUp ? EnumEndGameState.GivingUp : VillagerOwner.LivingVillagers.Count>0 ? EnumEndGameState.Victory : EnumEndGameState.Defeat;
            OnGameFinished?.Invoke(EndGameState == EnumEndGameState.Victory);
            UILinker.Instance.VictoryPopup.Refresh();
            UILinker.Instance.VictoryPopup.Open();
        }

        /// <summary>
        /// Debug setup: builds every building and adds couples, then hands each adult, after maxing
        /// their level, a job round-robin over the building keys, then gives the castle to the
        /// family of the second living villager. With keys [A, Castle, B], the first adult goes to
        /// A, the second skips Castle and goes to B, and the index then wraps to 0.
        /// </summary>
        [DevConsoleCommand("TownSetLateGameSetup")]
        public static void DBG_TownSetLateGameSetup()
        {
            BuildingOwner.DBG_BuildBuildingAll();
            VillagersOwner.DBG_VillagerCreatesCouplesWithChildren(8, 1);
            VillagersOwner.DBG_VillagerCreatesCouplesWithChildren(9, 0);
            // The keys are taken after DBG_BuildBuildingAll, so they include every building; the
            // loop walks them in dictionary key order.
            string[] keys = Instance.BuildingOwner.Buildings.Keys.ToArray();
            int keyIdx = 0;
            
            foreach (Villager.Villager villager in Instance.VillagerOwner.LivingVillagers.Where(villager => villager.Identity.PhysicalIdentity.PhysicalAging.IsAnAdult))
            {
                Citizen.DBG_CitizenGoLevelMax(villager.Id);
                
                // The castle is never staffed this way; its index is stepped over.
                if (Instance.BuildingOwner.Buildings[keys[keyIdx]] == Instance.BuildingOwner.Castle) keyIdx++;
                
                // An unbuilt building gives the adult no job, but the index still moves on.
                if (Instance.BuildingOwner.Buildings[keys[keyIdx]].IsBuilt)
                    BuildingOwner.DBG_BuildingAddWorker(keys[keyIdx], villager.Id);
                
                keyIdx++;
                
                // Wraps so adults keep cycling through the buildings when there are more adults
                // than keys.
                if (keyIdx >= keys.Length) keyIdx = 0;
            }
            
            //Set a family member as castle owner
            Instance.BuildingOwner.Castle.ChangeFamily(Instance.VillagerOwner.LivingVillagers[1].Family);
        }

        /// <summary>
        /// Same round-robin as the late-game setup, but with other counts, a DBG_BuildingUnlockSlot
        /// call on every building before staffing, and false passed to DBG_BuildingAddWorker.
        /// </summary>
        [DevConsoleCommand("TownSetEndGameSetup")]
        public static void DBG_TownSetEndGameSetup()
        {
            BuildingOwner.DBG_BuildBuildingAll();
            VillagersOwner.DBG_VillagerCreatesCouplesWithChildren(10, 1);
            VillagersOwner.DBG_VillagerCreatesCouplesWithChildren(25, 0);
            string[] keys = Instance.BuildingOwner.Buildings.Keys.ToArray();
            int keyIdx = 0;
            
            Instance.BuildingOwner.Buildings.ForEach(building => BuildingOwner.DBG_BuildingUnlockSlot(building.Key, true, 2));
            
            foreach (Villager.Villager villager in Instance.VillagerOwner.LivingVillagers.Where(villager => villager.Identity.PhysicalIdentity.PhysicalAging.IsAnAdult))
            {
                Citizen.DBG_CitizenGoLevelMax(villager.Id);
                
                if (Instance.BuildingOwner.Buildings[keys[keyIdx]] == Instance.BuildingOwner.Castle) keyIdx++;
                
                if (Instance.BuildingOwner.Buildings[keys[keyIdx]].IsBuilt)
                    BuildingOwner.DBG_BuildingAddWorker(keys[keyIdx], villager.Id, false);
                
                keyIdx++;
                
                if (keyIdx >= keys.Length) keyIdx = 0;
            }
            
            //Set a family member as castle owner
            Instance.BuildingOwner.Castle.ChangeFamily(Instance.VillagerOwner.LivingVillagers[1].Family);
        }
        
        /// <summary>
        /// Restores into the owners already built by Init rather than creating new ones. The `as`
        /// cast gives null for any other data type, and the first section access then throws. The
        /// villager section is restored first.
        /// </summary>
        public void Deserialize(ISerializedData serializedData)
        {
            var townManagerSave = serializedData as TownManagerSerialized;
            
            VillagerOwner.Deserialize(townManagerSave.VillagerOwnerSerialized);
            BuildingOwner.Deserialize(townManagerSave.BuildingOwnerSerialized);
            DatingOwner.Deserialize(townManagerSave.DatingOwnerSerialized);
            SocialRelationOwner.Deserialize(townManagerSave.SocialRelationOwnerSerialized);
            Road.Deserialize(townManagerSave.RoadSerialized);
            EventOwner.Deserialize(townManagerSave.EventOwnerSerialized);
            ResourcesOwner.Deserialize(townManagerSave.ResourcesOwnerSerialized);
            TownJournalOwner.Deserialize(townManagerSave.TownJournalOwnerSerialized);
            ServicesOwner.Deserialize(townManagerSave.ServicesOwnerSerialized);
            YearReportOwner.Deserialize(townManagerSave.YearReportOwnerSerialized);
            VillagerNamePool.Deserialize(townManagerSave.VillagerNamePoolSerialized);
            DecreeOwner.Deserialize(townManagerSave.DecreeOwnerSerialized);
        }

        /// <summary>
        /// Each snapshot is cast with `as`, so an owner returning a different type leaves its
        /// section null instead of throwing.
        /// </summary>
        public ISerializedData Serialize()
        {
            var townManagerSerialized = new TownManagerSerialized
            {
                BuildingOwnerSerialized = BuildingOwner.Serialize() as BuildingOwner.BuildingOwnerSerialized,
                DatingOwnerSerialized = DatingOwner.Serialize() as DatingOwner.DatingOwnerSerialized,
                SocialRelationOwnerSerialized = SocialRelationOwner.Serialize() as SocialRelationOwner.SocialRelationOwnerSerialized,
                EventOwnerSerialized = EventOwner.Serialize() as EventOwner.EventOwnerSerialized,
                ResourcesOwnerSerialized = ResourcesOwner.Serialize() as ResourcesOwner.ResourcesOwnerSerialized,
                RoadSerialized = Road.Serialize() as Road.Road.RoadSerialized,
                ServicesOwnerSerialized = ServicesOwner.Serialize() as ServicesOwner.ServicesOwnerSerialized,
                TownJournalOwnerSerialized = TownJournalOwner.Serialize() as TownJournalOwner.TownJournalOwnerSerialized,
                VillagerOwnerSerialized = VillagerOwner.Serialize() as VillagersOwner.VillagerOwnerSerialized,
                YearReportOwnerSerialized = YearReportOwner.Serialize() as YearReportOwner.YearReportOwnerSerialized,
                VillagerNamePoolSerialized = VillagerNamePool.Serialize() as VillagerNamePool.VillagerNamePoolSerialized,
                DecreeOwnerSerialized = DecreeOwner.Serialize() as DecreeOwner.DecreeOwnerSerialized
            };
            
            return townManagerSerialized;
        }

        /// <summary>
        /// Holds one section per owner. Init reads every section except YearReportOwnerSerialized,
        /// which only Deserialize uses; no section exists for mentoring.
        /// </summary>
        public class TownManagerSerialized : ISerializedData
        {
            public BuildingOwner.BuildingOwnerSerialized BuildingOwnerSerialized { get; set; }
            public DatingOwner.DatingOwnerSerialized DatingOwnerSerialized { get; set; }
            public SocialRelationOwner.SocialRelationOwnerSerialized SocialRelationOwnerSerialized { get; set; }
            public EventOwner.EventOwnerSerialized EventOwnerSerialized { get; set; }
            public ResourcesOwner.ResourcesOwnerSerialized ResourcesOwnerSerialized { get; set; }
            public Road.Road.RoadSerialized RoadSerialized { get; set; }
            public ServicesOwner.ServicesOwnerSerialized ServicesOwnerSerialized { get; set; }
            public TownJournalOwner.TownJournalOwnerSerialized TownJournalOwnerSerialized { get; set; }
            public VillagersOwner.VillagerOwnerSerialized VillagerOwnerSerialized { get; set; }
            public YearReportOwner.YearReportOwnerSerialized YearReportOwnerSerialized { get; set; }
            public VillagerNamePool.VillagerNamePoolSerialized VillagerNamePoolSerialized { get; set; }
            public DecreeOwner.DecreeOwnerSerialized DecreeOwnerSerialized { get; set; }
        }
    }
}
