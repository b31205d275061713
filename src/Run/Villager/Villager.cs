/*
 * Holds one villager's runtime state as a set of component owners (classes, identity, stats,
 * traits, resources, topics, dating profile, citizen, generation score), each built from template
 * assets. Deserialize shows the required order. Copy first builds fresh instances from a template
 * found by scriptable id. Init then links each component back to this villager, initialises it and
 * applies any saved data. After that, ChangeNeighbour and ChangeWork switch the running systems on
 * and off, and Exile or Die tear the villager out of town, family, work and dating. Static events
 * report these changes town-wide, and Serialize bundles every component's saved form into one
 * VillagerSerialized.
 */
namespace Kingdom.Run.Villager
{
	using System;
	using System.Collections.Generic;
	using Framework.Save;
	using Kingdom.Application.Generic;
	using Kingdom.Application.Generic.Feedback;
	using Kingdom.Application.Generic.Pool;
	using Kingdom.Application.Generic.ScriptableData;
	using Kingdom.Application.Localisation.TextFormatting;
	using Kingdom.Run.Building;
	using Kingdom.Run.Couple;
	using Kingdom.Run.Family;
	using Kingdom.Run.Resource;
	using Kingdom.Run.Stat;
	using Kingdom.Run.Villager.Affinity;
	using Kingdom.Run.Villager.Citizen;
	using Kingdom.Run.Villager.Class;
	using Kingdom.Run.Villager.FilterBar.VillagerGroups;
	using Kingdom.Run.Villager.GenerationScore;
	using Kingdom.Run.Villager.Identity;
	using Kingdom.Run.Villager.Legacy;
	using Kingdom.Run.Villager.SocialRelation;
	using Kingdom.Run.Villager.Topic;
	using Kingdom.Run.Villager.Trait;
	using Kingdom.Run.Town;
	using Sirenix.OdinInspector;
	using TPLib;
	using TPLib.Log;
	using UnityEngine;

	[CreateAssetMenu(fileName = "Villager 01", menuName = "Kingdom/Villager/New Villager", order = 0)]
	public class Villager : SerializedScriptableObject, ICanDie, ISerializable, IIdentifiableScriptableObject, ITextActor
	{
		/// <summary>
		/// The serialized fields are template references set on the asset. Copy keeps them and
		/// builds separate runtime instances in the matching properties, and Reset passes
		/// classesOwner and statsOwner back in as the values to restore.
		/// </summary>
		[SerializeField]                   private bool scriptableIdVisible;
		[SerializeField]                   private string scriptableId;
		[SerializeField]                   private Citizen.Citizen       refCitizen;
		[SerializeField]                   private ClassesOwner          classesOwner;
		[SerializeField]                   private Identity.Identity     identity;
		[SerializeField]                   private StatsOwner            statsOwner;
		[SerializeField]                   private TraitsOwner           traitsOwner;
		[SerializeField]                   private ResourcesOwner        resourcesOwner;
		[SerializeField]                   private TopicsOwner           refTopicsOwner;
		[SerializeField]                   private DatingProfile         datingProfile;
		[SerializeField]                   private VillagerGenerationScore refGenerationScore;

		/// <summary>
		/// Set by Exile only when the villager still had a home, so IsHomeless stays false while
		/// Exile clears Family. It is cleared only after OnExiled has fired, so listeners still see
		/// the villager as housed.
		/// </summary>
		private bool cancelHomelessness;

		public Villager()
		{
		}
		/// <summary>
		/// Static events start as empty delegates, so they can be invoked without subscribers and
		/// fire for every villager instance.
		/// </summary>
		public static event Action<Villager, BuildingSlot> OnVillagerWorkChanged = (x, y) => {};
		public static event Action<Villager> OnVillagerNeighbourChanged = delegate {};
		public static event Action<Villager> OnAVillagerDied = delegate {};

		public event Action OnResetted = () => {};
		public event Action OnWorkChanged = () => {};
		public event Action OnExiled = () => {};
		public event Action OnDied = () => {};

		public event Action<Villager> OnFamilyBeforeSituationChanged = (x) => {};
		public event Action<Villager> OnFamilyAfterSituationChanged = (x) => {};

		public AffinitiesOwner AffinitiesOwner { get; private set; }

		public Citizen.Citizen Citizen    { get; private set; }
		public ClassesOwner ClassesOwner { get; private set; }

