/*
 * Contract for notification content: a localised title and description, an icon, and callbacks for
 * opening, closing and clicking.
 */
using UnityEngine;

namespace Kingdom.Run.Notification
{
    public interface INotificationContent
    {
        string GetTitleLocalized();
        string GetDescriptionLocalized();
        Sprite GetIcon();

        void OnNotificationOpened();
        void OnNotificationClosed();
        void OnNotificationClicked();
    }
}
