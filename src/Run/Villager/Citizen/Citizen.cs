/*
 * Tracks a villager's citizenship: XP earned over in-game days raises an index into a table of
 * CitizenLevel entries, and each level gained can ask the NeedOwner for a new need. Init copies
 * the reference levels, creates the NeedOwner and subscribes GainXPToday to the TimeManager day
 * event, which calls GainXP every GainXPDelay days. Saving stores only the lifetime XP total and
 * the needs, and loading replays that total through GainXP so levels are rebuilt in order. The
 * class also answers the tooltip interfaces and offers cheat console commands.
 */
using System;
using System.Text;
using Framework.Save;
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions;
using Kingdom.Run.Timing;
using Kingdom.Run.Villager.Citizen.Need;
using Kingdom.Run.Villager.Identity;
using TPLib.Debugging.Console;
using TPLib;
using TPLib.Localization;
using TPLib.Log;
using TPLib.UI.Tooltips;
using UnityEngine;
using Framework;
using TPLib.Debugging;
using TooltipClassInterface = TPLib.UI.Tooltips.TooltipClassInterface;
using TooltipClientInterfaces = Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;

namespace Kingdom.Run.Villager.Citizen
{
	[CreateAssetMenu(fileName = "Citizen 01", menuName = "Kingdom/Villager/Citizen", order = 0)]
	public class Citizen : Owner, ISerializable, TooltipClassInterface.ITooltipTitleClient,
		TooltipClassInterface.ITooltipClient, TooltipClientInterfaces.ITooltipDescriptionClient,
		TooltipClientInterfaces.ITooltipValueClient, TooltipClientInterfaces.ITooltipComputationClient

