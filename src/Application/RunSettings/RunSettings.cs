/*
 * Holds the configuration of one run: a duration, a difficulty preset, and a dictionary mapping
 * each system id to its chosen difficulty. Serialized reference fields seed these runtime values
 * in Init, Copy transfers them from another instance, and the Change methods edit them one at a
 * time. Save data stores only ids; Deserialize turns them back into assets through
 * SettingsLinker's item collections and uses the customized preset when the saved preset id is not
 * found. The three InitDicoSystemsDifficulty overloads all rebuild the dictionary, and a null
 * input sends them to the reference difficulty list.
 */
using Framework.Save;
using Kingdom.Application.Generic;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using System.Linq;
using TPLib;
using UnityEngine;
using static Kingdom.Application.RunSettings.RunSystemDifficulty;


namespace Kingdom.Application.RunSettings
{
    [CreateAssetMenu(fileName = "Run Settings", menuName = "Kingdom/Application/Run Settings/Run Settings")]
    public class RunSettings : SerializedScriptableObject, ISerializable
    {
        #region Variables
        // Start variables serialized
        [SerializeField] RunDurationSettings refRunDuration = null;
        [SerializeField] RunPresetSettings refRunPreset = null;
        /// <summary>
        /// Fallback per-system difficulties, used when there is no preset or it is customized, and
        /// whenever a null dictionary or null saved list is given to InitDicoSystemsDifficulty.
        /// </summary>
        [SerializeField] RunSystemDifficulty[] refSystemsDifficulties = null;
        // End variables serialized

        #region Serializer Classes
        public class RunSettingsSerialized : ISerializedData
        {
            public string RunDurationId { get; set; }
            public string RunPresetId { get; set; }
            /// <summary>
            /// One entry per dictionary key, each pairing a system id with a difficulty id.
            /// </summary>
            public RunSystemDifficultySerialized[] SystemsDifficultySerialized { get; set; }
        }
        #endregion

        #endregion

        #region Properties
        public RunDurationSettings RunDuration { get; protected set; } = null;
        public RunPresetSettings RunPreset { get; protected set; } = null;
        /// <summary>
        /// Keyed by RunSystemSettings.Id, so each system holds at most one difficulty.
        /// </summary>
        public Dictionary<string, RunDifficultySettings> DicoSystemsDifficulties { get; protected set; } = new Dictionary<string, RunDifficultySettings>();
        public bool ShowSystemDifficulties
        {
            get
            {
                // Looks at the serialized reference preset, not the current RunPreset, and is true
                // when no reference preset is assigned.
                return refRunPreset == null || refRunPreset.IsCustomized;
            }
        }
        #endregion

        #region Preset Settings Methods
        public void ChangeRunDuration(RunDurationSettings newRunDuration)
        {
            RunDuration = newRunDuration;
        }

        /// <summary>
        /// Replaces only the preset reference; the difficulty dictionary is not rebuilt from the
        /// new preset's SystemsDifficulties.
        /// </summary>
        public void ChangeRunPreset(RunPresetSettings newRunPreset)
        {
            RunPreset = newRunPreset;
        }

        /// <summary>
        /// A null system is ignored; an existing entry is overwritten, otherwise one is added, and
        /// a null difficulty is stored as given.
        /// </summary>
        public void ChangeSystemDifficulty(RunSystemSettings system, RunDifficultySettings newDifficulty)
        {
            if(system == null)
            {
                return;
            }

            if(DicoSystemsDifficulties == null)
            {
                DicoSystemsDifficulties = new Dictionary<string, RunDifficultySettings>();
            }

            if (DicoSystemsDifficulties.ContainsKey(system.Id))
            {
                DicoSystemsDifficulties[system.Id] = newDifficulty;
                return;
            }

            DicoSystemsDifficulties.Add(system.Id, newDifficulty);
        }