		public DatingProfile DatingProfile { get; set; }

		public DatingSlot DatingSlot { get; set; }

		public Identity.Identity Identity { get; private set; }

		/// <summary>
		/// A villager whose identity, physical identity or aging is missing counts as dead, not
		/// alive.
		/// </summary>
		public bool IsDead => Identity?.PhysicalIdentity?.PhysicalAging == null || Identity.PhysicalIdentity.PhysicalAging.IsDead;

		public bool IsExiled { get; private set; }

		public Family Family { get; set; }

		public Legacy.Legacy Legacy { get; private set; }

		public SocialRelations SocialRelations { get; set; }
		public ResourcesOwner ResourcesOwner { get; private set; }
		public StatsOwner     StatsOwner     { get; private set; }

		public TopicsOwner TopicsOwner { get; private set; }

		public TraitsOwner TraitsOwner { get; private set; }

		/// <summary>
		/// Falls back to 0 when there is no aging component, which keeps Age safe to read before
		/// Copy and Init have run.
		/// </summary>
		public int Age => Identity?.PhysicalIdentity?.PhysicalAging == null ? 0 : Identity.PhysicalIdentity.PhysicalAging.Age;

		/// <summary>
		/// Exile is possible only after Init, only once, and only while the town manager exists and
		/// still lists this villager among the living. CanDie adds the requirement of not already
		/// being dead.
		/// </summary>
		public bool CanExile => IsInitialized && !IsExiled && TPSingleton<TownManager>.Exist() && TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers.Contains(this);
		public bool CanDie   => !IsDead && CanExile;

		public string Id => Identity.Id;

		/// <summary>
		/// A villager with no family, or with a homeless family, is homeless unless Exile has set
		/// cancelHomelessness. For example, a housed villager being exiled stays non-homeless even
		/// after Family is set to null.
		/// </summary>
		public bool IsHomeless => (Family == null || Family.IsHomeless) && !cancelHomelessness;

		public string IdentifierId => scriptableId;
		public bool   IdentifierIdVisible => scriptableIdVisible;

		public BuildingSlot BuildingSlot { get; private set; }

		public Neighbourhood.Neighbour.Neighbour Neighbour { get; private set; }

		public Work.Work LastWorkBeforeExile { get; private set; }

		public VillagerPassiveBonus PassiveBonus { get; private set; }

		public VillagerGenerationScore GenerationScore { get; private set; }

		public bool IsInitialized { get; private set; }

		public bool IsInTown { get; private set; } = true;


		/// <summary>
		/// Shares the owner parent's Family object rather than copying it, and replaces any
		/// existing Legacy. Because Init only creates Family and Legacy when they are null, calling
		/// this before Init keeps them.
		/// </summary>
		public void BeWelcomedBy(Villager parentOwner, Villager parentPartner, bool isAdoption)
		{
			Family       = parentOwner.Family;
			this.Legacy         = new Legacy.Legacy(this, parentOwner, parentPartner, isAdoption);
			this.Legacy.TitleHeredity.BecomeInheritor(parentOwner, parentPartner);
		}

		/// <summary>
		/// A null neighbour means the villager is back in town, so aging, need services,
		/// production, XP, timed stats, traits and need consumption restart. Any neighbour stops
		/// the same systems. Reassigning the same neighbour returns early, so nothing restarts
		/// twice and no event fires.
		/// </summary>
		public void ChangeNeighbour(Neighbourhood.Neighbour.Neighbour newNeighbour)
		{
			if (Neighbour == newNeighbour)
			{
				return;
			}

			Neighbour = newNeighbour;
			IsInTown  = Neighbour == null;
			if (Neighbour == null)
			{
				this.Identity?.PhysicalIdentity?.PhysicalAging?.StartAging();
				ClassesOwner.InitClassesUniqueIdentifier();
				ClassesOwner.StartUpdateNeedServices();
				ClassesOwner.SetResourceProduction();
				this.Citizen.StartGainingXP();
				StatsOwner.StartTimedStats();
				TraitsOwner.EnableTraits();
				this.Citizen.NeedOwner.RefreshNeedsConsumption();
			}
			else
			{
				this.Identity?.PhysicalIdentity?.PhysicalAging?.StopAging();
				ClassesOwner.StopUpdateNeedServices();
				ClassesOwner.RemoveResourceProduction();
				this.Citizen.StopGainingXP();
				StatsOwner.StopTimedStats();
				TraitsOwner.DisableTraits();
				this.Citizen.NeedOwner.DisableNeedsConsumption();
			}

			OnVillagerNeighbourChanged?.Invoke(this);
		}

