/*
 * Runs a periodic needs check over the town's villagers, ordered by the resource decree, and
 * publishes a fulfilment ratio. Init subscribes to the time manager's month event and the scene
 * restart event. Every monthCountBetweenActivation months, OnMonthChanged clears the totals, asks
 * each matching villager of each class, in decree order, to update its needs, then computes
 * current over total and raises OnVitalNeedFulfilled. AddToVitalNeedRatio is the only shown method
 * that adds to those totals. On restart the month subscription is dropped, and Serialize and
 * Deserialize carry the decrees, the month counter and the last ratio.
 */
using System;
using System.Collections.Generic;
using TPLib;
using UnityEngine;
using Kingdom.Run.Timing;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using Kingdom.Application.Generic;
using Framework.Save;
using static Kingdom.Run.Decree.Decree;
using TPLib.Log;

namespace Kingdom.Run.Decree
{
	[CreateAssetMenu(fileName = "DecreeOwner 01", menuName = "Kingdom/Decree/New DecreeOwner", order = 0)]
	public class DecreeOwner : Framework.Owner, ISerializable
	{
		public event Action OnVitalNeedFulfilled = () => { };
		/// <summary>
		/// Scratch field reassigned on every UpdateNeedsForClass call; it refers to whichever list
		/// the villager owner returned.
		/// </summary>
		private List<Villager.Villager> tempVillagers = null;

		private string tempString = default;

		[SerializeField]
		public DecreeResource ResourceDecree => resourceDecree;
		[SerializeField]
		public DecreeCombat CombatDecree => combatDecree;
		[SerializeField]
		public float VitalNeedRatio => vitalNeedRatio;

		/// <summary>
		/// Month changes between two checks; with 3, the check runs on the third, sixth and ninth
		/// month event after Init or a reset, and with 1 or less it runs every month.
		/// </summary>
		[SerializeField]
		private int monthCountBetweenActivation = 3;

		private int monthCount = default;

		public float VitalNeedTotal => vitalNeedTotal;

		public float VitalNeedCurrent => vitalNeedCurrent;

		private float vitalNeedTotal = 0;
		private float vitalNeedCurrent = 0;
		private float vitalNeedRatio = 0;

		[SerializeField]
		private DecreeResource resourceDecree;

		[SerializeField]
		private DecreeCombat combatDecree;

		/// <summary>
		/// This copy better not to be used.
		/// </summary>
		/// <param name="decreeOwnerToCopy"></param>
		public void Copy(DecreeOwner decreeOwnerToCopy)
		{
			// Copies only the decree references and the interval; counters and vital need values
			// stay as they are.
			base.Copy(decreeOwnerToCopy);

			resourceDecree = decreeOwnerToCopy.resourceDecree;
			combatDecree = decreeOwnerToCopy.combatDecree;

			monthCountBetweenActivation = decreeOwnerToCopy.monthCountBetweenActivation;
		}

		public void Init(DecreeOwnerSerialized decreeSave = null)
		{
			base.Init(decreeSave);

			TPSingleton<TimeManager>.Instance.OnMonthChanged += OnMonthChanged;
			TPSingleton<SceneLoader>.Instance.OnRestart += CheckOnRestart;
		}
		#region Decree functions
		public void ChangeDecreeOrder(Decree decree, List<ClassEnum> listClass)
		{
			decree.ChangeOrder(listClass);
		}
		#endregion
		#region Decree's Needs Functions
		/// <summary>
		/// With (5, true) then (3, false), total becomes 8 and current 5, so the next ratio would
		/// be 0.625.
		/// </summary>
		public void AddToVitalNeedRatio(int amount, bool fulfilled)
		{
			vitalNeedTotal += amount;
			vitalNeedCurrent += (fulfilled ? amount : 0);
		}
		#endregion
		#region private functions