        /// <summary>
        /// A null duration or preset on the source keeps this instance's own value, but the
        /// difficulty dictionary is always rebuilt: copied from the source's, or taken from
        /// refSystemsDifficulties when the source's is null.
        /// </summary>
        public void Copy(RunSettings anotherSettings)
        {
            if(anotherSettings == null)
            {
                return;
            }

            if(anotherSettings.RunDuration != null)
            {
                RunDuration = anotherSettings.RunDuration;
            }

            if(anotherSettings.RunPreset != null)
            {
                RunPreset = anotherSettings.RunPreset;
            }

            InitDicoSystemsDifficulty(anotherSettings.DicoSystemsDifficulties);
        }

        /// <summary>
        /// Returns null when the system has no entry.
        /// </summary>
        public RunDifficultySettings GetSystemDifficulty(RunSystemSettings systemSettings)
        {
            if (DicoSystemsDifficulties.ContainsKey(systemSettings.Id))
            {
                return DicoSystemsDifficulties[systemSettings.Id];
            }

            return null;
        }

        /// <summary>
        /// Update the difficulty modifiers if the current preset is customized
        /// </summary>
        public void RefreshDifficultySettings()
        {
            // Uses the same test as ShowSystemDifficulties, so a preset-driven configuration keeps
            // its dictionary untouched.
            if(refRunPreset == null || refRunPreset.IsCustomized)
            {
                InitDicoSystemsDifficulty(refSystemsDifficulties);
                UnityEngine.Debug.Log("Updated difficulty settings with refSystemsDifficulties");
            }
        }
        #endregion

        #region Init/Deserialize/Serialize Methods
        /// <summary>
        /// Only a null argument does anything; saved data is applied through Deserialize. Duration
        /// and preset are overwritten only by non-null reference fields, so earlier values
        /// otherwise survive.
        /// </summary>
        public void Init(ISerializedData serializedData = null)
        {
            if(serializedData == null)
            {
                if (refRunDuration != null)
                {
                    RunDuration = refRunDuration;
                }

                if (refRunPreset != null)
                {
                    RunPreset = refRunPreset;
                }

                // Tests the runtime RunPreset, which may still hold a value from before when
                // refRunPreset is null.
                if (RunPreset == null || RunPreset.IsCustomized)
                {
                    InitDicoSystemsDifficulty(refSystemsDifficulties);
                }
                else
                {
                    // If the preset's list is null, the array overload returns without clearing,
                    // leaving the previous dictionary in place.
                    InitDicoSystemsDifficulty(RunPreset.SystemsDifficulties);
                }
            }
        }

        public void DebugSystemsDifficulty()
        {
            if (DicoSystemsDifficulties != null
                && DicoSystemsDifficulties.Count > 0)
            {
                foreach (var systemId in DicoSystemsDifficulties.Keys)
                {
                    UnityEngine.Debug.Log($"System: {systemId}, selected difficulty: {DicoSystemsDifficulties[systemId].Id}");
                }
            }
        }

        /// <summary>
        /// Clears first, then copies every pair; a null source falls back to the reference list,
        /// which may itself leave the dictionary empty.
        /// </summary>
        protected void InitDicoSystemsDifficulty(Dictionary<string, RunDifficultySettings> dicoToCopy = null)
        {
            ResetDicoSystemsDifficulty();

            if (dicoToCopy == null)
            {
                InitDicoSystemsDifficulty(refSystemsDifficulties);
                return;
            }

            foreach (var systemId in dicoToCopy.Keys)
            {
                if (!DicoSystemsDifficulties.ContainsKey(systemId))
                {
                    DicoSystemsDifficulties.Add(systemId, dicoToCopy[systemId]);
                }
                else
                {
                    DicoSystemsDifficulties[systemId] = dicoToCopy[systemId];
                }
            }
        }

