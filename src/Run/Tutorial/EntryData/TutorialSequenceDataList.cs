/*
 * Holder for a whole tutorial sequence, whose dynamic entry list is the part that is saved.
 * Entries added at runtime are replayed into its building, resource, service and villagers by
 * ComputeDynamicData. Serialize writes each entry's serialized form in list order. Deserialize
 * rebuilds each entry through CreateInstance and the entry's own Deserialize, appends it, then
 * recomputes. TutorialEntryDataList.Init also reads DynamicDataList from its linked sequence.
 */
using Framework.Save;
using Kingdom.Run.Building;
using Kingdom.Run.Resource;
using Kingdom.Run.Service;
using System.Collections.Generic;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Tutorial.EntryData
{
	public class TutorialSequenceDataList : TutorialEntryAllUsableData, ISerializable
	{
		public List<TutorialEntryData> DynamicDataList { get; protected set; } = new List<TutorialEntryData>();

		/// <summary>
		/// Adding an entry does not update the holder's fields; they change only on the next
		/// ComputeDynamicData.
		/// </summary>
		public void AddTutorialEntryData(TutorialEntryData newData)
		{
			this.DynamicDataList?.Add(newData);
		}

		/// <summary>
		/// Nothing is cleared first: villagers are appended onto the current list, and each
		/// non-null building, resource or service replaces the one already held.
		/// </summary>
		public void ComputeDynamicData()
		{
			for (int i = 0; i < this.DynamicDataList.Count; i++)
			{
				TutorialEntryData entryData = this.DynamicDataList[i];
				if (entryData != null)
				{
					entryData.AddData(this);
				}
			}
		}

		/// <summary>
		/// Resetting also empties DynamicDataList, so every runtime entry is dropped along with the
		/// derived values.
		/// </summary>
		public override void Init()
		{
			this.ResetData();
		}

		protected override void ResetData()
		{
			base.ResetData();

			if (this.DynamicDataList == null)
			{
				this.DynamicDataList = new List<TutorialEntryData>();
			}
			this.DynamicDataList.Clear();
		}

		public class TutorialSequenceDataListSerialized : ISerializedData
		{
			public TutorialEntryData.TutorialEntryDataSerialized[] DynamicDataSerialized { get; set; }
		}

		public virtual ISerializedData Serialize()
		{
			// The array has one slot per entry, in the same order, so loading rebuilds the list in
			// its original order.
			TutorialEntryData.TutorialEntryDataSerialized[] dynamicDataSerialized = new TutorialEntryData.TutorialEntryDataSerialized[this.DynamicDataList.Count];
			for (int i = 0; i < this.DynamicDataList.Count; i++)
			{
				dynamicDataSerialized[i] = this.DynamicDataList[i].Serialize() as TutorialEntryData.TutorialEntryDataSerialized;
			}

			return new TutorialSequenceDataListSerialized()
			{
				DynamicDataSerialized = dynamicDataSerialized
			};
		}

		/// <summary>
		/// Entries are appended to whatever DynamicDataList already holds; input of any other
		/// serialized type changes nothing.
		/// </summary>
		public virtual void Deserialize(ISerializedData serializedData)
		{
			TutorialSequenceDataListSerialized tutorialSequenceDataListSerialized = serializedData as TutorialSequenceDataListSerialized;

			if (tutorialSequenceDataListSerialized != null)
			{
				for (int i = 0; i < tutorialSequenceDataListSerialized.DynamicDataSerialized.Length; i++)
				{
					TutorialEntryData.TutorialEntryDataSerialized dynamicDataSerialized = tutorialSequenceDataListSerialized.DynamicDataSerialized[i];
					// CreateInstance picks the concrete class. For example, a
					// TutorialVillagerDataSerialized gives a TutorialVillagerData, whose
					// Deserialize then resolves the villager id against living villagers.
					TutorialEntryData dynamicData = dynamicDataSerialized.CreateInstance();
					dynamicData.Deserialize(dynamicDataSerialized);
					this.DynamicDataList.Add(dynamicData);
				}

				// Recomputing after loading fills the building, resource, service and villagers
				// from the restored entries.
				this.ComputeDynamicData();
			}
		}
	}
}
