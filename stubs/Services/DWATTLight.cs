// Stand-in for the light DWATT analytics logger used while loading: each event is a log line.
using UnityEngine;

public static class DWATTLight
{
    /// <summary>Added to event names to tell the data sets apart (".NEW", ".OLD").</summary>
    public static string Prefix = string.Empty;

    public static void logEvent(string name, string value, string detail)
    {
        Debug.Log("DWATTLight event " + name + Prefix + " " + value + " " + detail);
    }
}
