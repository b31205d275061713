/*
 * Holds inspector references to the game's configuration assets, including version configs, run,
 * tutorial, building, topic, work, trait, option, link, meta-unlock, save and localisation
 * settings, and exposes most of them as read-only properties on a TPSingleton subclass. Other code
 * reads the assets through these accessors. Init has to be called before the assets that need
 * setting up are used. It initialises only a subset of the assets, in a fixed order. The version
 * configs, wardrobe, upgrade id table, options, links, meta-unlock, save and localisation settings
 * are returned as they are and are never initialised here.
 */
using Kingdom.Application.MetaUnlock;
using Kingdom.Application.Option;
using Kingdom.Application.RunSettings;
using Kingdom.Application.Save;
using Kingdom.Application.Tutorial;
using Kingdom.Run.Building;
using Kingdom.Run.Villager.Identity;
using Kingdom.Run.Villager.Topic;
using Kingdom.Run.Villager.Trait;
using Kingdom.Run.Villager.TraitSource;
using Kingdom.Run.Villager.Work;
using TPLib;
using UnityEngine;

namespace Kingdom.Application.Generic
{
    public class SettingsLinker : TPSingleton<SettingsLinker>
    {
        [SerializeField] ApplicationVersionConfig applicationVersionConfig = null;
        /// <summary>
        /// Same asset type as applicationVersionConfig but a separate reference, reached only
        /// through LatestSupportedVersionConfig.
        /// </summary>
        [SerializeField] ApplicationVersionConfig latestSupportedVersionConfig = null;
        [SerializeField] RunAllSettingsItems runAllSettingsItems = null;
        /// <summary>
        /// Has no public accessor, so Init is the only place in this class where the tutorial
        /// settings are touched.
        /// </summary>
        [SerializeField] TutorialSettings tutorialSettings = null;
        [SerializeField] BuildingGlobalSettings buildingGlobalSettings = null;
        [SerializeField] DataStringTable buildingUpgradesIds = null;
        [SerializeField] WardrobeBodyPartDictionary clothesWardrobe = null;
        [SerializeField] TopicGlobalSettings topicGlobalSettings = null;
        /// <summary>
        /// Initialised separately from allWorkItems in Init, so each list does its own setup even
        /// though the comment below says allWorkItems holds more entries.
        /// </summary>
        [SerializeField] WorkItems adultWorkItems = null;
        // All Workitems (including location as workItem)
        [SerializeField] WorkItems allWorkItems = null;        
        [SerializeField] TraitsSettings traitsSettings = null;
        [SerializeField] TraitSourceTemplateScriptableItems traitSourceItems = null;
        [SerializeField] OptionSettings optionSettings = null;
        [SerializeField] UrlLinkSettings urlLinks = null;
        [SerializeField] MetaUnlockSettings metaUnlockSettings = null;
        [SerializeField] SaveSettings saveSettings = null;
        [SerializeField] LocalisationSettings localisationSettings = null;

        public WorkItems AdultWorkItems
        {
            get { return adultWorkItems; }
        }

        public WorkItems AllWorkItems
        {
            get { return allWorkItems; }
        }

        public ApplicationVersionConfig ApplicationVersionConfig
        {
            get { return applicationVersionConfig; }
        }

        public ApplicationVersionConfig LatestSupportedVersionConfig
        {
            get { return latestSupportedVersionConfig; }
        }

        public BuildingGlobalSettings BuildingGlobalSettings
        {
            get { return buildingGlobalSettings; }
        }

        public DataStringTable BuildingUpgradesIds
        {
            get { return buildingUpgradesIds; }
        }

        public WardrobeBodyPartDictionary ClothesWardrobe
        {
            get { return clothesWardrobe; }
        }

        public OptionSettings OptionSettings
        {
            get { return optionSettings; }
        }

        public RunAllSettingsItems RunAllSettingsItems { get { return runAllSettingsItems; } }

        public TopicGlobalSettings TopicGlobalSettings
        {
            get { return topicGlobalSettings; }
        }

        public TraitsSettings TraitsSettings
        {
            get { return traitsSettings; }
        }

        public TraitSourceTemplateScriptableItems TraitSourceItems
        {
            get { return traitSourceItems; }
        }

        public UrlLinkSettings URLLinks
        {
            get { return urlLinks; }
        }

        public MetaUnlockSettings MetaUnlockSettings { get { return metaUnlockSettings; } }

        public SaveSettings SaveSettings { get { return saveSettings; } }

        public LocalisationSettings LocalisationSettings { get { return localisationSettings; } }

        /// <summary>
        /// Calls Init on eight assets, one after another, in the order written. Changing the order
        /// changes which asset has been set up when the next one initialises. Assets that are not
        /// listed here are never initialised by this class.
        /// </summary>
        public void Init()
        {
            buildingGlobalSettings.Init();
            topicGlobalSettings.Init();
            adultWorkItems.Init();
            allWorkItems.Init();
            runAllSettingsItems.Init();
            traitsSettings.Init();
            traitSourceItems.Init();
            tutorialSettings.Init();
        }
    }
}
