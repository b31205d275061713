/*
 * Tracks which of a villager's class instances is current and drives what that class does over
 * time. Copy builds per-owner class instances from the asset's default entries and picks the
 * starting class. Init links those instances back to this owner, indexes their ids and subscribes
 * to day and restart events. ChangeCurrentClass swaps the class while withdrawing and
 * re-registering resource production and service needs. Each batch of passed days counts down a
 * pending transition toward the workplace's main class and pays out class production, and the same
 * object also supplies save data, tooltip text and two developer console commands.
 */
using Framework;
using TPLib;
using TPLib.UI.Tooltips;
using TPLib.Log;
using System.Collections.Generic;
using UnityEngine;
using System;
using Framework.Save;
using Kingdom.Run.Timing;
using Kingdom.Run.Town;
using Kingdom.Run.Building.Castle.Satisfaction;
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Run.Service;
using Kingdom.Run.Villager.Legacy;
using Kingdom.Application.Localisation;
using Kingdom.Application.Localisation.TextFormatting;
using TPLib.Debugging;
using TPLib.Debugging.Console;
using TPLib.Localization;
using static Kingdom.Run.Resource.ResourceProduction;
using Kingdom.Run.Villager.Identity;
using TooltipClassInterface = TPLib.UI.Tooltips.TooltipClassInterface;

