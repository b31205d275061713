/*
 * Holds a tutorial's reference to one service: AddData passes it into a shared data holder, and it
 * is saved as the service's id. Deserialize resolves the id through the TownManager's
 * ServicesOwner, so that owner must be loaded before sequences are. A failed lookup keeps the id
 * and logs an error, and Serialize then writes the same id back out.
 */
using Framework.Save;
using Kingdom.Run.Building;
using TPLib;

namespace Kingdom.Run.Tutorial.EntryData
{
	public class TutorialServiceData : TutorialEntryData
    {
		public Kingdom.Run.Service.Service LinkedService { get; set; }

		private string unresolvedServiceId;

		/// <summary>
		/// An unresolved service adds nothing, leaving the holder's Service as it was.
		/// </summary>
		public override void AddData(TutorialEntryAllUsableData dataList)
		{
			if (this.LinkedService != null)
			{
				dataList.SetService(this.LinkedService);
			}
		}

		public override void Deserialize(ISerializedData serializedData)
		{
			TutorialServiceDataSerialized tutorialDataSerialized = serializedData as TutorialServiceDataSerialized;
			Kingdom.Run.Service.Service serviceById = TPSingleton<Kingdom.Run.Town.TownManager>.Instance.ServicesOwner.GetServiceById(tutorialDataSerialized.ServiceId);

			if (serviceById != null)
			{
				this.LinkedService = serviceById;
			}
			else
			{
				this.unresolvedServiceId = tutorialDataSerialized.ServiceId;
				TPSingleton<TutorialManager>.Instance.TutorialSequencesOwner.Log($"Couldn't load TutorialServiceData for service with id: {tutorialDataSerialized.ServiceId}", TPLib.Log.CLogLevel.Error);
			}
		}

		public override ISerializedData Serialize()
		{
			// A service that failed to load is saved again with the id it was loaded with.
			return new TutorialServiceDataSerialized()
			{
				ServiceId = this.LinkedService?.Id ?? this.unresolvedServiceId
			};
		}

		/// <summary>
		/// Saved form carrying only the id. CreateInstance yields the empty TutorialServiceData
		/// that sequence loading then deserializes.
		/// </summary>
		public class TutorialServiceDataSerialized : TutorialEntryDataSerialized
		{
			public string ServiceId { get; set; }

			public override TutorialEntryData CreateInstance()
			{
				return new TutorialServiceData();
			}
		}
	}
}
