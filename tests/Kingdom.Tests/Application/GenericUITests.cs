/*
 * Builds popups, tabs, roman numeral images, extended toggles and buttons, loading tips, feedback
 * bubbles and the sound ambiance in code, then drives them through their public handlers and world
 * steps. Components go on inactive game objects whose serialized fields are written with World.Set
 * before activation, so their wake-up code already sees them. Assertions read private fields back
 * with World.Get to see what the UI shows. Confirmation is also used by other test classes that
 * need a ready popup.
 */
using System.Linq;
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.ExtendedButton.ConditionalsBehaviour;
using Kingdom.Application.Generic.ExtendedToggle;
using Kingdom.Application.Generic.ExtendedToggle.ConditionalsBehaviour;
using Kingdom.Application.Generic.Popup;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using ToggleIcons = Kingdom.Application.Generic.ExtendedToggle.Components.IconMultipleAppearancesComponent;

namespace Kingdom.Tests.Application
{
    /// <summary>
    /// The generic UI pieces with rules of their own: the stack of opened popups, the confirmation
    /// popup, tabs, roman numerals, the extended toggles' conditional appearances.
    /// </summary>
    public class GenericUITests : WorldTest
    {
        /// <summary>
        /// The canvas group and icon image sit on the popup's own object, where later tests find
        /// them with GetComponent. Each text and part gets an object of its own.
        /// </summary>
        internal static ConfirmationPopup Confirmation(string name)
        {
            GameObject gameObject = new GameObject(name);
            // The object stays inactive until every field below is set, so the popup wakes with
            // all its references in place.
            gameObject.SetActive(false);
            ConfirmationPopup popup = gameObject.AddComponent<ConfirmationPopup>();
            World.Set(popup, "popupCanvasGroup", gameObject.AddComponent<CanvasGroup>());
            foreach (string text in new[] { "titleText", "descriptionText", "confirmText", "cancelText", "toggleText" })
                World.Set(popup, text, new GameObject(text).AddComponent<TextMeshProUGUI>());
            World.Set(popup, "titleIconImg", gameObject.AddComponent<Image>());
            foreach (string part in new[] { "warningSpacePart", "warningTitlePart", "togglePart", "cancelButtonPart" })
                World.Set(popup, part, new GameObject(part));
            gameObject.SetActive(true);
            return popup;
        }

        [Fact]
        public void OnlyTheTopPopupIsFocusedAndCanCloseAndAPopupOpensOnce()
        {
            ConfirmationPopup first = Confirmation("First"), second = Confirmation("Second");
            int focusChanges = 0;
            first.OnFocusChanged += () => focusChanges++;

            first.Open();
            second.Open();
            // Opening an already opened popup must not push it a second time.
            second.Open();
            // first lies below second, so closing it has no effect: it stays opened and unfocused.
            first.Close();

            Assert.Equal(new Popup[] { second, first }, Popup.OpenedPopup.ToArray());
            Assert.True(second.IsFocused && !first.IsFocused && first.IsOpened);
            // first changed focus twice: it gained focus on its own Open and lost it when second
            // opened over it.
            Assert.Equal(2, focusChanges);

            second.Close();
            Assert.True(first.IsFocused);
            Assert.Equal(3, focusChanges);
            // The canvas group becomes interactable only after a step, not in the same call that
            // gave the focus.
            World.Step();
            Assert.True(first.GetComponent<CanvasGroup>().interactable);

            // CloseAll empties the stack and makes first's canvas group non-interactable, with no
            // step needed.
            Popup.CloseAll();
            Assert.Empty(Popup.OpenedPopup);
            Assert.False(first.GetComponent<CanvasGroup>().interactable);
        }

        [Fact]
        public void AConfirmationRunsItsHandlerOnceClosedAndAResetDropsTheHandlers()
        {
            ConfirmationPopup popup = Confirmation("Confirmation");
            int confirmed = 0;
            popup.Open();
            // Keys, description parameters and settings are changed while the popup is open and
            // only appear after Refresh. The shown texts are the keys themselves.
            popup.ChangeLocaKeys("Title_Key", "Description_Key");
            popup.ChangeDescriptionParams(3);
            popup.ChangeSettings(new ConfirmationPopupSettings { HasWarning = true });
            // The handler asserts the popup is already closed when it runs, so the confirm click
            // must close the popup before raising OnConfirm.
            popup.OnConfirm += () => { confirmed++; Assert.False(popup.IsOpened); };
            popup.Refresh();

            Assert.Equal("Title_Key", World.Get<TextMeshProUGUI>(popup, "titleText").text);
            Assert.True(World.Get<GameObject>(popup, "warningTitlePart").activeSelf);
            Assert.Equal("ConfirmationPopup_DefaultConfirm", World.Get<TextMeshProUGUI>(popup, "confirmText").text);

            popup.OnConfirmClick();
            Assert.Equal(1, confirmed);

            popup.Open();
            // ResetPopup drops the OnConfirm handler: the second confirm runs nothing and the
            // count stays at 1.
            popup.ResetPopup();
            popup.OnConfirmClick();
            Assert.Equal(1, confirmed);
        }

