/*
 * Per-entry holder built from inspector-configured static sources plus the linked sequence's
 * dynamic entries. Init clears everything, then collects entries from each static source. Next it
 * applies the sequence's dynamic entries and then the static ones. Because setters overwrite, a
 * static building, resource or service replaces a dynamic one, and villagers end up with dynamic
 * ones first. LinkedEntry must be set before Init for the dynamic part to run.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Kingdom.Run.Tutorial.EntryData
{
	public class TutorialEntryDataList : TutorialEntryAllUsableData
	{
		[SerializeField] private TutorialEntryStaticData[] staticData;

		public List<TutorialEntryData> EntryStaticDataList { get; protected set; } = new List<TutorialEntryData>();

		public TutorialEntry LinkedEntry { get; set; }

		public override void Init()
		{
			this.ResetData();

			// Static sources read current town state, so each Init yields fresh entries rather
			// than reusing earlier ones.
			if (this.staticData != null && this.staticData.Length > 0)
			{
				for (int i = 0; i < this.staticData.Length; i++)
				{
					this.EntryStaticDataList.AddRange(this.staticData[i].GetEntryData());
				}
			}

			if (this.LinkedEntry != null && this.LinkedEntry.LinkedSequence.SequenceDataList != null && this.LinkedEntry.LinkedSequence.SequenceDataList.DynamicDataList != null)
			{
				List<TutorialEntryData> dynamicDataList = this.LinkedEntry.LinkedSequence.SequenceDataList.DynamicDataList;
				if (dynamicDataList.Count > 0)
				{
					for (int i = 0; i < dynamicDataList.Count; i++)
					{
						TutorialEntryData entryData = dynamicDataList[i];
						if (entryData != null)
						{
							entryData.AddData(this);
						}
					}
				}
			}


			// Static entries are applied last, so their values override the dynamic ones set just
			// above.
			for (int i = 0; i < this.EntryStaticDataList.Count; i++)
			{
				TutorialEntryData entryData = this.EntryStaticDataList[i];
				if (entryData != null)
				{
					entryData.AddData(this);
				}
			}
		}

		protected override void ResetData()
		{
			base.ResetData();

			if (this.EntryStaticDataList == null)
			{
				this.EntryStaticDataList = new List<TutorialEntryData>();
			}
			this.EntryStaticDataList.Clear();
		}
	}
}