		/// <summary>
		/// Assigning the current slot again is a no-op. Otherwise the work clothes are updated on
		/// every age step's portrait, using null work when the slot is cleared.
		/// </summary>
		public void ChangeWork(BuildingSlot newBuildingSlot)
		{
			if (newBuildingSlot == BuildingSlot)
			{
				return;
			}

			foreach (var ageStep in this.Identity.PhysicalIdentity.PortraitIdentity.AgeSteps)
			{
				ageStep.Value.ChangeWorkClothes(newBuildingSlot?.LinkedWork);
			}

			// Each new slot becomes the remembered last work. A class transition is requested only
			// when the building defines a main class that differs from the current one, using a
			// time of 0 if the work has no transition time.
			if (newBuildingSlot != null)
			{
				LastWorkBeforeExile = newBuildingSlot.LinkedWork;
				if (newBuildingSlot.Building.BuildingProfile.BuildingMainClass != null && ClassesOwner.CurrentClass.Id != newBuildingSlot.Building.BuildingProfile.BuildingMainClass.Id)
				{
					ClassesOwner.TryChangeClassTransitionTime(newBuildingSlot.LinkedWork.HasTransitionTime ? newBuildingSlot.LinkedWork.MainClassTransitionTime : 0);
				}
			}
			else if (!IsExiled)
			{
				LastWorkBeforeExile = null;
			}

			// The slot is stored before both events fire, so listeners read the new BuildingSlot.
			BuildingSlot = newBuildingSlot;
			OnWorkChanged?.Invoke();
			OnVillagerWorkChanged?.Invoke(this, newBuildingSlot);
		}

		/// <summary>
		/// The current work decides first. The remembered last work counts only for exiled
		/// villagers, and a villager with neither has no aspirational work.
		/// </summary>
		public bool HasAnAspirationalWork()
		{
			if (this.BuildingSlot != null && this.BuildingSlot.LinkedWork != null)
			{
				return this.BuildingSlot.LinkedWork.LinkedTrait != null;
			}

			if (IsExiled && LastWorkBeforeExile != null)
			{
				return LastWorkBeforeExile.LinkedTrait != null;
			}

			return false;
		}

		public void CheckAspirationLevelUp()
		{
			if (this.BuildingSlot != null)
			{
				TraitsOwner.CheckAspirationLevelUp(BuildingSlot.Building);
			}
		}

		/// <summary>
		/// Every component except the citizen is always rebuilt, even when the template's identity
		/// is null (Identity is then left uncopied). The citizen is created only when the template
		/// has one, so later Init and Exile calls need that citizen to be present.
		/// </summary>
		public void Copy(Villager villagerToCopy)
		{
			this.scriptableId        = villagerToCopy.scriptableId;
			this.scriptableIdVisible = villagerToCopy.scriptableIdVisible;
			this.classesOwner              = villagerToCopy.classesOwner;
			ClassesOwner           = villagerToCopy.classesOwner.CreateInstance();
			ClassesOwner.Copy(villagerToCopy.classesOwner);

			this.identity    = villagerToCopy.identity;
			Identity = CreateInstance<Identity.Identity>();
			if (villagerToCopy.identity != null)
			{
				Identity.Copy(villagerToCopy.identity);
			}

			this.statsOwner = villagerToCopy.statsOwner;
			StatsOwner          = CreateInstance<StatsOwner>();
			StatsOwner.Copy(villagerToCopy.statsOwner);

			this.traitsOwner = villagerToCopy.traitsOwner;
			TraitsOwner          = CreateInstance<TraitsOwner>();
			TraitsOwner.Copy(villagerToCopy.traitsOwner);

			this.refGenerationScore = villagerToCopy.refGenerationScore;
			GenerationScore     = CreateInstance<VillagerGenerationScore>();
			GenerationScore.Copy(villagerToCopy.refGenerationScore);

			// Affinities have no template; a new empty owner is created on every copy.
			AffinitiesOwner = new AffinitiesOwner();

			this.resourcesOwner = villagerToCopy.resourcesOwner;
			ResourcesOwner          = CreateInstance<ResourcesOwner>();
			ResourcesOwner.Copy(villagerToCopy.resourcesOwner);

			this.refTopicsOwner = villagerToCopy.refTopicsOwner;
			TopicsOwner         = CreateInstance<TopicsOwner>();
			TopicsOwner.Copy(villagerToCopy.refTopicsOwner);

			this.datingProfile = villagerToCopy.datingProfile;
			DatingProfile          = CreateInstance<DatingProfile>();
			DatingProfile.Copy(villagerToCopy.datingProfile);

			this.refCitizen = villagerToCopy.refCitizen;
			if (refCitizen != null) {
				Citizen  = CreateInstance<Citizen.Citizen>();
				Citizen.Copy(villagerToCopy.refCitizen);
			}
		}