        [Fact]
        public void TabsShowOneCanvasAtATimeAndWrapAround()
        {
            Canvas[] canvases = Enumerable.Range(0, 3).Select(i => new GameObject("Tab" + i).AddComponent<Canvas>()).ToArray();
            // Only the third canvas has a raycaster, and it must be disabled after the first step,
            // while tab 0 is shown.
            GraphicRaycaster raycaster = canvases[2].gameObject.AddComponent<GraphicRaycaster>();
            UITabsGroup tabs = AppWorld.Add<UITabsGroup>("tabCanvases", canvases);
            int changes = 0;
            tabs.OnTabIndexChanged += () => changes++;
            World.Step();
            Assert.False(raycaster.enabled);

            // Previous from index 0 wraps to the last tab, 2, which enables its canvas and its
            // raycaster.
            tabs.OnPreviousTabClick();

            Assert.Equal(2, tabs.CurrentTabIndex);
            Assert.Equal(new[] { false, false, true }, canvases.Select(canvas => canvas.enabled));
            Assert.True(raycaster.enabled);
            // Next from the last tab wraps back to 0.
            tabs.OnNextTabClick();
            Assert.Equal(0, tabs.CurrentTabIndex);
            Assert.Equal(new[] { true, false, false }, canvases.Select(canvas => canvas.enabled));
            Assert.Equal(2, changes);
        }

        [Fact]
        public void ANumberIsShownAsRomanNumeralImagesReusedFromTheirPools()
        {
            IntToRomanImageController controller = AppWorld.Add<IntToRomanImageController>();
            Transform parent = new GameObject("Numerals").transform;
            World.Set(controller, "parent", parent);
            // Numeral entries are listed from largest to smallest value, each with its own
            // RomanImage.
            foreach (int number in new[] { 10, 5, 4, 1 })
            {
                object numeral = new IntToRomanImageController.NumberRoman();
                World.Set(numeral, "number", number);
                World.Set(numeral, "romanObject", new GameObject("Numeral").AddComponent<RomanImage>());
                World.Get<System.Collections.Generic.List<IntToRomanImageController.NumberRoman>>(controller, "numberRomans").Add((IntToRomanImageController.NumberRoman)numeral);
            }

            // 28 is shown as 10 + 10 + 5 + 1 + 1 + 1: two tens, one five, no four and three ones.
            controller.ToRoman(28);
            // Counts only the active images in a value's pool, since unused images stay pooled but
            // hidden.
            int Shown(int number) => controller.PooledRomanObjects[number].Count(image => image.gameObject.activeSelf);
            Assert.Equal((2, 1, 0, 3), (Shown(10), Shown(5), Shown(4), Shown(1)));

            // 9 becomes a 5 then a 4. The three 1 images made for 28 are hidden but still counted
            // in their pool.
            controller.ToRoman(9);
            Assert.Equal((0, 1, 1, 0), (Shown(10), Shown(5), Shown(4), Shown(1)));
            Assert.Equal(3, controller.PooledRomanObjects[1].Count);
        }

