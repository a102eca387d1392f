// Stand-in for the OneSignal push service SDK (Com.OneSignal), which no registry here serves.
// No push service is reached: the run has one builder, as a phone has one push service; it keeps the
// received-push handler the app registers, and RaiseNotificationReceived delivers a push to it.
using System;
using Com.OneSignal.Abstractions;

namespace Com.OneSignal.Abstractions
{
    public enum OSInFocusDisplayOption { Notification }

    // A received push; the app reads none of its contents.
    public class OSNotification
    {
    }

    // A push the user opened; the app reads none of its contents.
    public class OSNotificationOpenedResult
    {
    }

    public delegate void NotificationReceived(OSNotification notification);
    public delegate void NotificationOpened(OSNotificationOpenedResult result);
    public delegate void IdsAvailableCallback(string playerID, string pushToken);

    public class XamarinBuilder
    {
        NotificationReceived received;

        public XamarinBuilder InFocusDisplaying(OSInFocusDisplayOption option) => this;

        // A later registration replaces the earlier handler.
        public XamarinBuilder HandleNotificationReceived(NotificationReceived handler)
        {
            received = handler;
            return this;
        }

        public XamarinBuilder HandleNotificationOpened(NotificationOpened handler) => this;

        public void EndInit()
        {
        }

        // Delivers a push as the service would.
        public void RaiseNotificationReceived(OSNotification notification)
        {
            received?.Invoke(notification);
        }
    }
}

namespace Com.OneSignal
{
    public class OneSignal
    {
        public static OneSignal Current { get; } = new OneSignal();

        // This install's ids, made once per run.
        readonly string userId = Guid.NewGuid().ToString();
        readonly string pushToken = Guid.NewGuid().ToString("N");

        readonly XamarinBuilder builder = new XamarinBuilder();

        public XamarinBuilder StartInit(string appId) => builder;

        public void IdsAvailable(IdsAvailableCallback callback)
        {
            callback(userId, pushToken);
        }

        public void ClearAndroidOneSignalNotifications()
        {
        }

        public void SetLocationShared(bool shared)
        {
        }

        public void RegisterForPushNotifications()
        {
        }
    }
}