		/// <summary>
		/// The dead flag is set before Exile, so Exile sees the villager as dead and skips the
		/// game-over check. OnDied and OnAVillagerDied fire only after the whole teardown is done.
		/// </summary>
		public void Die()
		{
			Identity.PhysicalIdentity.PhysicalAging.IsDead = true;
			Exile();
			OnDied?.Invoke();
			OnAVillagerDied?.Invoke(this);
		}

		/// <summary>
		/// Family must be non-null on entry. Affected villagers are gathered before the family
		/// changes, so the final notification covers the members the villager had before leaving.
		/// </summary>
		public void Exile()
		{
			List<Villager> familyAndParentsAndNeighbourhoodMembers = null;
			VillagerGroups.GetAffectedVillagers(ref familyAndParentsAndNeighbourhoodMembers, Family, null);

			if (!IsHomeless)
			{
				cancelHomelessness = true;
			}

			IsExiled = true;
			Identity.PhysicalIdentity.PhysicalAging.StopAging();

			this.SocialRelations.BreakAllRelations();
			TPSingleton<TownManager>.Instance.VillagerOwner.RemoveLivingVillager(this);
			Family.RemoveParent(this);
			Family.TriggerFamilyChanged();
			// A child is simply removed. An adult breaks up any marriage with the Death source,
			// and if the adult owns the couple, the family's home is released.
			if (Family.IsChild(this))
			{
				Family.RemoveChild(this);
			}
			else
			{
				if (Family.MarriedCouple.IsMarried())
				{
					if (Family.MarriedCouple.IsPartner(this))
					{
						Family.MarriedCouple.BreakUp(MarriedCouple.EBreakUpSource.Death, false, true);
					}
					else
					{
						Family.MarriedCouple.BreakUp(MarriedCouple.EBreakUpSource.Death, false, true);
					}
				}


				if (Family.MarriedCouple.IsOwner(this)) {
					Family.Liveable?.ChangeFamily(null);
				}
			}

			// Work, production, XP and needs are stopped here, but aging was already stopped
			// above.
			BuildingSlot?.ChangeVillager(null);
			ClassesOwner.StopUpdateNeedServices();
			ClassesOwner.RemoveResourceProduction();
			Citizen.StopGainingXP();
			Citizen.NeedOwner.DisableNeedsConsumption();
			// A villager in an active date stops the shared dating space's seduction. An idle
			// dating slot is simply freed.
			if (DatingSlot != null) {
				if (DatingSlot.IsDating()) {
					TPSingleton<TownManager>.Instance.DatingOwner.DatingSpace.StopSeducing(DatingStopReason.VillagerExiled);
				} else {
					DatingSlot.ChangeVillager(null);
				}
			}
			TraitsOwner.DisableTraits();
			Identity.Portrait.Refresh(null);
			this.Family = null;
			OnExiled?.Invoke();
			cancelHomelessness = false;
			if (familyAndParentsAndNeighbourhoodMembers != null && familyAndParentsAndNeighbourhoodMembers.Count > 0)
			{
				VillagerGroups.OnFamiliesSituationChanged?.Invoke(familyAndParentsAndNeighbourhoodMembers);
			}

			// The game-over check runs only for a plain exile, because Die has already marked the
			// villager dead by this point.
			if (!Identity.PhysicalIdentity.PhysicalAging.IsDead) {
				TPSingleton<TownManager>.Instance.VillagerOwner.CheckGameOverCondition();
			}
		}

