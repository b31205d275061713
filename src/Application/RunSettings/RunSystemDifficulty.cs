/*
 * Pairs one run system with one difficulty, serializable so inspector arrays on RunSettings and on
 * presets can list them. The nested class holds the same pair as ids for save data, and
 * RunSettings turns those ids back into assets.
 */
using Framework.Save;
using System;

namespace Kingdom.Application.RunSettings
{
    [Serializable]
    public class RunSystemDifficulty
    {
        #region Serializer Classes

        /// <summary>
        /// Stores ids rather than asset references so saves survive without Unity object
        /// references.
        /// </summary>
        public class RunSystemDifficultySerialized : ISerializedData
        {
            public string SystemId { get; set; }
            public string DifficultyId { get; set; }
        }
        #endregion

        #region Variables
        // Start variables serialized
        [UnityEngine.SerializeField] RunSystemSettings refSystem = null;
        [UnityEngine.SerializeField] RunDifficultySettings refDifficulty = null;
        // End variables serialized

        #endregion

        #region Properties
        public RunDifficultySettings Difficulty => refDifficulty;
        public RunSystemSettings System => refSystem;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="newSystem"></param>
        /// <param name="newDifficulty"></param>
        public RunSystemDifficulty(RunSystemSettings newSystem, RunDifficultySettings newDifficulty)
        {
            // The references are stored as given, null included; RunSettings reads System.Id
            // directly, so a null system fails there.
            refSystem = newSystem;
            refDifficulty = newDifficulty;
        }
        #endregion
    }
}
