/*
 * Returns the styled localized name of the building's primary skill. The entry's own building is
 * used first, then the sequence's, and an empty string is returned when neither has one.
 */
namespace Kingdom.Run.Tutorial.EntryTextFormatter
{
	public class BuildingSkillLocalizedText : EntryDataLocalizedText
	{
		public override string GetLocalizedText(TutorialEntry tutorialEntry)
		{
			if (tutorialEntry.StaticDataList != null && tutorialEntry.StaticDataList.Building != null)
			{
				return tutorialEntry.StaticDataList.Building.BuildingProfile.BuildingPrimarySkill.StylizedLocalizedName;
			}

			// Only used when the entry's own holder has no building.
			if (tutorialEntry.LinkedSequence.SequenceDataList != null && tutorialEntry.LinkedSequence.SequenceDataList.Building != null)
			{
				return tutorialEntry.LinkedSequence.SequenceDataList.Building.BuildingProfile.BuildingPrimarySkill.StylizedLocalizedName;
			}

			return string.Empty;
		}
	}
}
