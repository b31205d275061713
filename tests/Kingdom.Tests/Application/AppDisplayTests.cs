/*
 * Drives the loading overlay and the town HUD by invoking the scene loader's event delegates, read
 * from its fields, instead of loading real scenes. The tests then step the world and check canvas
 * group alpha, raycast blocking, the tip text and focus changes. Each overlay is added through
 * AppWorld, so its serialized fields are already in place when it wakes.
 */
using System;
using System.Collections.Generic;
using Kingdom.Application.Generic;
using Kingdom.Application.Loading;
using Kingdom.Run.Town;
using Kingdom.Tests.Building;
using Kingdom.Tests.Town;
using TMPro;
using UnityEngine;
using Xunit;

namespace Kingdom.Tests.Application
{
    /// <summary>
    /// The application's overlays: the loading overlay shown while a scene loads, the HUD focused
    /// while shown with no popup over it.
    /// </summary>
    public class AppDisplayTests : WorldTest
    {
        [Fact]
        public void TheLoadingOverlayFadesInWithChangingTipsWhileLoadingAndFadesOutAfter()
        {
            SceneLoader loader = TownWorld.Loader();
            var pool = AppWorld.Asset<LoadingSentencesPool>("refSentencesKeys", new List<string> { "Tip_A", "Tip_B", "Tip_C", "Tip_D" }, "delay", 1f);
            CanvasGroup canvas = new GameObject("Loading").AddComponent<CanvasGroup>();
            TextMeshProUGUI sentence = Ui.Text("Sentence");
            AppWorld.Add<LoadingOverlayDisplayer>("loadingSentencesPool", new List<LoadingSentencesPool> { pool }, "loadingCanvasGroup", canvas,
                "loadingAnimator", canvas.gameObject.AddComponent<Animator>(), "loadedSentence", sentence);
            // Alpha starts at 0, so the 1 asserted after 40 steps can only come from the fade-in.
            canvas.alpha = 0;
            World.Step();

            // Calling the loader's OnStartLoading delegate directly starts the overlay. The tip
            // shown at that moment is kept, so it can be compared with the one shown 30 steps
            // later.
            World.Get<Action>(loader, "OnStartLoading")();
            string first = sentence.text;
            World.Step(40);

            Assert.True(canvas.blocksRaycasts);
            Assert.Equal(1f, canvas.alpha, 3);
            Assert.StartsWith("Tip_", first);
            World.Step(30);
            Assert.NotEqual(first, sentence.text);

            // Once loading ends the tip stops changing. The text captured here must still be shown
            // after 130 steps, by which time the overlay is fully faded out and no longer blocks
            // raycasts.
            World.Get<Action>(loader, "OnFinishLoading")();
            string last = sentence.text;
            World.Step(130);
            Assert.False(canvas.blocksRaycasts);
            Assert.Equal(0f, canvas.alpha, 3);
            Assert.Equal(last, sentence.text);
        }

        [Fact]
        public void TheTownHUDIsFocusedWhileShownAndNoPopupIsOpen()
        {
            SceneLoader loader = TownWorld.Loader();
            CanvasGroup canvas = new GameObject("HUD").AddComponent<CanvasGroup>();
            TownHUD hud = AppWorld.Add<TownHUD>("hudCanvasGroup", canvas);
            var popup = GenericUITests.Confirmation("Popup");
            int changes = 0;
            hud.OnFocusChanged += () => changes++;

            World.Get<Action<bool>>(loader, "OnTownLoaded")(true);
            Assert.True(hud.IsFocused && canvas.blocksRaycasts);
            popup.Open();
            Assert.False(hud.IsFocused);
            popup.Close();
            Assert.True(hud.IsFocused);

            // Unloading hides the HUD, so the popup opened and closed afterwards must leave it
            // unfocused.
            World.Get<Action<bool>>(loader, "OnTownLoaded")(false);
            popup.Open();
            popup.Close();
            Assert.False(hud.IsFocused || canvas.blocksRaycasts);
            // Four changes in all: focused on load, unfocused and refocused by the popup, and
            // unfocused on unload. The popup cycle while hidden adds none.
            Assert.Equal(4, changes);
        }
    }
}
