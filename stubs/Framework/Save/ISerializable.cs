// Replacement for the studio's Framework library (Framework.Save.ISerializable): an object that can write its state into saved data and read it back.
namespace Framework.Save
{
    public interface ISerializable
    {
        /// <summary>Returns the object's state as a new data object.</summary>
        ISerializedData Serialize();

        /// <summary>Restores the object's state from data written by <see cref="Serialize"/>.</summary>
        void Deserialize(ISerializedData serializedData);
    }
}
