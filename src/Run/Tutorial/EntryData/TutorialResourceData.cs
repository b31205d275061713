/*
 * Holds a tutorial's reference to one resource: AddData passes it into a shared data holder, and
 * it is saved as the resource's id. Deserialize resolves the id through the TownManager's
 * ResourcesOwner, so that owner must be loaded first. On a failed lookup the id is kept and an
 * error is logged, so Serialize can still write the same id.
 */
using Framework.Save;
using TPLib;

namespace Kingdom.Run.Tutorial.EntryData
{
	public class TutorialResourceData : TutorialEntryData
    {
		public Kingdom.Run.Resource.Resource LinkedResource { get; set; }

		private string unresolvedResourceId;

		/// <summary>
		/// A null link is skipped, so the holder keeps whatever resource an earlier entry set.
		/// </summary>
		public override void AddData(TutorialEntryAllUsableData dataList)
		{
			if (this.LinkedResource != null)
			{
				dataList.SetResource(this.LinkedResource);
			}
		}

		public override void Deserialize(ISerializedData serializedData)
		{
			TutorialResourceDataSerialized tutorialDataSerialized = serializedData as TutorialResourceDataSerialized;
			Kingdom.Run.Resource.Resource resourceById = TPSingleton<Kingdom.Run.Town.TownManager>.Instance.ResourcesOwner.GetResourceById(tutorialDataSerialized.ResourceId);

			if (resourceById != null)
			{
				this.LinkedResource = resourceById;
			}
			else
			{
				this.unresolvedResourceId = tutorialDataSerialized.ResourceId;
				TPSingleton<TutorialManager>.Instance.TutorialSequencesOwner.Log($"Couldn't load TutorialResourceData for resource with id: {tutorialDataSerialized.ResourceId}", TPLib.Log.CLogLevel.Error);
			}
		}

		public override ISerializedData Serialize()
		{
			// A resource that failed to load is saved again with the id it was loaded with.
			return new TutorialResourceDataSerialized()
			{
				ResourceId = this.LinkedResource?.Id ?? this.unresolvedResourceId
			};
		}

		/// <summary>
		/// Serialized form that records only the id. Its CreateInstance gives the empty
		/// TutorialResourceData that Deserialize then fills during sequence loading.
		/// </summary>
		public class TutorialResourceDataSerialized : TutorialEntryDataSerialized
		{
			public string ResourceId { get; set; }

			public override TutorialEntryData CreateInstance()
			{
				return new TutorialResourceData();
			}
		}
	}
}
