// Stand-in for the DWATT analytics service: each call writes a log line. Item logs here; other
// events may be added as further parts of this class.
using UnityEngine;

public static partial class DWATTHelper
{
    public static void logItemBuy(string itemId, int count, int total, string where)
    {
        Debug.Log("DWATT itemBuy " + itemId + " +" + count + " =" + total + " at " + where);
    }

    public static void logItemEarn(string itemId, int count, int total, string where)
    {
        Debug.Log("DWATT itemEarn " + itemId + " +" + count + " =" + total + " at " + where);
    }

    public static void logItemUse(string itemId, int count, int total, string where)
    {
        Debug.Log("DWATT itemUse " + itemId + " -" + count + " =" + total + " at " + where);
    }
}
