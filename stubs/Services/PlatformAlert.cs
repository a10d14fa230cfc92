// Stand-in for the device's system alert (a native yes/no dialog): it is a log line, and it stays
// on screen until the player answers it (the host's yes and no); the answer goes to its callback.
using System;
using UnityEngine;

namespace PriveLio
{
    public static partial class Platform
    {
        /// <summary>What an alert on screen asks.</summary>
        public class Alert
        {
            public string title, message, yes, no;
            internal Action<bool> callback;
        }

        /// <summary>The alert waiting for an answer; null when none is shown.</summary>
        public static Alert ShownAlert { get; set; }

        public static void SystemAlert(string title, string message, string yes, string no, Action<bool> callback)
        {
            Debug.Log("SystemAlert " + title + " : " + message + " [" + yes + "] [" + no + "]");
            ShownAlert = new Alert { title = title, message = message, yes = yes, no = no, callback = callback };
        }

        /// <summary>The player taps the alert's yes (true) or no (false).</summary>
        public static void AnswerAlert(bool yes)
        {
            Alert alert = ShownAlert;
            ShownAlert = null;
            if (alert != null && alert.callback != null)
                alert.callback(yes);
        }
    }
}
