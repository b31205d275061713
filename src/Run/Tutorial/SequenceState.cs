/*
 * Lifecycle states of a tutorial sequence, with None at -1 placed before WaitingToTrigger.
 */
namespace Kingdom.Run.Tutorial
{
    public enum SequenceState
    {
        None            = -1,

        WaitingToTrigger = 0,
        Triggered       = 1,
        Paused          = 2,
        Resumed         = 3,
        Complete        = 4
    }
}
