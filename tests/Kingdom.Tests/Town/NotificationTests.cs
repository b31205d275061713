/*
 * Checks the notification queue through a single notification object and the linker that owns it.
 * The second Display call waits while the first notification is open. Once the first closes by
 * itself, the same object shows the second, and the objective is marked as displayed only when it
 * is shown.
 */
using Kingdom.Run.Notification;
using Kingdom.Run.Objective;
using TMPro;
using UnityEngine;
using Xunit;

namespace Kingdom.Tests.Town
{
    public class NotificationTests : WorldTest
    {
        /// <summary>
        /// Each call adds a new child, so the title and the description get separate text
        /// components.
        /// </summary>
        private static TextMeshProUGUI Text(Notification notification)
        {
            GameObject child = new GameObject("Text");
            child.transform.SetParent(notification.transform);
            return child.AddComponent<TextMeshProUGUI>();
        }

        private static Objective Objective(string id) => World.Set(ScriptableObject.CreateInstance<Objective>(), "id", id);

        [Fact]
        public void Notifications_show_one_at_a_time_and_the_next_opens_when_the_shown_one_closes()
        {
            NotificationType type = World.Set(ScriptableObject.CreateInstance<NotificationType>(), "id", "Objective");
            Notification notification = TownWorld.Loaded<Notification>(n =>
            {
                World.Set(n, "type", type);
                World.Set(n, "canvasGroup", n.gameObject.AddComponent<CanvasGroup>());
                World.Set(n, "titleText", Text(n));
                World.Set(n, "descriptionText", Text(n));
            });
            NotificationsLinker linker = TownWorld.Notifications(notification);
            Objective first = Objective("First"), second = Objective("Second");

            linker.Display(first, type);
            // This one is queued, because the only notification object is already in use.
            linker.Display(second, type);

            Assert.True(notification.IsDisplayed);
            Assert.Equal(1, linker.OpenedNotificationsNb);
            Assert.Equal(first.GetTitleLocalized(), World.Get<TextMeshProUGUI>(notification, "titleText").text);
            Assert.True(first.HasBeenDisplayed);
            Assert.False(second.HasBeenDisplayed);

            // 25 steps of 0.1 s give 2.5 seconds. That is long enough for the first notification
            // to close and the queued one to open in its place.
            World.Step(25, 0.1f);

            Assert.True(notification.IsDisplayed);
            Assert.Equal(1, linker.OpenedNotificationsNb);
            Assert.Equal(second.GetTitleLocalized(), World.Get<TextMeshProUGUI>(notification, "titleText").text);
            Assert.True(second.HasBeenDisplayed);

            // Another 2.5 seconds: the second closes and, with the queue empty, nothing opens.
            World.Step(25, 0.1f);

            Assert.False(notification.IsDisplayed);
            Assert.Equal(0, linker.OpenedNotificationsNb);
        }
    }
}
