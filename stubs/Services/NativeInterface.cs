// Stand-in for the framework's native device calls: mail and alerts are log lines (an alert
// answers its callback as if its button were tapped); the bundle identifier and locale come from
// the app settings file (Resources/settings.json).
using System;
using UnityEngine;

namespace PriveLio
{
    public static class NativeInterface
    {
        static PlatformContext Settings
        {
            get { return Context.BMPlatform ?? PlatformContext.Load(Platform.SettingsFile); }
        }

        public static void SendFeedback(string address)
        {
            Debug.Log("Feedback mail to " + address);
        }

        public static void ShowAlert(string title, string message, string button, Action<bool> callback)
        {
            Debug.Log("Alert " + title + " : " + message + " [" + button + "]");
            if (callback != null)
                callback(true);
        }

        public static string GetBundleIdentifier()
        {
            return Settings.bundleIdentifier;
        }

        public static string GetCurrentLocaleID()
        {
            return Settings.localeID;
        }
    }
}
