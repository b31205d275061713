/*
 * Holds a four-part version number as an editable asset, turns it into display text, orders two
 * versions and converts the numbers to and from a save record. GetApplicationNumber gives the bare
 * dotted number. GetApplicationVersion appends tags for the editor, the Steam build type and the
 * supporter edition. IsInferior compares part by part, starting with the highest. Serialize and
 * Deserialize pass each part through Encrypt and Decrypt with the same key from the save settings,
 * so a record reads back correctly only under the key that wrote it.
 */
using Framework;
using Framework.Save;
using Framework.Steam;
using Kingdom.Application.Generic;
using Kingdom.Application.Extension;
using Sirenix.OdinInspector;
using System.Text;
using TPLib;
using UnityEngine;

namespace Kingdom.Application
{
    [CreateAssetMenu(fileName = "Application Version Config 01", menuName = "Kingdom/Application/New ApplicationVersionConfig")]
    public class ApplicationVersionConfig : SerializedScriptableObject, ISerializable
    {
        [SerializeField]
        private int releaseVersion;
        [SerializeField]
        private int majorVersion;
        [SerializeField]
        private int minorVersion = 1;
        [SerializeField]
        private int fixVersion;

        /// <summary>
        /// Reused buffer for GetApplicationVersion. It is created on the first call and cleared on
        /// later calls, so each call builds its text from scratch.
        /// </summary>
        private StringBuilder versionString;

        /// <summary>
        /// Falls back to the enum's default value when no SteamManager singleton exists, so reading
        /// this property does not require Steam.
        /// </summary>
        public ApplicationType ApplicationType => TPSingleton<SteamManager>.Exist() ? TPSingleton<SteamManager>.Instance.ApplicationType : default(ApplicationType);

        /// <summary>
        /// Returns application number with format v0.2.1.2
        /// </summary>
        public string GetApplicationNumber()
        {
            return $"v{releaseVersion}.{majorVersion}.{minorVersion}.{fixVersion}";
        }

        /// <summary>
        /// Returns application version number with application state
        /// </summary>
        public string GetApplicationVersion()
        {
            if (versionString == null)
            {
                versionString = new StringBuilder();
            }
            else
            {
                versionString.Clear();
            }

            versionString.Append(GetApplicationNumber());

            if (UnityEngine.Application.isEditor)
            {
                versionString.Append(" - Unity Editor");
            }

            else if (TPSingleton<SteamManager>.Instance.IsSteamEnabled)
            {
                versionString.Append(" - Steam " + ApplicationType.ToString());
            }

            // The supporter tag is checked separately from the branch above, so it can follow the
            // editor tag, the Steam tag, or the bare number.
            if (ExtensionManager.HasSupporterEdition())
            {
                versionString.Append(" - SE");
            }

            return versionString.ToString();
        }

        /// <summary>
        /// Returns true if the other config version is superior
        /// </summary>
        public bool IsInferior(ApplicationVersionConfig otherConfig)
        {
            if (releaseVersion != otherConfig.releaseVersion)
            {
                return releaseVersion < otherConfig.releaseVersion;
            }
            if (majorVersion != otherConfig.majorVersion)
            {
                return majorVersion < otherConfig.majorVersion;
            }
            if (minorVersion != otherConfig.minorVersion)
            {
                return minorVersion < otherConfig.minorVersion;
            }

            return fixVersion < otherConfig.fixVersion;
        }

        private void IncreaseFixVersion()
        {
            fixVersion++;
        }

        private void IncreaseMajorVersion()
        {
            majorVersion++;
            ResetMinorVersion();
            ResetFixVersion();
        }

        private void IncreaseMinorVersion()
        {
            minorVersion++;
            ResetFixVersion();
        }

        private void IncreaseReleaseVersion()
        {
            releaseVersion++;
            ResetMajorVersion();
            ResetMinorVersion();
            ResetFixVersion();
        }

        private void ResetFixVersion()
        {
            fixVersion = 0;
        }

        private void ResetMajorVersion()
        {
            majorVersion = 0;
        }

        private void ResetMinorVersion()
        {
            minorVersion = 0;
        }

        /// <summary>
        /// Expects an ApplicationVersionSerialized. Each stored int is decrypted with the current
        /// VersionEncryptionKey, which must be the key Serialize used.
        /// </summary>
        public void Deserialize(ISerializedData serializedData)
        {
            ApplicationVersionSerialized applicationVersionSerialized = serializedData as ApplicationVersionSerialized;

            releaseVersion = applicationVersionSerialized.ReleaseVersion.Decrypt(TPSingleton<SettingsLinker>.Instance.SaveSettings.VersionEncryptionKey);
            majorVersion = applicationVersionSerialized.MajorVersion.Decrypt(TPSingleton<SettingsLinker>.Instance.SaveSettings.VersionEncryptionKey);
            minorVersion = applicationVersionSerialized.MinorVersion.Decrypt(TPSingleton<SettingsLinker>.Instance.SaveSettings.VersionEncryptionKey);
            fixVersion = applicationVersionSerialized.FixVersion.Decrypt(TPSingleton<SettingsLinker>.Instance.SaveSettings.VersionEncryptionKey);
        }

        public ISerializedData Serialize()
        {
            // Each part is encrypted separately with the same key, so the record holds four
            // transformed ints rather than readable version numbers.
            ApplicationVersionSerialized applicationVersionSerialized = new ApplicationVersionSerialized()
            {
                ReleaseVersion = releaseVersion.Encrypt(TPSingleton<SettingsLinker>.Instance.SaveSettings.VersionEncryptionKey),
                MajorVersion = majorVersion.Encrypt(TPSingleton<SettingsLinker>.Instance.SaveSettings.VersionEncryptionKey),
                MinorVersion = minorVersion.Encrypt(TPSingleton<SettingsLinker>.Instance.SaveSettings.VersionEncryptionKey),
                FixVersion = fixVersion.Encrypt(TPSingleton<SettingsLinker>.Instance.SaveSettings.VersionEncryptionKey)
            };
            return applicationVersionSerialized;
        }

        /// <summary>
        /// Plain property bag written into the run save. It carries the encrypted forms of the four
        /// parts, not the parts themselves.
        /// </summary>
        public class ApplicationVersionSerialized : Framework.Save.ISerializedData
        {
            public int ReleaseVersion { get; set; }
            public int MajorVersion { get; set; }
            public int MinorVersion { get; set; }
            public int FixVersion { get; set; }
        }
    }
}
