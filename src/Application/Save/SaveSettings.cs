/*
 * Asset holding save tuning values (a load wait delay, a backup file count, an autosave period in
 * years and a key value) that are exposed read-only.
 */
using TPLib;
using UnityEngine;

namespace Kingdom.Application.Save
{
    [CreateAssetMenu(fileName = "Save Settings", menuName = "Kingdom/Save/New Save Settings", order = 0)]
    public class SaveSettings : ScriptableObject
    {
        /// <summary>
        /// The Range attributes only constrain the inspector fields. The properties return whatever
        /// value was serialized.
        /// </summary>
        [SerializeField][Range(0f, 5f)] private float loadWaitDelay = 0.5f;
        [SerializeField][Range(1, 20)] private int maxBackupRunSaveFiles = 5;
        [SerializeField][Range(1, 20)] private int autoSaveYearsPeriod = 2;
        [SerializeField] private int versionEncryptionKey = 125;

        public float LoadWaitDelay { get { return loadWaitDelay; } }
        public int MaxBackupRunSaveFiles { get { return maxBackupRunSaveFiles; } }
        public int AutoSaveYearsPeriod { get {  return autoSaveYearsPeriod; } }
        public int VersionEncryptionKey { get {  return versionEncryptionKey; } }
    }
}
