/*
 * Turns an entry's raw text into its displayed form using the entry's data.
 */
namespace Kingdom.Run.Tutorial.EntryTextFormatter
{
	public abstract class TutorialEntryTextFormatter
	{
		public abstract string FormatText(TutorialEntry tutorialEntry, string content);
	}
}
