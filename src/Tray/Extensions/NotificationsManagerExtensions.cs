using System;
using System.Threading;
using PelvaZo.Services.Dto.Notifications;
using PelvaZo.Services.Notifications;

namespace PelvaZo.Tray.Extensions
{
    public static class NotificationsManagerExtensions
    {
        /// <summary>
        /// Hands each notification of the change type that passes the filter to the action, on the
        /// synchronization context of the caller.
        /// </summary>
        public static void SubscribeOnUiThread<T>(this INotificationsManager notificationsManager, ItemChangeType changeType, Action<T> action, Func<IRawNotification, T> selector, Func<T, bool> filter)
        {
            var uiContext = SynchronizationContext.Current;
            notificationsManager.ItemChanged += (type, notification) =>
            {
                if (type != changeType)
                    return;

                var item = selector(notification);
                if (!filter(item))
                    return;

                if (uiContext == null)
                    action(item);
                else
                    uiContext.Post(_ => action(item), null);
            };
        }
    }
}
