/*
 * One text value taken from an entry's data, used as a format argument for tutorial text.
 */
namespace Kingdom.Run.Tutorial.EntryTextFormatter
{
	public abstract class EntryDataLocalizedText
	{
		public abstract string GetLocalizedText(TutorialEntry tutorialEntry);
	}
}