		/// <summary>
		/// It unsubscribes itself first so that a later restart doesn't run it again, then detaches
		/// from month changes.
		/// </summary>
		private void CheckOnRestart()
		{
			TPSingleton<SceneLoader>.Instance.OnRestart -= CheckOnRestart;
			StopMonthChanged();
		}

		private void OnMonthChanged()
		{
			monthCount++;

			// Counting months below the interval does nothing else.
			if (monthCount < monthCountBetweenActivation)
			{
				return;
			}

			// Totals are cleared before the loop, so only additions made during this pass count
			// toward the ratio.
			monthCount = 0;
			vitalNeedTotal = 0;
			vitalNeedCurrent = 0;
			vitalNeedRatio = 0;

			for (int i = 0; i < resourceDecree.ClassOrdered.Length; i++)
			{
				// The enum name is the key passed to the villager owner; the Homeless slot is
				// recognised by that name.
				tempString = resourceDecree.ClassOrdered[i].ClassOrdered.ToString();
				UpdateNeedsForClass(tempString, tempString == "Homeless");
			}

			// With total 8 and current 6, the ratio is 1 / 8 * 6 = 0.75.
			vitalNeedRatio = 1 / vitalNeedTotal * vitalNeedCurrent;

			OnVitalNeedFulfilled.Invoke();
		}


		/// <summary>
		/// For a regular class it takes that class's villagers and keeps those not homeless. For
		/// Homeless it takes every living villager and keeps only the homeless ones, because the
		/// homeless == IsHomeless test filters in both directions.
		/// </summary>
		private void UpdateNeedsForClass(string requiredClass, bool homeless)
		{
			if (!homeless)
			{
				tempVillagers = TPSingleton<TownManager>.Instance.VillagerOwner.GetVillagersOfClass(requiredClass);
			}
			else
			{
				tempVillagers = TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers;
			}

			for (int i = 0; i < tempVillagers.Count; i++)
			{
				if (homeless == tempVillagers[i].IsHomeless)
				{
					Log("Check needs for " + requiredClass + " villager " + tempVillagers[i].Identity.FirstName + ".", CLogLevel.Verbose, false);

					tempVillagers[i].Citizen.NeedOwner.UpdateNeeds();
				}
			}
		}

		private void StopMonthChanged()
		{
			// The time manager may already be gone during a restart, so its existence is checked
			// first.
			if (TPSingleton<TimeManager>.Exist())
			{
				TPSingleton<TimeManager>.Instance.OnMonthChanged -= OnMonthChanged;
			}
		}
		#endregion
		#region Save
		public ISerializedData Serialize()
		{
			return new DecreeOwnerSerialized()
			{
				ResourceDecreeSerialized = resourceDecree.Serialize() as DecreeSerialized,
				CombatDecreeSerialized = combatDecree.Serialize() as DecreeSerialized,
				MonthCountSerialized = monthCount,
				VitalNeedRatioSerialized = vitalNeedRatio
			};
		}

		/// <summary>
		/// It expects a DecreeOwnerSerialized; only the month counter and the ratio are restored
		/// here, not the totals.
		/// </summary>
		public void Deserialize(ISerializedData serializedData)
		{
			var decreeOwnerSerialized = serializedData as DecreeOwnerSerialized;

			resourceDecree.Deserialize(decreeOwnerSerialized.ResourceDecreeSerialized);
			combatDecree.Deserialize(decreeOwnerSerialized.CombatDecreeSerialized);

			monthCount = decreeOwnerSerialized.MonthCountSerialized;
			vitalNeedRatio = decreeOwnerSerialized.VitalNeedRatioSerialized;
		}

		public class DecreeOwnerSerialized : ISerializedData
		{
			public DecreeSerialized ResourceDecreeSerialized { get; set; }
			public DecreeSerialized CombatDecreeSerialized
			{
				get; set;
			}
			public int MonthCountSerialized { get; set; }
			public float VitalNeedRatioSerialized { get; set; }
		}

		#endregion
	}
}
