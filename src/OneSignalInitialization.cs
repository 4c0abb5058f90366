/*
 * Starts OneSignal push notifications when the scene starts. It registers a handler for opened
 * notifications and sets notifications that arrive while the app is in focus to show as
 * notifications.
 */
using UnityEngine;

public class OneSignalInitialization : MonoBehaviour {

    static OneSignal.NotificationOpened notificationOpenedHandler = null;

    void Start() {
        OneSignal.StartInit("YOUR_ONESIGNAL_APP_ID")
          .HandleNotificationOpened(HandleNotificationOpened)
          .EndInit();

        OneSignal.inFocusDisplayType = OneSignal.OSInFocusDisplayOption.Notification;
    }

    // Gets called when the player opens the notification.
    private static void HandleNotificationOpened(OSNotificationOpenedResult result) {
        
    }
}
