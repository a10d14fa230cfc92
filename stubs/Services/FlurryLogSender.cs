// Stand-in for the Flurry analytics sender: a recorded event is a log line.
using UnityEngine;

public static class FlurryLogSender
{
    public static void LogRecord(string name, bool timed)
    {
        Debug.Log("Flurry record " + name + (timed ? " (timed)" : ""));
    }
}
