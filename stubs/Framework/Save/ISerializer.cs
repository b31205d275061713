// Replacement for the studio's Framework library (Framework.Save.ISerializer): one save file, as SaveManager reads and writes it.
namespace Framework.Save
{
    /// <summary>
    /// A save file: where it lives, how its JSON text becomes data, and how that data is applied.
    /// SaveManager calls BeforeSerialize then Serialize to write it, and IsFileExists,
    /// DeserializeObject then TryDeserialize to read it.
    /// </summary>
    public interface ISerializer : ISerializable
    {
        string FilePath { get; }

        bool IsFileExists();

        /// <summary>Called when the file can't be read or applied.</summary>
        void TriggerLoadCorruption();

        /// <summary>Turns the file's JSON text into its data object, or null if it can't be used.</summary>
        ISerializedData DeserializeObject(string serializedJson);

        /// <summary>Applies the data; false if that failed.</summary>
        bool TryDeserialize(ISerializedData serializedData);

        /// <summary>Called before <see cref="ISerializable.Serialize"/> when the file is about to be written.</summary>
        void BeforeSerialize();
    }
}
