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
						// Empty texts keep their slot, so each later value stays on its own
						// placeholder and string.Format always gets one argument per property.
						if (localizedText != string.Empty)
						{
							dataPropertiesLocalizedText.Add(localizedText);
						}
						else
						{
							dataPropertiesLocalizedText.Add(string.Empty);
						}
					}
				}
			}

			return string.Format(content, dataPropertiesLocalizedText.ToArray());
		}
	}
}
