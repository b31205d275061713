/*
 * A configured source that builds entry data objects from the current game state whenever it is
 * asked.
 */
namespace Kingdom.Run.Tutorial.EntryData
{
	public abstract class TutorialEntryStaticData
	{
		public abstract TutorialEntryData[] GetEntryData();
	}
}
