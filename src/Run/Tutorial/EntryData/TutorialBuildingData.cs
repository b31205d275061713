/*
 * Holds a tutorial's reference to one building: AddData passes it into a shared data holder, and
 * it is saved as the building's id. Deserialize looks the id up through the TownManager's
 * BuildingOwner, so that owner must already hold the town's buildings when loading runs. When the
 * lookup fails, the id is kept and an error is logged, and Serialize writes that same id back out.
 */
using Framework.Save;
using TPLib;

namespace Kingdom.Run.Tutorial.EntryData
{
	public class TutorialBuildingData : TutorialEntryData
    {
		public Building.Building LinkedBuilding { get; set; }

		private string unresolvedBuildingId;

		/// <summary>
		/// Only a resolved building is passed on, so an unresolved entry leaves the holder's
		/// current Building untouched.
		/// </summary>
		public override void AddData(TutorialEntryAllUsableData dataList)
		{
			if (this.LinkedBuilding != null)
			{
				dataList.SetBuilding(this.LinkedBuilding);
			}
		}

		public override void Deserialize(ISerializedData serializedData)
		{
			TutorialBuildingDataSerialized tutorialDataSerialized = serializedData as TutorialBuildingDataSerialized;
			Building.Building buildingById = TPSingleton<Kingdom.Run.Town.TownManager>.Instance.BuildingOwner.GetBuildingById(tutorialDataSerialized.BuildingId);

			if (buildingById != null)
			{
				this.LinkedBuilding = buildingById;
			}
			else
			{
				this.unresolvedBuildingId = tutorialDataSerialized.BuildingId;
				TPSingleton<TutorialManager>.Instance.TutorialSequencesOwner.Log($"Couldn't load TutorialBuildingData for building with id: {tutorialDataSerialized.BuildingId}", TPLib.Log.CLogLevel.Error);
			}
		}

		public override ISerializedData Serialize()
		{
			// A building that failed to load is saved again with the id it was loaded with.
			return new TutorialBuildingDataSerialized()
			{
				BuildingId = this.LinkedBuilding?.Id ?? this.unresolvedBuildingId
			};
		}

		/// <summary>
		/// TutorialSequenceDataList.Deserialize calls CreateInstance to get an empty
		/// TutorialBuildingData, then hands this object to its Deserialize.
		/// </summary>
		public class TutorialBuildingDataSerialized : TutorialEntryDataSerialized
		{
			public string BuildingId { get; set; }

			public override TutorialEntryData CreateInstance()
			{
				return new TutorialBuildingData();
			}
		}
	}
}
