/*
 * Returns the styled localized name of the building's main characteristic. The entry's own
 * building is checked first, then the sequence's building, and an empty string is returned when
 * neither is set.
 */
namespace Kingdom.Run.Tutorial.EntryTextFormatter
{
	public class BuildingCharacteristicLocalizedText : EntryDataLocalizedText
	{
		public override string GetLocalizedText(TutorialEntry tutorialEntry)
		{
			if (tutorialEntry.StaticDataList != null && tutorialEntry.StaticDataList.Building != null)
			{
				return tutorialEntry.StaticDataList.Building.BuildingProfile.BuildingMainCarac.StylizedLocalizedName;
			}

			// Reached only when the entry has no building of its own.
			if (tutorialEntry.LinkedSequence.SequenceDataList != null && tutorialEntry.LinkedSequence.SequenceDataList.Building != null)
			{
				return tutorialEntry.LinkedSequence.SequenceDataList.Building.BuildingProfile.BuildingMainCarac.StylizedLocalizedName;
			}

			return string.Empty;
		}
	}
}
