// Stand-in for Playtomic's cloud key store (a game server keeping values per key): the called
// members only. The values are kept in memory for the run; the store is loaded at once.
using System.Collections.Generic;

public static class PlaytomicCloud
{
    static readonly Dictionary<string, object> values = new Dictionary<string, object>();

    public static bool IsLoaded
    {
        get { return true; }
    }

    public static int IntForKey(string key)
    {
        object value;
        return values.TryGetValue(key, out value) && value is int ? (int)value : 0;
    }

    public static object ObjectForKey(string key)
    {
        object value;
        return values.TryGetValue(key, out value) ? value : null;
    }

    public static void SetInt(string key, int value)
    {
        values[key] = value;
    }

    public static void SetObject(string key, object value)
    {
        values[key] = value;
    }
}