        [Fact]
        public void AnExtendedToggleShowsTheAppearanceOfItsMostPreciseCondition()
        {
            // Four distinct sprites, so Assert.Same can tell which appearance was applied.
            Sprite none = Sprite.Create(null, default, default), on = Sprite.Create(null, default, default), hoverOn = Sprite.Create(null, default, default), hover = Sprite.Create(null, default, default);
            GameObject gameObject = new GameObject("Toggle");
            gameObject.SetActive(false);
            Toggle toggle = gameObject.AddComponent<Toggle>();
            Image image = gameObject.AddComponent<Image>();
            ExtendedToggle extendedToggle = gameObject.AddComponent<ExtendedToggle>();
            ToggleIcons icons = gameObject.AddComponent<ToggleIcons>();
            icons.Init(toggle);
            var element = new ExtendedToggleUIElementAppearance();
            World.Set(element, "targets", new[] { image });
            // The combined Hover | IsOn entry must win whenever both conditions hold, over either
            // single one.
            World.Set(element, "extendedToggleConditionalAppearance", new[]
            {
                Appearance(ExtendedToggleConditions.None, none),
                Appearance(ExtendedToggleConditions.IsOn, on),
                Appearance(ExtendedToggleConditions.Hover, hover),
                Appearance(ExtendedToggleConditions.Hover | ExtendedToggleConditions.IsOn, hoverOn),
            });
            World.Set(icons, "uiElementAppearances", new[] { element });
            World.Set(extendedToggle, "toggle", toggle);
            World.Set(extendedToggle, "components", new System.Collections.Generic.List<ExtendedToggleComponent> { icons });
            gameObject.SetActive(true);
            World.Step();
            // After the first step the toggle is off and nothing hovers it, so the None appearance
            // shows.
            Assert.Same(none, image.sprite);

            toggle.isOn = true;
            // Changing isOn updates the sprite within the same call, with no step.
            Assert.Same(on, image.sprite);
            extendedToggle.OnPointerEnter(new PointerEventData(null));
            Assert.Same(hoverOn, image.sprite);
            toggle.isOn = false;
            // Turning the toggle off while it is still hovered leaves only Hover.
            Assert.Same(hover, image.sprite);
        }

        [Fact]
        public void LoadingSentencesAreAllShownOnceBeforeTheCycleStartsOver()
        {
            var pool = AppWorld.Asset<Kingdom.Application.Loading.LoadingSentencesPool>("refSentencesKeys", new System.Collections.Generic.List<string> { "Tip_A", "Tip_B", "Tip_C" });

            // Three draws from a three-key pool must give each key exactly once, in any order;
            // they are compared after sorting.
            string[] cycle = Enumerable.Range(0, 3).Select(_ => pool.GetLoadedSentences()).ToArray();

            Assert.Equal(new[] { "Tip_A", "Tip_B", "Tip_C" }, cycle.OrderBy(key => key));
            // The fourth draw starts a new cycle and still returns one of the keys.
            Assert.StartsWith("Tip_", pool.GetLoadedSentences());
        }

        [Fact]
        public void ABubblePoolReusesHiddenBubblesAndShowsNoMoreThanItsLimit()
        {
            // A prefab asset is active and never woken: here it wakes (and hides itself) before its fields are set.
            GameObject prefabObject = new GameObject("Bubble");
            var prefab = prefabObject.AddComponent<Kingdom.Application.Generic.Feedback.GenericBubbleFeedback>();
            RectTransform rect = prefabObject.AddComponent<RectTransform>();
            var show = new Kingdom.Application.Generic.Sequence.BubbleFeedbackShowSequence();
            World.Set(show, "canvasGroup", prefabObject.AddComponent<CanvasGroup>());
            World.Set(show, "rectToAnimate", rect);
            // The show sequence's three durations are each 0.1. Every bubble must be hidden again
            // within the 40 steps below.
            foreach (string duration in new[] { "fadeInTweenDuration", "delayShown", "fadeOutTweenDuration" })
                World.Set(show, duration, 0.1f);
            World.Set(prefab, "showSequence", show);
            World.Set(prefab, "bubbleRectTransform", rect);
            World.Set(prefab, "contentText", prefabObject.AddComponent<TextMeshProUGUI>());
            prefabObject.SetActive(true);
            // With a limit of 2, the third ShowBubble finds both bubbles shown and is dropped, so
            // only +1 and +2 appear.
            var pool = AppWorld.Add<Kingdom.Application.Generic.Feedback.GenericBubblePool>("poolablePrefab", prefab, "poolLimit", 2);
            World.Step();

            pool.ShowBubble("+1");
            pool.ShowBubble("+2");
            pool.ShowBubble("+3");
            // Passing true includes inactive children, so hidden bubbles are counted too.
            var bubbles = pool.GetComponentsInChildren<Kingdom.Application.Generic.Feedback.GenericBubbleFeedback>(true);
            Assert.Equal(new[] { "+1", "+2" }, bubbles.Select(bubble => World.Get<TextMeshProUGUI>(bubble, "contentText").text));
            Assert.All(bubbles, bubble => Assert.True(bubble.Displayed));

            World.Step(40);
            Assert.All(bubbles, bubble => Assert.False(bubble.Displayed));
            // Both bubbles are hidden, so +4 reuses the first one instead of creating a third.
            pool.ShowBubble("+4");
            Assert.Equal(2, pool.GetComponentsInChildren<Kingdom.Application.Generic.Feedback.GenericBubbleFeedback>(true).Length);
            Assert.Equal("+4", World.Get<TextMeshProUGUI>(bubbles[0], "contentText").text);
        }

