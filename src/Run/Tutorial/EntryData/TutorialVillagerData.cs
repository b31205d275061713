/*
 * Holds a tutorial's reference to one villager: AddData appends it to the holder's villager list,
 * and it is saved as the villager's id. Deserialize looks for the id only among the TownManager's
 * living villagers, so a villager who is no longer living is not resolved. On a miss the id is
 * kept and an error is logged, so Serialize writes the same id back.
 */
using Framework.Save;
using TPLib;

namespace Kingdom.Run.Tutorial.EntryData
{
	public class TutorialVillagerData : TutorialEntryData
    {
		public Kingdom.Run.Villager.Villager LinkedVillager { get; set; }

		private string unresolvedVillagerId;

		/// <summary>
		/// Villagers are appended, not replaced, so several villager entries give several actors,
		/// in the order they are applied.
		/// </summary>
		public override void AddData(TutorialEntryAllUsableData dataList)
		{
			if (this.LinkedVillager != null)
			{
				dataList.AddVillager(this.LinkedVillager);
			}
		}

		public override void Deserialize(ISerializedData serializedData)
		{
			TutorialVillagerDataSerialized villagerDataSerialized = serializedData as TutorialVillagerDataSerialized;
			// List.Find returns the first living villager with a matching id, or null if none
			// match.
			Kingdom.Run.Villager.Villager villagerById = TPSingleton<Kingdom.Run.Town.TownManager>.Instance.VillagerOwner.LivingVillagers.Find(villager => villager.Id == villagerDataSerialized.VillagerId);

			if (villagerById != null)
			{
				this.LinkedVillager = villagerById;
			}
			else
			{
				this.unresolvedVillagerId = villagerDataSerialized.VillagerId;
				TPSingleton<TutorialManager>.Instance.TutorialSequencesOwner.Log($"Couldn't load TutorialVillagerData for villager with id: {villagerDataSerialized.VillagerId}", TPLib.Log.CLogLevel.Error);
			}
		}

		public override ISerializedData Serialize()
		{
			// A villager that failed to load is saved again with the id it was loaded with.
			return new TutorialVillagerDataSerialized()
			{
				VillagerId = this.LinkedVillager?.Id ?? this.unresolvedVillagerId
			};
		}

		/// <summary>
		/// Saved form holding only the villager id. CreateInstance provides the empty
		/// TutorialVillagerData that is filled during sequence loading.
		/// </summary>
		public class TutorialVillagerDataSerialized : TutorialEntryDataSerialized
		{
			public string VillagerId { get; set; }

			public override TutorialEntryData CreateInstance()
			{
				return new TutorialVillagerData();
			}
		}
	}
}