		/// <summary>
		/// Family, Legacy, SocialRelations and PassiveBonus are created only when missing, so
		/// values set earlier survive. Every component follows the same pattern: link it to this
		/// villager, Init it with its part of the save (or null), then Deserialize when a save is
		/// present.
		/// </summary>
		public void Init(VillagerSerialized villagerSave = null, bool isInTown = true)
		{
			IsInTown = isInTown;
			if (this.Family == null)
			{
				this.Family = new Family(this);
			}

			if (this.Legacy == null)
			{
				this.Legacy = new Legacy.Legacy(this);
			}

			if (SocialRelations == null)
			{
				this.SocialRelations = new SocialRelations();
			}

			if (PassiveBonus == null)
			{
				PassiveBonus = new VillagerPassiveBonus();
			}

			if (villagerSave != null)
			{
				Identity.PhysicalIdentity.PhysicalAging.IsDead = villagerSave.IsDead;
				IsExiled   = villagerSave.IsExiled;
				// Serialize writes an empty id when there was no last work, so the work lookup
				// runs only for a real id.
				if (villagerSave.LastWorkId != string.Empty)
				{
					LastWorkBeforeExile = TPSingleton<SettingsLinker>.Instance.AllWorkItems.GetItem(villagerSave.LastWorkId);
				}
			}

			// The identity must be linked and its id set before the married couple refreshes its
			// id.
			this.Identity.Villager = this;
			this.Identity.InitId(villagerSave?.IdentitySerialized);
			this.Family.MarriedCouple.UpdateId();
			TraitsOwner.Villager = this;

			StatsOwner.Villager = this;
			StatsOwner.CanDieOwner	= this;
			StatsOwner.Init(villagerSave?.StatOwnerSerialized);
			if (villagerSave != null)
			{
				StatsOwner.Deserialize(villagerSave.StatOwnerSerialized);
			}

			this.ClassesOwner.Villager = this;
			this.ClassesOwner.Init(villagerSave?.ClassesOwnerSerialized);
			if (villagerSave != null)
			{
				this.ClassesOwner.Deserialize(villagerSave.ClassesOwnerSerialized);
			}

			this.Identity.Init(villagerSave?.IdentitySerialized);
			if (villagerSave != null)
			{
				Identity.Deserialize(villagerSave.IdentitySerialized);
			}
			Identity.Portrait.Refresh(Identity);

			Identity.PhysicalIdentity.PhysicalAging.OnBirthday += OnBirthday;
			Identity.PhysicalIdentity.PhysicalAging.OnAgeStepChanged += Emancipate;

			this.Citizen.Villager = this;
			this.Citizen.Init(villagerSave?.CitizenSerialized);
			if (villagerSave != null)
			{
				this.Citizen.Deserialize(villagerSave.CitizenSerialized);
			}

			// Start traits are picked only for new villagers; a loaded villager gets its traits
			// from the save instead.
			if (villagerSave == null)
			{
				TraitsOwner.PickStartTraits();
			}
			TraitsOwner.Init(villagerSave?.TraitsOwnerSerialized);

			if (villagerSave != null)
			{
				TraitsOwner.Deserialize(villagerSave.TraitsOwnerSerialized);
			}

			GenerationScore.Villager = this;
			GenerationScore.Init(villagerSave);

			TopicsOwner.Villager = this;
			TopicsOwner.Init(villagerSave?.TopicsOwnerSerialized);

			if (villagerSave != null)
			{
				TopicsOwner.Deserialize(villagerSave?.TopicsOwnerSerialized);
			}

			this.SocialRelations.Init(this);
			if (villagerSave != null)
			{
				this.SocialRelations.Deserialize(villagerSave.SocialRelationsSerialized);
			}

			// A villager loaded as exiled fires the death events, even if it was exiled alive, and
			// stops its traits, XP, needs and aging. A loaded villager that is in town restarts
			// class services and production.
			if (IsExiled)
			{
				this.OnDied?.Invoke();
				OnAVillagerDied?.Invoke(this);
				TraitsOwner.DisableTraits();
				this.Citizen.StopGainingXP();
				this.Citizen.NeedOwner.DisableNeedsConsumption();
				this.Identity.PhysicalIdentity.PhysicalAging.StopAging();
			}
			else if (IsInTown)
			{
				this.ClassesOwner.InitClassesUniqueIdentifier();
				this.ClassesOwner.StartUpdateNeedServices();
				this.ClassesOwner.SetResourceProduction();
			}

			this.ResourcesOwner.Init(villagerSave?.ResourcesOwnerSerialized);
			if (villagerSave != null)
			{
				this.ResourcesOwner.Deserialize(villagerSave.ResourcesOwnerSerialized);
			}

			this.DatingProfile.LinkedVillager = this;
			this.DatingProfile.Init(villagerSave?.DatingProfileSerialized);
			if (villagerSave != null)
			{
				this.DatingProfile.Deserialize(villagerSave.DatingProfileSerialized);
			}

			// Set before the couple affinity initialises, because CanExile and other readers check
			// IsInitialized.
			IsInitialized = true;

			this.Family.MarriedCouple.CoupleAffinity.InitVillagers();

			TPSingleton<TownManager>.Instance.VillagerOwner.Log("Generate new villager: " + ClassesOwner + " " + Identity + "\n" +
			                                                     StatsOwner, CLogLevel.Medium, false, false);
		}