        /// <summary>
        /// A null array routes through the dictionary overload with no argument, and so ends in the
        /// reference list. Entries are added with Dictionary.Add, so a repeated SystemId throws
        /// ArgumentException. Each difficulty is resolved by id through the SettingsLinker
        /// singleton, which must therefore exist.
        /// </summary>
        protected void InitDicoSystemsDifficulty(RunSystemDifficultySerialized[] savedSystemsDifficulty)
        {
            if (savedSystemsDifficulty != null)
            {
                ResetDicoSystemsDifficulty();

                for (int i = 0; i < savedSystemsDifficulty.Length; i++)
                {
                    DicoSystemsDifficulties.
                        Add(
                         savedSystemsDifficulty[i].SystemId
                         ,TPSingleton<SettingsLinker>.Instance.RunAllSettingsItems.DifficultySettingsItems.GetItem(savedSystemsDifficulty[i].DifficultyId)
                         );
                }
            }
            else
            {
                InitDicoSystemsDifficulty();
            }
        }

        /// <summary>
        /// A null array returns without clearing; otherwise the dictionary is cleared and, for a
        /// system listed twice, the first entry wins.
        /// </summary>
        protected void InitDicoSystemsDifficulty(RunSystemDifficulty[] systemsDifficulties)
        {
            if (systemsDifficulties != null)
            {
                ResetDicoSystemsDifficulty();

                for (int i = 0; i < systemsDifficulties.Length; i++)
                {
                    if (!DicoSystemsDifficulties.ContainsKey(systemsDifficulties[i].System.Id))
                    {
                        DicoSystemsDifficulties.
                        Add(
                         systemsDifficulties[i].System.Id
                         , systemsDifficulties[i].Difficulty
                         );
                    }
                }
            }
        }

        /// <summary>
        /// Guarantees a non-null, empty dictionary afterwards, whether or not one existed.
        /// </summary>
        protected void ResetDicoSystemsDifficulty()
        {
            if (DicoSystemsDifficulties == null)
            {
                DicoSystemsDifficulties = new Dictionary<string, RunDifficultySettings>();
                return;
            }
            DicoSystemsDifficulties.Clear();
        }

        /// <summary>
        /// Anything that is not a RunSettingsSerialized, null included, falls back to Init from the
        /// reference fields.
        /// </summary>
        public void Deserialize(ISerializedData serializedData)
        {
            RunSettingsSerialized output = serializedData as RunSettingsSerialized; 

            if (output != null)
            {
                RunDuration = TPSingleton<SettingsLinker>.Instance.RunAllSettingsItems.RunDurationSettingsItems.GetItem(output.RunDurationId);
                RunPreset = TPSingleton<SettingsLinker>.Instance.RunAllSettingsItems.PresetSettingsItems
                    .GetItem(output.RunPresetId);

                // A saved preset id with no matching item loads as the customized preset, so the
                // saved per-system difficulties still apply.
                if(RunPreset == null)
                {
                    RunPreset = TPSingleton<SettingsLinker>.Instance.RunAllSettingsItems.CustomizedPreset;
                }

                InitDicoSystemsDifficulty(output.SystemsDifficultySerialized);
            }
            else
            {
                Init();
            }
        }

        /// <summary>
        /// RunDuration, RunPreset and every difficulty value must be non-null, since their Id is
        /// read without checks; entries follow the dictionary's enumeration order.
        /// </summary>
        public ISerializedData Serialize()
        {
            RunSettingsSerialized output = new RunSettingsSerialized();

            List<RunSystemDifficultySerialized> systemsDifficultyRunsSerialized = new List<RunSystemDifficultySerialized>();

            foreach (var systemId in DicoSystemsDifficulties.Keys)
            {
                systemsDifficultyRunsSerialized.Add(new RunSystemDifficultySerialized 
                { 
                  SystemId = systemId
                , DifficultyId = DicoSystemsDifficulties[systemId].Id 
                });
            }

            output.RunDurationId = RunDuration.Id;
            output.RunPresetId = RunPreset.Id;
            output.SystemsDifficultySerialized = systemsDifficultyRunsSerialized.ToArray();

            return output;
        }
        #endregion
    }
}
