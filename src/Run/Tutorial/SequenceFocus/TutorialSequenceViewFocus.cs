/*
 * Shared base for focus targets that are whole views rather than popups.
 */
namespace Kingdom.Run.Tutorial.SequenceFocus
{
	public abstract class TutorialSequenceViewFocus : TutorialSequenceFocus
	{
	}
}
