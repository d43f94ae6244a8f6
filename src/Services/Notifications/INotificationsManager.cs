/*
 * ItemChanged passes the kind of change together with the notification; DbChanged is the only kind
 * defined.
 */
using System;
using PelvaZo.Services.Dto.Notifications;

namespace PelvaZo.Services.Notifications
{
    public enum ItemChangeType
    {
        DbChanged
    }

    /// <summary>
    /// The notification center's store.
    /// </summary>
    public interface INotificationsManager
    {
        event Action<ItemChangeType, IRawNotification> ItemChanged;

        bool AreNotificationsViewed { get; set; }
    }
}
