// Stand-in for the push notification service's client (OneSignal), which can't be had here: it sends
// and receives nothing, and keeps what it was given at initialisation.
public static class OneSignal {
    public delegate void NotificationOpened(OSNotificationOpenedResult result);

    public enum OSInFocusDisplayOption { None, InAppAlert, Notification }

    public static OSInFocusDisplayOption inFocusDisplayType;
    public static string appId;
    public static NotificationOpened notificationOpened;
    public static bool initialized;

    public static Builder StartInit(string appId) {
        OneSignal.appId = appId;
        return new Builder();
    }

    public class Builder {
        public Builder HandleNotificationOpened(NotificationOpened handler) {
            notificationOpened = handler;
            return this;
        }

        public void EndInit() {
            initialized = true;
        }
    }
}

public class OSNotificationOpenedResult { }