		public void TriggerOnFamilyBeforeSituationChanged()
		{
			this.OnFamilyBeforeSituationChanged?.Invoke(this);
		}

		public void TriggerOnFamilyAfterSituationChanged()
		{
			this.OnFamilyAfterSituationChanged?.Invoke(this);
		}

		/// <summary>
		/// Runs on every age step change but acts only when a child reaches Adult. The child leaves
		/// its parents' family and gets a new family of its own, whose homelessness is checked at
		/// once.
		/// </summary>
		private void Emancipate(AgeStepId ageStepId)
		{
			if (ageStepId == AgeStepId.Adult && this.Family.IsChild(this))
			{
				List<Villager> familyAndParentsAndNeighbourhoodMembers = null;
				VillagerGroups.GetAffectedVillagers(ref familyAndParentsAndNeighbourhoodMembers, Family, null);
				Family family = this.Family;
				this.Family.EmancipateChild(this);
				this.Family = new Family(this);
				this.Family.CheckHomeless();
				// The same list from the first call is passed by ref again, now with the new
				// family. The old family's change event fires only after the new family exists.
				VillagerGroups.GetAffectedVillagers(ref familyAndParentsAndNeighbourhoodMembers, Family, null);
				family.TriggerFamilyChanged();
				if (familyAndParentsAndNeighbourhoodMembers != null && familyAndParentsAndNeighbourhoodMembers.Count > 0)
				{
					VillagerGroups.OnFamiliesSituationChanged?.Invoke(familyAndParentsAndNeighbourhoodMembers);
				}
			}
		}

		private void OnBirthday()
		{
			TPSingleton<TownManager>.Instance.VillagerOwner.Log
			(string.Format("{0} is now {1}!", Identity.FullName, Identity.PhysicalIdentity.PhysicalAging.Age), CLogLevel.Low, false, false);
		}

		public override string ToString()
		{
			return Identity.ToString();
		}

		/// <summary>
		/// Text gender comes only from the physical identity's Female flag; every other case is
		/// treated as male.
		/// </summary>
		public TextGender GetGender()
		{
			return Identity.PhysicalIdentity.Female ? TextGender.Female : TextGender.Male;
		}

		/// <summary>
		/// The id is captured before Identity.Reset so the log can show both the old and the new
		/// id. IsInitialized stays false throughout the reset.
		/// </summary>
		public void Reset()
		{
			this.IsInitialized = false;
			string initialVillagerId = this.Id;
			TraitsOwner.Reset();
			ClassesOwner.Reset(this.classesOwner);
			Citizen.Reset();
			DatingProfile.Reset();
			TopicsOwner.Reset();
			SocialRelations.Reset();
			PassiveBonus.Reset();
			Identity.Reset();
			Identity.Portrait.Refresh(Identity, true);
			StatsOwner.Reset(this.statsOwner);
			// Start traits are picked again but left disabled.
			TraitsOwner.PickStartTraits();
			TraitsOwner.DisableTraits();
			GenerationScore.Reset();
			// Topics are reset and then re-initialised with no save data.
			TopicsOwner.Init(null);
			this.IsInitialized = true;
			OnResetted?.Invoke();
			TPSingleton<TownManager>.Instance.VillagerOwner.Log($"Resetting villager: {initialVillagerId} to {this.Id} complete !", CLogLevel.Medium, false, false);
		}