	{
		/// <summary>
		/// Lifetime XP after bonus, never reduced by level costs; Serialize saves it and
		/// Deserialize replays it.
		/// </summary>
		public float AccumulatedXP { get; private set; }

		/// <summary>
		/// These events start with an empty handler, so Invoke can be called on them without a null
		/// check.
		/// </summary>
		public event Action OnXPGained = () => { };

		public event Action OnLevelGained = () => { };

		public event Action OnRefreshTooltip = () => { };

		/// <summary>
		/// Multiplier applied in every GainXP call; ModifyXPBonus adds to it, so two +0.5 changes
		/// take it from 1 to 2.
		/// </summary>
		public float XPBonus { get; set; } = 1;

		public static event Action<Villager> OnCitizenLevelGained = _ => { };

		[SerializeField]
		[Range(0, 20)]
		[Tooltip("The villager will start with this citizen level if superior than 0.")]
		private int refStartLevel;

		[SerializeField]
		[Range(1, 1000)]
		private int refGainXPDelay = 30;

		[SerializeField]
		[Range(0.1f, 1000)]
		private float refXPGained = 30f;

		/// <summary>
		/// Entry i holds the cost and profile for reaching level i; entry 0 is the starting level,
		/// so the level-up loop never pays its cost.
		/// </summary>
		[SerializeField]
		private CitizenLevel[] refCitizenLevels = new CitizenLevel[8];

		public CitizenLevel[] CitizenLevels { get; private set; }

		public int CurrentDaysTimer { get; private set; }

		public int CurrentLevel { get; private set; }

		public float CurrentXP { get; private set; }

		public int GainXPDelay => refGainXPDelay;

		public bool IsGainingXPOverTime { get; private set; }

		public Villager Villager { get; set; }

		public float XPGained => refXPGained;

		public NeedOwner NeedOwner { get; private set; }

		/// <summary>
		/// True only while the villager is in town, is not exiled, is below the last level and
		/// meets the next level's profile condition; it gates both timed XP and the tooltip.
		/// </summary>
		public bool CanGainXP()
		{
			return Villager.IsInTown
			       && !Villager.IsExiled
			       && CurrentLevel < CitizenLevels.Length - 1
			       && CitizenLevels[CurrentLevel + 1].HasLevelProfile();
		}

		public void ModifyXPBonus(float value)
		{
			XPBonus += value;
			OnRefreshTooltip?.Invoke();
		}

		public override void Copy(Owner ownerToCopy)
		{
			base.Copy(ownerToCopy);

			var c = ownerToCopy as Citizen;
			refGainXPDelay = c.refGainXPDelay;
			refXPGained = c.refXPGained;
			refStartLevel = c.refStartLevel;
			refCitizenLevels = c.refCitizenLevels;
		}

		/// <summary>
		/// Scales the gain by XPBonus and clamps it at 0, then levels up as often as the XP covers
		/// and keeps the remainder. With costs 100 then 150, level 0 with 90 XP and a gain of 200
		/// at bonus 1: 290 XP, then level 1 with 190, then level 2 with 40. generateNeeds is false
		/// when replaying a save.
		/// </summary>
		public void GainXP(float experience, bool generateNeeds = true)
		{
			experience = Mathf.Max(experience * XPBonus, 0);
			CurrentXP += experience;
			AccumulatedXP += experience;

			Log($"{Villager.Id} gain {experience} citizen xp. Now at {CurrentXP}/{refCitizenLevels[CurrentLevel + 1 < refCitizenLevels.Length ? CurrentLevel + 1 : CurrentLevel].XPNeeded}.");

			// Only the cost is checked here, not the next level's profile.
			while (CurrentLevel + 1 < refCitizenLevels.Length && CurrentXP >= refCitizenLevels[CurrentLevel + 1].XPNeeded)
			{
				CurrentLevel++;
				CurrentXP -= refCitizenLevels[CurrentLevel].XPNeeded;
				if (generateNeeds) NeedOwner.GetNewNeedForCitizen();
				OnLevelGained.Invoke();
				OnCitizenLevelGained.Invoke(Villager);
				Log($"{Villager.Id} gain citizen level. Now at level {CurrentLevel}/{refCitizenLevels.Length - 1}.", CLogLevel.IMPORTANT);
			}

			// The XP and tooltip events fire only for a nonzero gain, while the level events above
			// fire for each level passed.
			if (experience != 0)
			{
				OnXPGained.Invoke();
				OnRefreshTooltip?.Invoke();
			}
		}

		/// <summary>
		/// Asks GainXP for exactly the XP still missing for the next level, which GainXP then
		/// scales by XPBonus; it does nothing at the last level.
		/// </summary>
		public void GainLevel()
		{
			if (CurrentLevel + 1 >= refCitizenLevels.Length)
				return;

			GainXP((refCitizenLevels[CurrentLevel + 1]).XPNeeded - CurrentXP, true);
		}

		/// <summary>
		/// Must run before Deserialize, which uses the NeedOwner created here. With no save data it
		/// rolls a first need and applies the start level; with save data it leaves both to
		/// Deserialize.
		/// </summary>
		public override void Init(ISerializedData serializedData = null)
		{
			base.Init();
			CitizenLevels = new CitizenLevel[refCitizenLevels.Length];
			for (var i = 0; i < CitizenLevels.Length; i++)
			{
				CitizenLevels[i] = new CitizenLevel();
				CitizenLevels[i].Copy(refCitizenLevels[i]);
				CitizenLevels[i].LinkedCitizen = this;
				CitizenLevels[i].Init();
			}

			NeedOwner = new NeedOwner()
			{
				LinkedCitizen = this
			};

			if (serializedData == null)
			{
				NeedOwner.GetNewNeedForCitizen();
				
				// A start level of 12 with 8 entries is clamped to 7.
				CurrentLevel += Mathf.Clamp(refStartLevel, 0, CitizenLevels.Length - 1);

				// Counts the cost of levels 1 to CurrentLevel, as GainXP pays them, so a load
				// replays the same levels. With start level 2 and every cost at 100,
				// AccumulatedXP is 200.
				for (var i = 0; i < CurrentLevel; i++)
					AccumulatedXP += CitizenLevels[i + 1].XPNeeded;
			}

			StartGainingXP();
			TPSingleton<SceneLoader>.Instance.OnRestart += CheckOnRestart;
		}

		/// <summary>
		/// Subscribes GainXPToday to the day event at most once, guarded by IsGainingXPOverTime,
		/// and not at all at the last level.
		/// </summary>
		public void StartGainingXP()
		{
			if (IsGainingXPOverTime || CurrentLevel == CitizenLevels.Length - 1)
				return;

			IsGainingXPOverTime = true;

			Log($"{Villager.Id} starts to gain citizen xp. Currently at {CurrentXP} xp, level {CurrentLevel}.");
			TPSingleton<TimeManager>.Instance.OnAmountOfDaysPassed += GainXPToday;
		}

		public void StopGainingXP()
		{
			if (!IsGainingXPOverTime)
				return;

			IsGainingXPOverTime = false;
			Log($"{Villager.Id} stops to gain citizen xp. Currently at {CurrentXP} xp, level {CurrentLevel}.");
			TPSingleton<TimeManager>.Instance.OnAmountOfDaysPassed -= GainXPToday;
		}

		/// <summary>
		/// Pays at most one XPGained per call and keeps the surplus days: with a delay of 30 and a
		/// timer of 25, passing 10 days gives 35, one payout and a timer of 5. No days are counted
		/// while CanGainXP is false.
		/// </summary>
		protected virtual void GainXPToday(int daysAmount)
		{
			if (!CanGainXP())
				return;

			CurrentDaysTimer += daysAmount;
			if (CurrentDaysTimer >= GainXPDelay)
			{
				GainXP(XPGained);
				CurrentDaysTimer -= GainXPDelay;
			}
		}

		/// <summary>
		/// Unhooks itself first, so it runs once per Init, then stops timed XP.
		/// </summary>
		private void CheckOnRestart()
		{
			TPSingleton<SceneLoader>.Instance.OnRestart -= CheckOnRestart;
			StopGainingXP();
		}

#region Debug

		/// <summary>
		/// With no id, it targets the villager shown in the villager popup. At least one level is
		/// attempted, and GainLevel stops at the top level.
		/// </summary>
		[DevConsoleCommand("CitizenGainLevel", Options = DevConsoleCommandOptions.MustBeCheatsEnabled)]
		public static void DBG_CitizenGainLevel(
			[StringConverter(typeof(Identity.Identity.StringToVillagerIdConverter))] string villagerId = null,
			int levelGained = 1)
		{
			var villager = villagerId == null
				? TPSingleton<UILinker>.Instance.VillagerPopup.Villager
				: Identity.Identity.GetVillagerById(villagerId);

			if (villager == null)
			{
				TPSingleton<DebugManager>.Instance.LogDevConsoleError($"The villager {villagerId} does not exist.");
				return;
			}

			levelGained = Mathf.Max(1, levelGained);

			var currentLevel = villager.Citizen.CurrentLevel;
			for (var i = 0; i < levelGained; i++)
				villager.Citizen.GainLevel();

			TPSingleton<DebugManager>.Instance.LogDevConsole(
				$"{villager.Id} citizen level {currentLevel} => {villager.Citizen.CurrentLevel}.");
		}

		/// <summary>
		/// Requests the number of levels left to the top: 8 entries at level 3 gives 4. At the top
		/// it passes 0, which is raised to 1, and GainLevel then does nothing.
		/// </summary>
		[DevConsoleCommand("CitizenGoLevelMax", Options = DevConsoleCommandOptions.MustBeCheatsEnabled)]
		public static void DBG_CitizenGoLevelMax(
			[StringConverter(typeof(Identity.Identity.StringToVillagerIdConverter))] string villagerId = null)
		{
			var villager = villagerId == null
				? TPSingleton<UILinker>.Instance.VillagerPopup.Villager
				: Identity.Identity.GetVillagerById(villagerId);

			if (villager == null)
			{
				TPSingleton<DebugManager>.Instance.LogDevConsoleError($"The villager {villagerId} does not exist.");
				return;
			}

			DBG_CitizenGainLevel(villagerId, villager.Citizen.CitizenLevels.Length - villager.Citizen.CurrentLevel - 1);
		}

		[DevConsoleCommand("CitizenGetXP", Options = DevConsoleCommandOptions.MustBeCheatsEnabled)]
		public static void DBG_CitizenGetXP(
			[StringConverter(typeof(Identity.Identity.StringToVillagerIdConverter))] string villagerId = null)
		{
			var villager = villagerId == null
				? TPSingleton<UILinker>.Instance.VillagerPopup.Villager
				: Identity.Identity.GetVillagerById(villagerId);

			if (villager == null)
			{
				TPSingleton<DebugManager>.Instance.LogDevConsoleError($"The villager {villagerId} does not exist.");
				return;
			}

			TPSingleton<DebugManager>.Instance.LogDevConsole(
				$"{villager.Id} citizen is level {villager.Citizen.CurrentLevel} with {villager.Citizen.CurrentXP} XP.");
		}

		[DevConsoleCommand("NeedGet", Options = DevConsoleCommandOptions.MustBeCheatsEnabled)]
		public static void DBG_NeedGet(
			[StringConverter(typeof(Identity.Identity.StringToVillagerIdConverter))] string villagerId = null)
		{
			var villager = villagerId == null
				? TPSingleton<UILinker>.Instance.VillagerPopup.Villager
				: Identity.Identity.GetVillagerById(villagerId);

			if (villager == null)
			{
				TPSingleton<DebugManager>.Instance.LogDevConsoleError($"The villager {villagerId} does not exist.");
				return;
			}

			for (var i = 0; i < villager.Citizen.NeedOwner.QuantifiedNeeds.Count; i++)
			{
				TPSingleton<DebugManager>.Instance.LogDevConsole($"The villager {villagerId} has need for {villager.Citizen.NeedOwner.QuantifiedNeeds[i].Need.ResourceNeeded.Id}.");
			}
		}

#endregion

		/// <summary>
		/// Clears level, XP and bonus; timed XP is stopped only if CanGainXP is false at the time
		/// of the call.
		/// </summary>
		public void Reset()
		{
			if (!CanGainXP())
				StopGainingXP();

			AccumulatedXP = 0;
			CurrentLevel = 0;
			CurrentXP = 0;
			XPBonus = 1;
		}

#region Save

		/// <summary>
		/// Replays the saved total, minus what Init already counted for the start level, through
		/// GainXP without new needs, then restores the saved needs.
		/// </summary>
		public void Deserialize(ISerializedData serializedData)
		{
			var citizenSerialized = serializedData as CitizenSerialized;
			GainXP(citizenSerialized.AccumulatedExperience - AccumulatedXP, false);
			NeedOwner.Deserialize(citizenSerialized.NeedOwnerSerialized);
		}

		public ISerializedData Serialize()
		{
			return new CitizenSerialized
			{
				AccumulatedExperience = AccumulatedXP,
				NeedOwnerSerialized = NeedOwner.Serialize() as NeedOwner.NeedOwnerSerialized
			};
		}

		public class CitizenSerialized : ISerializedData
		{
			public float AccumulatedExperience { get; set; }
			public NeedOwner.NeedOwnerSerialized NeedOwnerSerialized { get; set; }
		}

#endregion
		public bool CanDisplayTooltip()
		{
			return CanGainXP();
		}

		/// <summary>
		/// Shows the per-payout gain after bonus with at most two decimals: 30 at bonus 1.25 reads
		/// +37.5.
		/// </summary>
		public TooltipClientInterfaces.ImportanceString[] GetComputationDetailsTooltipTexts()
		{
			var textBuilderStats = new StringBuilder()
				.AppendLocalised("Stat_Tooltip_EachMonth").AppendSpace()
				.AppendFormat("<style=\"Number\">{0}{1}</style>", "+",
					(XPGained * XPBonus).ToString("#0.##"));
		
			return new[]
			{
				textBuilderStats.ToImportanceString(0)
			};
		}

		/// <summary>
		/// Shows current XP over the next level's cost, so it depends on the tooltip appearing only
		/// below the last level.
		/// </summary>
		public string GetTotalValueTooltipText()
		{
			var stringBuilder = new StringBuilder();
		
			stringBuilder.AppendFormat("<style=\"Number\">{0}{1}</style>", string.Empty,
				CurrentXP.ToString("#0.##"));
			stringBuilder.Append("/");
			stringBuilder.AppendFormat("<style=\"Number\">{0}{1}</style>", string.Empty,
				refCitizenLevels[CurrentLevel + 1].XPNeeded.ToString("#0.##"));
		
			return stringBuilder.ToString();
		}

		public TooltipClientInterfaces.StringCanDisplayTrait GetDescriptionTooltipText()
		{
			return Localizer.Get("VillagerPopup_Citizenship_Description");
		}

		public string GetTitleTooltipText()
		{
			return Localizer.Get("VillagerPopup_Citizenship_Title");
		}
	}
}