        [Fact]
        public void TheTownAmbianceMovesFromNearToFarAsTheCameraZoomsOut()
        {
            GameObject cameraObject = new GameObject("Camera");
            // At orthographic size 5 the first step places the ambiance at depth -4.
            cameraObject.AddComponent<Camera>().orthographicSize = 5;
            var camera = cameraObject.AddComponent<Com.LuisPedroFonseca.ProCamera2D.ProCamera2D>();
            var panAndZoom = cameraObject.AddComponent<Com.LuisPedroFonseca.ProCamera2D.ProCamera2DPanAndZoom>();
            SoundAmbianceController ambiance = AppWorld.Add<SoundAmbianceController>("proCamera2D", camera, "proCamera2DPanAndZoom", panAndZoom);
            World.Step();
            Assert.Equal(-4f, ambiance.transform.position.z, 4);

            // No step runs between a zoom and its assertion, so the ambiance must follow each zoom
            // at once. Zooming in brings it to -1 and zooming out pushes it to -10.
            camera.Zoom(-2.5f, 0);
            Assert.Equal(-1f, ambiance.transform.position.z, 4);
            camera.Zoom(7.5f, 0);
            Assert.Equal(-10f, ambiance.transform.position.z, 4);
        }

        [Fact]
        public void AnExtendedButtonShowsTheAppearanceOfItsInteractableState()
        {
            Sprite none = Sprite.Create(null, default, default), enabled = Sprite.Create(null, default, default), disabled = Sprite.Create(null, default, default);
            GameObject gameObject = new GameObject("Button");
            gameObject.SetActive(false);
            var button = gameObject.AddComponent<Framework.UI.BetterButton>();
            Image image = gameObject.AddComponent<Image>();
            var extendedButton = gameObject.AddComponent<Kingdom.Application.Generic.ExtendedButton.ExtendedButton>();
            var icons = gameObject.AddComponent<Kingdom.Application.Generic.ExtendedButton.Components.IconMultipleAppearancesComponent>();
            icons.Init(button);
            var element = new Kingdom.Application.Generic.ExtendedButton.ConditionalsBehaviour.ExtendedButtonUIElementAppearance();
            World.Set(element, "targets", new[] { image });
            // World.Set returns the object it was given, so each entry is built by nesting two
            // calls: conditions first, then sprite.
            World.Set(element, "extendedButtonConditionalAppearance", new[] { (ExtendedButtonCondition.None, none), (ExtendedButtonCondition.MouseHover | ExtendedButtonCondition.Interactable, enabled), (ExtendedButtonCondition.NotInteractable, disabled) }
                .Select(entry => World.Set(World.Set(new Kingdom.Application.Generic.ExtendedButton.ConditionalsBehaviour.ExtendedButtonConditionalAppearance(), "conditions", entry.Item1), "sprite", entry.Item2)).ToArray());
            World.Set(icons, "uiElementAppearances", new[] { element });
            World.Set(extendedButton, "button", button);
            World.Set(extendedButton, "components", new System.Collections.Generic.List<Kingdom.Application.Generic.ExtendedButton.ExtendedButtonComponent> { icons });
            gameObject.SetActive(true);
            World.Step();

            // Setting Interactable to false selects the NotInteractable appearance within the same
            // call.
            button.Interactable = false;
            Assert.Same(disabled, image.sprite);
            // No pointer event is sent, yet Interactable true must show the entry flagged
            // MouseHover | Interactable rather than the None one.
            button.Interactable = true;
            Assert.Same(enabled, image.sprite);
        }

        /// <summary>
        /// Builds one toggle appearance from a condition set and a sprite, writing both serialized
        /// fields.
        /// </summary>
        static ExtendedToggleConditionalAppearance Appearance(ExtendedToggleConditions conditions, Sprite sprite)
        {
            var appearance = new ExtendedToggleConditionalAppearance();
            World.Set(appearance, "conditions", conditions);
            return World.Set(appearance, "sprite", sprite);
        }
    }
}
