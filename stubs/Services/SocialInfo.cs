// Stand-in for the device's share sheet: what would be shared is a log line.
using UnityEngine;

public static class SocialInfo
{
    public static void ShowShare(string[] messages, string contentId, string where)
    {
        Debug.Log("Share " + contentId + " (" + where + ") : " + string.Join(" / ", messages));
    }
}
