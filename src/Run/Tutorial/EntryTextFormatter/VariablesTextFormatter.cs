using System.Collections.Generic;
using UnityEngine;

namespace Kingdom.Run.Tutorial.EntryTextFormatter
{
	/// <summary>
	/// Fills the {0}, {1}, … placeholders with the configured data texts, in array order.
	/// </summary>
	public class VariablesTextFormatter : TutorialEntryTextFormatter
	{
		[SerializeField] private EntryDataLocalizedText[] dataProperties;

		public override string FormatText(TutorialEntry tutorialEntry, string content)
		{
			List<string> dataPropertiesLocalizedText = new List<string>();

			if (tutorialEntry != null && this.dataProperties != null && this.dataProperties.Length > 0)
			{
				for (int i = 0; i < this.dataProperties.Length; i++)
				{
					EntryDataLocalizedText dataProperty = this.dataProperties[i];
					if (dataProperty != null)
					{
						string localizedText = dataProperty.GetLocalizedText(tutorialEntry);
						// Empty texts are dropped, which shifts the later values down. For
						// example, if the first of two properties is empty, the second fills {0},
						// and string.Format throws on {1} because only one argument remains.
						if (localizedText != string.Empty)
						{
							dataPropertiesLocalizedText.Add(localizedText);
						}
					}
				}
			}

			return string.Format(content, dataPropertiesLocalizedText.ToArray());
		}
	}
}