		/// <summary>
		/// Only the owner of the married couple writes the family, so other members leave
		/// FamilySerialized null. LastWorkId is empty when there is no last work.
		/// </summary>
		public ISerializedData Serialize()
		{
			return new VillagerSerialized()
				   {
					   ClassesOwnerSerialized = ClassesOwner.Serialize() as ClassesOwner.ClassesOwnerSerialized,
					   CitizenSerialized  = Citizen.Serialize() as Citizen.Citizen.CitizenSerialized,
					   DatingProfileSerialized = DatingProfile.Serialize() as DatingProfile.DatingProfileSerialized,
					   FamilySerialized   = Family != null && Family.MarriedCouple.IsOwner(this) ? Family.Serialize() as Family.FamilySerialized : null,
					   IdentitySerialized = Identity.Serialize() as Identity.Identity.IdentitySerialized,
					   IsDead             = IsDead,
					   IsExiled           = IsExiled,
					   LastWorkId		  = LastWorkBeforeExile != null ? LastWorkBeforeExile.Id : string.Empty,
					   LegacySerialized = Legacy.Serialize() as Legacy.Legacy.LegacySerialized,
					   ResourcesOwnerSerialized = ResourcesOwner.Serialize() as ResourcesOwner.ResourcesOwnerSerialized,
					   StatOwnerSerialized = StatsOwner.Serialize() as StatsOwner.StatsOwnerSerialized,
					   TopicsOwnerSerialized = TopicsOwner.Serialize() as TopicsOwner.TopicsOwnerSerialized,
					   TraitsOwnerSerialized  = TraitsOwner.Serialize() as TraitsOwner.TraitsOwnerSerialized,
					   SocialRelationsSerialized = SocialRelations.Serialize() as SocialRelations.SocialRelationsSerialized,
					   VillagerScriptableId = IdentifierId
				   };
		}

		/// <summary>
		/// Rebuilds the villager from the template whose id was saved, then runs Init with the
		/// saved data. Family and Legacy are restored separately through DeserializeFamily and
		/// DeserializeLegacy.
		/// </summary>
		public void Deserialize(ISerializedData serializedData)
		{
			VillagerSerialized villagerSerialized = serializedData as VillagerSerialized;
			this.Copy(TPSingleton<TownManager>.Instance.VillagerOwner.VillagerItems.GetItem(villagerSerialized.VillagerScriptableId));
			this.Init(villagerSerialized);
		}

		public void DeserializeFamily(Family.FamilySerialized familySerialized)
		{
			this.Family.Deserialize(familySerialized);
		}

		/// <summary>
		/// After the legacy is restored, title heredity is applied again from the restored parents,
		/// just as BeWelcomedBy does for a new villager.
		/// </summary>
		public void DeserializeLegacy(Legacy.Legacy.LegacySerialized legacySerialized)
		{
			this.Legacy.Deserialize(legacySerialized);
			this.Legacy.TitleHeredity.BecomeInheritor(this.Legacy.Relative.ParentOwner, this.Legacy.Relative.ParentPartner);
		}

		/// <summary>
		/// Stores one serialized part per component, plus the dead and exiled flags, the last work
		/// id and the template id that Deserialize uses to pick the asset to copy.
		/// </summary>
		public class VillagerSerialized : ISerializedData
		{
			public ClassesOwner.ClassesOwnerSerialized ClassesOwnerSerialized { get; set; }
			public Citizen.Citizen.CitizenSerialized CitizenSerialized    { get; set; }
			public DatingProfile.DatingProfileSerialized DatingProfileSerialized       { get; set; }
			public Family.FamilySerialized                           FamilySerialized         { get; set; }
			public Identity.Identity.IdentitySerialized               IdentitySerialized       { get; set; }
			public bool                                               IsDead                   { get; set; }
			public bool                                               IsExiled                 { get; set; }
			public string                                             LastWorkId               { get; set; }
			public Legacy.Legacy.LegacySerialized LegacySerialized        { get; set; }
			public ResourcesOwner.ResourcesOwnerSerialized           ResourcesOwnerSerialized { get; set; }
			public StatsOwner.StatsOwnerSerialized                   StatOwnerSerialized      { get; set; }
			public TopicsOwner.TopicsOwnerSerialized                 TopicsOwnerSerialized    { get; set; }
			public TraitsOwner.TraitsOwnerSerialized                 TraitsOwnerSerialized    { get; set; }
			public SocialRelations.SocialRelationsSerialized SocialRelationsSerialized { get; set; }
			public string VillagerScriptableId { get; set; }
		}
	}
}
