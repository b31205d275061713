/*
 * Contract for one saveable piece of tutorial data. It writes itself into a data holder through
 * AddData. It is rebuilt on load through its serialized form's CreateInstance followed by
 * Deserialize.
 */
using Framework.Save;

namespace Kingdom.Run.Tutorial.EntryData
{
	public abstract class TutorialEntryData : ISerializable
	{
		public abstract class TutorialEntryDataSerialized : ISerializedData
		{
			public abstract TutorialEntryData CreateInstance();
		}

		public abstract void AddData(TutorialEntryAllUsableData dataList);

		public abstract void Deserialize(ISerializedData serializedData);
		public abstract ISerializedData Serialize();
	}
}
