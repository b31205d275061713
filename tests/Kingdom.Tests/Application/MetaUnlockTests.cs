/*
 * Boots the program, builds the meta unlock gallery from hand-made UI pieces, and buys artworks by
 * clicking their tiles. The tiles sit on one page inside a page holder. The view joins that holder
 * with the large artwork viewer and with the completion and money labels. One click on an
 * affordable tile spends the money and marks the artwork unlocked. The same click refreshes the
 * other tiles' frames, closes the gallery, shows the artwork in the viewer and writes the
 * application save.
 */
using Kingdom.Application.Generic;
using Kingdom.Application.MetaUnlock;
using Kingdom.Application.RunSettings;
using Kingdom.Application.Save;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Kingdom.Tests.Application
{
    /// <summary>
    /// The gallery of meta unlocks: artworks bought with the meta money earned by runs, kept in the
    /// application save.
    /// </summary>
    public class MetaUnlockTests : SaveFolderTest
    {
        /// <summary>
        /// Creates a fresh GameObject that carries only the requested UI component.
        /// </summary>
        static T Ui<T>(string name) where T : Component => new GameObject(name).AddComponent<T>();

        static MetaUnlockArtworkDisplay Tile(string id)
        {
            GameObject gameObject = new GameObject(id);
            // Unity defers Awake and OnEnable for a component added to an inactive object, so the
            // object stays inactive while its private fields are filled. Activating it at the end
            // lets those methods run with every field in place.
            gameObject.SetActive(false);
            MetaUnlockArtworkDisplay tile = gameObject.AddComponent<MetaUnlockArtworkDisplay>();
            // The title key is "Artwork_" plus the id, and the viewer's name label is later
            // expected to show that key.
            World.Set(tile, "artworkInfo", AppWorld.Asset<MetaUnlockArtwork>("id", id, "textLocalization", "Artwork_" + id));
            World.Set(tile, "image", Ui<Image>("Image"));
            World.Set(tile, "mask", Ui<Mask>("Mask"));
            foreach (string part in new[] { "goBox", "filter", "goCadreUnpayable", "goCadrePayable", "goCadreUnlocked" })
                World.Set(tile, part, new GameObject(part));
            World.Set(tile, "labelTitle", Ui<TextMeshProUGUI>("Title"));
            World.Set(tile, "labelCost", Ui<TextMeshProUGUI>("Cost"));
            gameObject.SetActive(true);
            return tile;
        }

        [Fact]
        public void BuyingAnArtworkSpendsMetaMoneyUnlocksItAndSavesTheApplication()
        {
            Kingdom.Program.Boot();
            World.Step();
            World.Set(SettingsLinker.Instance, "metaUnlockSettings", AppWorld.Asset<MetaUnlockSettings>());
            // The run settings saved with the unlocks (the start's assets are empty).
            var run = new RunData();
            RunSettingsManager.Instance.RunSettings.ChangeRunDuration(run.shortRun);
            RunSettingsManager.Instance.RunSettings.ChangeRunPreset(run.customized);
            // Eight meta money buys either artwork at first. After the castle is paid for, only 3
            // remain, which is too little for the harbour.
            MetaUnlock.Instance.ChangeMetaMoney(8);
            MetaUnlockArtworkDisplay castle = Tile("Castle"), harbour = Tile("Harbour");
            MetaUnlockPage page = AppWorld.Add<MetaUnlockPage>("arrayUnlocks", new[] { castle, harbour });
            MetaUnlockPageHolder pages = AppWorld.Add<MetaUnlockPageHolder>("arrayPages", new[] { page }, "labelPagePosition", Ui<TextMeshProUGUI>("Position"));
            MetaUnlockArtworkDisplayer viewer = AppWorld.Add<MetaUnlockArtworkDisplayer>("artworkDisplayer", Ui<Image>("Artwork"), "textName", Ui<TextMeshProUGUI>("Name"), "holderArrows", new GameObject("Arrows"));
            GameObject gallery = new GameObject("GalleryUI");
            TextMeshProUGUI completion = Ui<TextMeshProUGUI>("Completion"), money = Ui<TextMeshProUGUI>("Money");
            AppWorld.Add<MetaUnlockView>("artworkDisplayer", viewer, "pageHolder", pages, "goUI", gallery, "labelCompletion", completion, "labelMetaMoney", money);
            // Nothing is unlocked yet, so completion reads 0%, and the only page shows as "1/1".
            Assert.Equal(("0%", "8", "1/1"), (completion.text, money.text, World.Get<TextMeshProUGUI>(pages, "labelPagePosition").text));
            Assert.True(World.Get<GameObject>(harbour, "goCadrePayable").activeSelf);

            castle.Click();

            Assert.True(castle.Unlocked && MetaUnlock.Instance.GetUnlockedMetaStatus("Castle"));
            // One of two artworks unlocked gives 50%, and 8 - 3 shows the castle cost 5.
            Assert.Equal(("50%", "3"), (completion.text, money.text));
            // With 3 left, the harbour's frame switches from payable to unpayable and its mask
            // turns on.
            Assert.True(World.Get<GameObject>(harbour, "goCadreUnpayable").activeSelf && World.Get<Mask>(harbour, "mask").enabled);
            Assert.False(gallery.activeSelf);
            Assert.Equal("Artwork_Castle", World.Get<TextMeshProUGUI>(viewer, "textName").text);
            Assert.True(SaveManager.Instance.ApplicationSerializer.IsFileExists());

            // Clicking an unaffordable tile unlocks nothing and leaves the money untouched.
            harbour.Click();
            Assert.False(harbour.Unlocked);
            Assert.Equal(3, MetaUnlock.Instance.MetaMoney);
        }
    }
}
