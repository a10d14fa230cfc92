// Stand-in for the device's system alert (a native yes/no dialog): it is a log line, and it
// answers its callback as if the first button (yes) were tapped.
using System;
using UnityEngine;

namespace PriveLio
{
    public static partial class Platform
    {
        public static void SystemAlert(string title, string message, string yes, string no, Action<bool> callback)
        {
            Debug.Log("SystemAlert " + title + " : " + message + " [" + yes + "] [" + no + "]");
            if (callback != null)
                callback(true);
        }
    }
}
