// Stand-in for Plugin.LocalNotifications (see README): notifications go to the host, as a phone's notification area would receive them.
using System;

namespace Plugin.LocalNotifications
{
    public interface ILocalNotifications
    {
        void Show(string title, string body, int id = 0);
        void Cancel(int id);
    }

    public static class CrossLocalNotifications
    {
        // host: a notification is shown (title, body, id), or removed (id).
        public static event Action<string, string, int> Shown;
        public static event Action<int> Cancelled;

        public static ILocalNotifications Current { get; } = new NotificationArea();

        class NotificationArea : ILocalNotifications
        {
            /// <summary>
            /// Only raises Shown, unlike the plugin, which posts a device notification.
            /// </summary>
            public void Show(string title, string body, int id = 0) => Shown?.Invoke(title, body, id);

            public void Cancel(int id) => Cancelled?.Invoke(id);
        }
    }
}