namespace Kingdom.Run.Villager.Class
{
	public abstract class ClassesOwner : Owner, ISerializable, TooltipClassInterface.ITooltipTitleClient,
	                                     TooltipClassInterface.ITooltipClient, ITooltipDescriptionClient,
	                                     ITooltipEmphasisClient, TooltipClassInterface.IClientUtilsSetter,
	                                     TooltipClassInterface.IClientUtilsRemoteEvent
	{
		[Serializable]
		public class DefaultClass
		{
			[SerializeField] private Class villagerClass;
			[SerializeField] private bool  isDefault;

			public bool  IsDefault    => isDefault;
			public Class VillagerClass => villagerClass;
		}

		[Serializable]
		public class HistoryClass
		{
			public string   ClassName { get; set; }
			public DateTime Date      { get; set; }
		}

		public class StringToClassIdConverter : StringToStringCollectionEntryConverter
		{
			/// <summary>
			/// A fresh copy of the shared static id list is built on every access, so console
			/// suggestions include ids registered after this converter was created.
			/// </summary>
			protected override List<string> Entries => new List<string>(ExistingClassIds);
		}

		public class ClassesOwnerSerialized : ISerializedData
		{
			public string         CurrentClassName         { get; set; }
			public HistoryClass[] HistoryClassesSerialized { get; set; }
			public int            ClassTransitionTime      { get; set; }
			public int            ClassProductionTime      { get; set; }
		}

		/// <summary>
		/// Copy turns these entries into this owner's Classes array, index for index, and makes the
		/// flagged entry the starting class.
		/// </summary>
		[SerializeField] private DefaultClass[]      defaultClasses                 = new DefaultClass[3];
		[SerializeField] private ClassLegacySettings classLegacySettings;
		public event Action                          OnCurrentClassChanged          = delegate {};
		public event Action                          OnClassTransitionTimeChanged   = delegate {};
		public static event Action<Villager>         OnVillagerClassChanged         = delegate {};


		public List<HistoryClass>   HistoryClasses { get; set; }         = new ();
		public ServicesNeeder       ServicesNeeder { get; private set; } = new ();
		public event Action OnRefreshTooltip = delegate {  };

		/// <summary>
		/// Static and shared by every owner: Init adds each class id it has not seen yet, so the
		/// list is the union of all initialised owners' ids.
		/// </summary>
		public static List<string> ExistingClassIds { get; set; } = new ();
		protected ClassesOwner() {}

		public abstract ClassesOwner CreateInstance();
		public          Class        CurrentClass { get; protected set; }
		public          Class[]      Classes      { get; protected set; }
		public          string[]     ClassesIds   { get; private set; }
		public          int          ClassTransitionTime { get; protected set; }
		public          int          ClassProductionTime { get; set; }

		/// <summary>
		/// ChangeCurrentClass appends the outgoing class just before switching, so after a change
		/// this names the class that was left; it returns an empty string while the history is
		/// empty.
		/// </summary>
		public string PreviousClassId
		{
			get
			{
				if (HistoryClasses.Count <= 0)
					return string.Empty;
				return HistoryClasses[HistoryClasses.Count - 1].ClassName;
			}
		}

		public Villager Villager { get; set; }

		public override void Copy(Owner ownerToCopy)
		{
			base.Copy(ownerToCopy);

			ClassesOwner classesOwner = ownerToCopy as ClassesOwner;
			Classes = new Class[classesOwner.defaultClasses.Length];
			for (int i = 0; i < Classes.Length; i++)
			{
				Classes[i] = CreateInstance<Class>();
				Classes[i].Copy(classesOwner.defaultClasses[i]);

				// Each flagged entry replaces the previous pick, so when several are flagged the
				// last one wins; the initialization flag keeps these picks out of the history.
				if (classesOwner.defaultClasses[i].IsDefault)
					ChangeCurrentClass(Classes[i], true);
			}

			// With no flagged entry, a uniformly random class from the copied array becomes
			// current.
			if (!CurrentClass)
				ChangeCurrentClass(Classes[UnityEngine.Random.Range(0, Classes.Length)], true);

			classLegacySettings = classesOwner.classLegacySettings;
		}

		public Class GetClassById(string classId)
		{
			// Relies on ClassesIds, built in Init, having the same order as Classes; an id that is
			// not found gives index -1 and the array access throws.
			return Classes[Array.IndexOf(ClassesIds, classId)];
		}

		public void ChangeCurrentClass(Class newClass, bool isInitialization = false)
		{
			if (newClass == CurrentClass)
				return;

			// The outgoing class id is recorded with the current game date; changes made during
			// initialization leave no history entry.
			if (!isInitialization)
				AddClassChangeToHistory(CurrentClass.Id, TPSingleton<TimeManager>.Instance.CurrentDate);

			// Both calls read CurrentClass, so they must run before the assignment to withdraw the
			// old class's production and service needs rather than the new one's.
			RemoveResourceProduction();
			StopUpdateNeedServices();

			CurrentClass        = newClass;
			ClassProductionTime = 0;

			// A villager outside town gets the new class but no production, needs or change
			// events, whereas a null Villager carries on through the registration steps.
			if (Villager != null && !Villager.IsInTown)
				return;

			SetResourceProduction();
			StartUpdateNeedServices();

			if (isInitialization)
				return;

			OnCurrentClassChanged();
			OnVillagerClassChanged(Villager);
		
			// PreviousClassId here reads the history entry added at the top of this call, so the
			// log shows the old and new ids.
			TPSingleton<TownManager>.Instance.VillagerOwner.
				Log(Villager.Id + " Change class from " + PreviousClassId +
				    " to " + CurrentClass.Id);
		}

		public void UpdateClassEffects(int daysPassed)
		{
			// Dead or removed villagers stop progressing.
			if (!TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers.Contains(Villager))
				return;

			// The transition countdown only runs while the villager works in a building that has a
			// main class and whose linked work uses a transition time; reaching zero or below
			// switches to that main class.
			if (Villager.BuildingSlot != null &&
			    Villager.BuildingSlot.Building.BuildingProfile.BuildingMainClass != null &&
			    Villager.BuildingSlot.LinkedWork.HasTransitionTime &&
			    ClassTransitionTime > 0)
			{
				ClassTransitionTime -= daysPassed;
				OnClassTransitionTimeChanged?.Invoke();
				if (ClassTransitionTime <= 0)
				{
					ChangeCurrentClass(GetClassById
					                       (Villager.BuildingSlot.Building.BuildingProfile.BuildingMainClass.Id));
				}
			}

			if (CurrentClass != null)
			{
				ClassProductionTime += daysPassed;
				// Production carries over between calls: with a production time of 3, a stored
				// time of 2 and 5 days passed, the total 7 pays out twice and leaves 1.
				while (ClassProductionTime >= CurrentClass.ClassProduction.Time)
				{
					ClassProductionTime -= CurrentClass.ClassProduction.Time;
					TPSingleton<TownManager>.Instance.ResourcesOwner.IncreaseResource(
						CurrentClass.ClassProduction.ResourceAmount.Resource.Id,
						CurrentClass.ClassProduction.ResourceAmount.Amount
					);
				}
			}
		}

		public void AddClassChangeToHistory(string className, DateTime date)
		{
			HistoryClasses.Add(new HistoryClass());
			HistoryClasses[HistoryClasses.Count - 1].ClassName = className;
			HistoryClasses[HistoryClasses.Count - 1].Date      = date;

			TPSingleton<TownManager>.Instance.VillagerOwner.
				Log(String.Format("Add class change to history {0} {1} {2}", Villager.Id, className, date));
		}

		public virtual void InheritClassFromParent(Villager parentOwner, Villager parentPartner)
		{
			// One parent is picked at random, and that parent's class id is then mapped onto this
			// owner's own instance; the initialization flag means no history entry and no change
			// events.
			ClassesOwner parentClassesOwner = (Extensions.RandomBool() ? parentOwner : parentPartner).ClassesOwner;
			Class        parentClass        = parentClassesOwner.CurrentClass;
			ChangeCurrentClass(GetClassById(parentClass.Id),true);
		}

		public override void Init(ISerializedData serializedData = null)
		{
			base.Init(serializedData);

			// Ids are filled in the same order as Classes, which GetClassById depends on, and each
			// class gets this owner as back-reference before its own Init runs.
			ClassesIds = new string[Classes.Length];
			for (int i = 0; i < Classes.Length; i++)
			{
				Classes[i].ClassesOwner = this;
				Classes[i].Init();
				ClassesIds[i] = Classes[i].Id;

				if (!ExistingClassIds.Contains(Classes[i].Id))
					ExistingClassIds.Add(Classes[i].Id);
			}

			// CheckOnRestart and Reset remove these handlers again, so a repeated Init does not
			// stack duplicate handlers.
			TPSingleton<TimeManager>.Instance.OnAmountOfDaysPassed += UpdateClassEffects;
			TPSingleton<SceneLoader>.Instance.OnRestart            += CheckOnRestart;
		}

		public void InitClassesUniqueIdentifier()
		{
			// Unique identifiers need a villager with a non-empty id, so this must run after
			// Villager is assigned.
			if (Classes == null || Classes.Length == 0 || Villager == null || Villager.Id == string.Empty)
			{
				LogWarning("Couldn't initialize properly classes unique identifiers !");
				return;
			}

			for (int i = 0; i < Classes.Length; i++)
				Classes[i].CreateUniqueIdentifier();
		}

		public override string ToString()
		{
			return CurrentClass.Id;
		}

		public void StartUpdateNeedServices()
		{
			if (!CurrentClass)
				return;

			ServicesNeeder.EnableNeeds(CurrentClass.ClassServices, CurrentClass.NameLocaKey);
		}

		// On met fin a la gestion des besoins en service du villageois en fonction de sa class
		public void StopUpdateNeedServices()
		{
			if (!CurrentClass)
				return;

			ServicesNeeder.DisableNeeds(CurrentClass.ClassServices, CurrentClass.NameLocaKey);
		}

		public void RemoveResourceProduction()
		{
			if (CurrentClass == null || string.IsNullOrEmpty(CurrentClass.Id))
				return;

			// The ids Peasant, Artisan and Noble select their own production type and any other id
			// falls back to Total; SetResourceProduction uses the same mapping, so removal clears
			// the entry that setting created.
			ResourceProductionType productionType = CurrentClass.Id switch
			{
				"Peasant" => ResourceProductionType.Peasant,
				"Artisan" => ResourceProductionType.Artisan,
				"Noble"   => ResourceProductionType.Noble,
				_         => ResourceProductionType.Total
			};

			TPSingleton<TownManager>.Instance.ResourcesOwner
			                        .GetResourceById(CurrentClass.ClassProduction.ResourceAmount.Resource.Id)
			                        .ChangeProduction(CurrentClass, productionType, int.MinValue);
		}

		public void SetResourceProduction()
		{
			if (CurrentClass == null || Villager == null)
				return;

			ResourceProductionType productionType = CurrentClass.Id switch
			{
				"Peasant" => ResourceProductionType.Peasant,
				"Artisan" => ResourceProductionType.Artisan,
				"Noble"   => ResourceProductionType.Noble,
				_         => ResourceProductionType.Total
			};

			// The class amount, passed through GetResourceProduction and multiplied by 12, is
			// registered under the same class and type key that RemoveResourceProduction clears.
			TPSingleton<TownManager>.Instance.ResourcesOwner
			                        .GetResourceById(CurrentClass.ClassProduction.ResourceAmount.Resource.Id)
			                        .ChangeProduction(CurrentClass, productionType,
			                                          CurrentClass.GetResourceProduction(CurrentClass.ClassProduction
				                                                                             .ResourceAmount.Amount) *
			                                          12
			                        );
		}

		public void TryChangeClassTransitionTime(int newTime)
		{
			// The new time is ignored when no SceneLoader exists or while a scene is loading.
			if (TPSingleton<SceneLoader>.Exist() && !TPSingleton<SceneLoader>.Instance.IsLoading)
			{
				ClassTransitionTime = newTime;
			}
		}
		/// <summary>
		/// Runs once on restart and also unsubscribes itself, so the owner stops reacting to days
		/// passing.
		/// </summary>
		private void CheckOnRestart()
		{
			TPSingleton<TimeManager>.Instance.OnAmountOfDaysPassed -= UpdateClassEffects;
			TPSingleton<SceneLoader>.Instance.OnRestart            -= CheckOnRestart;
		}

		// On change la classe d'un villageois en fonction de son identifiant
		[DevConsoleCommand("ClassChange", Options = DevConsoleCommandOptions.Cheat)]
		public static void DBG_ClassChange
			([StringConverter(typeof(Identity.Identity.StringToVillagerIdConverter))] string villagerId = null,
			 [StringConverter(typeof(StringToClassIdConverter))] string newClass = null
			)
		{
			// With no id given, the villager shown in the villager popup is used.
			Villager villager = villagerId is null
				? TPSingleton<UILinker>.Instance.VillagerPopup.Villager
				: Identity.Identity.GetVillagerById(villagerId);
			if (villager == null)
			{
				TPSingleton<DebugManager>.Instance.LogDevConsoleError(
					"The villager " + villagerId + " does not exist.");
				return;
			}

			villager.ClassesOwner.ChangeCurrentClass(villager.ClassesOwner.GetClassById(newClass));

			TPSingleton<DebugManager>.Instance.LogDevConsole(
				villager.Id + " is now a " + newClass + ".");
		}

		// On change la variation de la satisfaction de la classe
		[DevConsoleCommand("ClassSatisfactionChange", Options = DevConsoleCommandOptions.Cheat)]
		public static void DBG_ClassSatisfactionChange([StringConverter(typeof(StringToClassIdConverter))] string classId, int value)
		{
			ClassSatisfaction classSatisfaction
				= TPSingleton<TownManager>.Instance.BuildingOwner.Castle.CastleSatisfaction.ClassesSatisfaction[classId];

			// The sign picks the direction and the magnitude is applied; a value of zero goes to
			// IncreaseValue with 0.
			if (value < 0)
				classSatisfaction.DecreaseValue(Mathf.Abs(value));
			else
				classSatisfaction.IncreaseValue(Mathf.Abs(value));
		}


		public void Reset(Owner ownerToResetFrom)
		{
			// Classes are only rebuilt from the source owner when none exist yet; existing
			// instances are kept and just re-initialised.
			if (Classes == null || Classes.Length == 0)
			{
				Copy(ownerToResetFrom as Owner);
			}

			// Init subscribes again, so the handlers are removed first to avoid double calls.
			TPSingleton<TimeManager>.Instance.OnAmountOfDaysPassed -= UpdateClassEffects;
			TPSingleton<SceneLoader>.Instance.OnRestart            -= CheckOnRestart;

			Init();
		}

		/// <summary>
		/// Init must run first, because GetClassById needs ClassesIds.
		/// </summary>
		public virtual void Deserialize(ISerializedData serializedData)
		{
			ClassesOwnerSerialized classesOwnerSerialized = serializedData as ClassesOwnerSerialized;

			// Each replayed entry goes through AddClassChangeToHistory, which also logs with
			// Villager.Id, so Villager must already be set.
			for (int i = 0; i < classesOwnerSerialized.HistoryClassesSerialized.Length; i++)
			{
				AddClassChangeToHistory(
					classesOwnerSerialized.HistoryClassesSerialized[i].ClassName,
					classesOwnerSerialized.HistoryClassesSerialized[i].Date
				);
			}

			// CurrentClass is assigned directly rather than through ChangeCurrentClass, so no
			// production, service needs or change events are registered here.
			CurrentClass        = GetClassById(classesOwnerSerialized.CurrentClassName);
			ClassTransitionTime = classesOwnerSerialized.ClassTransitionTime;
			ClassProductionTime = classesOwnerSerialized.ClassProductionTime;
		}

		public virtual ISerializedData Serialize()
		{
			// The array holds the same HistoryClass objects as the list, not copies.
			HistoryClass[] history = new HistoryClass[HistoryClasses.Count];
			for (int i = 0; i < history.Length; i++)
				history[i] = HistoryClasses[i];

			return new ClassesOwnerSerialized
			{
				HistoryClassesSerialized = history,
				ClassTransitionTime      = ClassTransitionTime,
				ClassProductionTime      = ClassProductionTime,
				CurrentClassName         = CurrentClass.Id
			};
		}

		
		public bool CanDisplayTooltip()
		{
			return true;
		}

		public StringCanDisplayTrait GetDescriptionTooltipText()
		{
			return Localizer.Get("Class_Tooltip_Description");
		}

		public string GetTitleTooltipText()
		{
			return Localizer.Get(CurrentClass.NameLocaKey);
		}

		public string GetEmphasisTooltipText()
		{
			// Emphasis is shown only while a transition is pending and the villager's building has
			// a main class; the text combines the bold main class name, the remaining days and the
			// bold work name.
			if (ClassTransitionTime <= 0)
				return null;


			Class mainClass = Villager.BuildingSlot?.Building.BuildingProfile.BuildingMainClass;
			if (mainClass == null)
				return null;
			int remainingDays = ClassTransitionTime;
			string workname = TPSingleton<TextFormattingManager>.Instance.Format(
				Villager.BuildingSlot.LinkedWork != null
					? Villager.BuildingSlot.LinkedWork.GetLocalizedWorkName()
					: Work.Work.GetLocalizedWorkName(Villager.BuildingSlot),new ITextActor[]{Villager});
			string mainClassName = $"<b>{ Localizer.Get(mainClass.NameLocaKey) }</b>";
			string daysText = $"<style=\"Number\">{ string.Empty }{ remainingDays }</style>";
			string emOnWorkName  = $"<b>{ workname }</b>";
			return Localizer.Format("Class_Tooltip_Emphase", mainClassName, daysText, emOnWorkName);
		}

		public ScaledSprite GetEmphasisTooltipIcon()
		{
			if (ClassTransitionTime <= 0)
				return null;


			Class mainClass = Villager.BuildingSlot?.Building.BuildingProfile.BuildingMainClass;
			if (mainClass == null)
				return null;
			
			return new ScaledSprite(
				TPSingleton<TooltipManager>.Instance.GetSprite(mainClass.Id),
				0.65f
			);
		}
		
		/// <summary>
		/// Undoes OnClientSet, so the tooltip stops refreshing each day once it is no longer
		/// displayed.
		/// </summary>
		public void OnClientRemove()
		{
			 TPSingleton<TimeManager>.Instance.OnDayChanged -= TriggerRefreshTooltip;
		}
		
		/// <summary>
		/// Methode en charge de subscribe un refresh de d'affichage le temps que le tooltip soit
		/// afficher 
		/// </summary>
		public void OnClientSet()
		{
			TPSingleton<TimeManager>.Instance.OnDayChanged += TriggerRefreshTooltip;
		}


		public void TriggerRefreshTooltip()
		{
			OnRefreshTooltip?.Invoke();
		}
	}
}
