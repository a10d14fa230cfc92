// Stand-in for the DWATT analytics service, continued: the data-set prefix, custom events and the
// start and end of a stage, each written as a log line.
using UnityEngine;

public static partial class DWATTHelper
{
    /// <summary>Added to event names to tell the data sets apart (".NEW", ".OLD").</summary>
    public static string Prefix = string.Empty;

    public static void logEvent(string name, string value)
    {
        Debug.Log("DWATT event " + name + Prefix + " " + value);
    }

    public static void logEvent(string name, string value, string detail)
    {
        Debug.Log("DWATT event " + name + Prefix + " " + value + " " + detail);
    }

    public static void startStageEvent(string stage)
    {
        Debug.Log("DWATT stage start " + stage + Prefix);
    }

    public static void endStageEvent(bool isClear, int score = -1)
    {
        Debug.Log("DWATT stage end " + (isClear ? "clear" : "quit") + " " + score);
    }
}
