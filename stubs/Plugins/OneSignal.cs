// Stand-in for the OneSignal push service SDK (Com.OneSignal), which no registry here serves.
// No push service is reached: the builder keeps the handlers the app registers, and
// RaiseNotificationReceived/RaiseNotificationOpened deliver a push to them, as the service would.
using System;
using Com.OneSignal.Abstractions;

namespace Com.OneSignal.Abstractions
{
    public enum OSInFocusDisplayOption { None, InAppAlert, Notification }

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
        public XamarinBuilder(string appId) { AppId = appId; }

        public string AppId { get; }
        public OSInFocusDisplayOption DisplayOption { get; private set; }
        public NotificationReceived NotificationReceivedHandler { get; private set; }
        public NotificationOpened NotificationOpenedHandler { get; private set; }

        public XamarinBuilder InFocusDisplaying(OSInFocusDisplayOption option)
        {
            DisplayOption = option;
            return this;
        }

        // A later registration replaces the earlier handler.
        public XamarinBuilder HandleNotificationReceived(NotificationReceived handler)
        {
            NotificationReceivedHandler = handler;
            return this;
        }

        public XamarinBuilder HandleNotificationOpened(NotificationOpened handler)
        {
            NotificationOpenedHandler = handler;
            return this;
        }

        public void EndInit()
        {
        }

        // Delivers a push as the service would.
        public void RaiseNotificationReceived(OSNotification notification)
        {
            NotificationReceivedHandler?.Invoke(notification);
        }

        public void RaiseNotificationOpened(OSNotificationOpenedResult result)
        {
            NotificationOpenedHandler?.Invoke(result);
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

        public XamarinBuilder StartInit(string appId) => new XamarinBuilder(appId);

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
