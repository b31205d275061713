/*
 * Display options for a tutorial box: completing on click, skipping on an action, and showing
 * arrows.
 */
namespace Kingdom.Run.Tutorial.Display
{
    public interface ITutorialBoxSettings
    {
        bool CanCompleteEntryOnClick { get; }
        bool CanSkipSequenceOnAction { get; }
        bool MustDisplayArrows       { get; }
    }
}
