/*
 * Holds the log identifier used for popup logging.
 */
namespace Kingdom.Application.Generic.Popup
{
    public class Constants
    {
        public const string LogId = "Popup";
    }
}
