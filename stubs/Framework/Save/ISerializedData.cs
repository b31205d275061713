// Replacement for the studio's Framework library (Framework.Save.ISerializedData): the mark of a plain data object that a save holds.
namespace Framework.Save
{
    /// <summary>
    /// A plain data class written to and read from a save (as JSON, through Newtonsoft.Json).
    /// </summary>
    public interface ISerializedData
    {
    }
}
