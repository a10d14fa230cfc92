// Stand-in for iTween: a tween is a component on the object it moves, advanced each frame on the
// game clock; ScaleTo and ScaleFrom move the local scale, "oncomplete" is sent as a message to the
// object when the tween ends, Stop removes the object's tweens.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    Vector3 from, to;
    float time, elapsed;
    string onComplete;
    bool stopped;

    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    static float Number(Hashtable args, string key, float fallback) =>
        args.Contains(key) ? System.Convert.ToSingle(args[key]) : fallback;

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Vector3 scale = target.transform.localScale;
        Vector3 end = new Vector3(Number(args, "x", scale.x), Number(args, "y", scale.y), Number(args, "z", scale.z));
        if (args.Contains("scale")) end = (Vector3)args["scale"];
        Launch(target, scale, end, Number(args, "time", 1f), args["oncomplete"] as string);
    }

    /// <summary>Sets the scale at once and tweens back to where it was.</summary>
    public static void ScaleFrom(GameObject target, Vector3 scale, float time)
    {
        Vector3 end = target.transform.localScale;
        target.transform.localScale = scale;
        Launch(target, scale, end, time, null);
    }

    static void Launch(GameObject target, Vector3 from, Vector3 to, float time, string onComplete)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.from = from;
        tween.to = to;
        tween.time = time;
        tween.onComplete = onComplete;
    }

    public static void Stop(GameObject target)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
        {
            tween.stopped = true;
            Destroy(tween);
        }
    }

    void Update()
    {
        if (stopped) return;
        elapsed += Time.deltaTime;
        float t = time <= 0 ? 1 : Mathf.Clamp01(elapsed / time);
        transform.localScale = from + (to - from) * t;
        if (t < 1) return;
        stopped = true;
        Destroy(this);
        if (!string.IsNullOrEmpty(onComplete)) gameObject.SendMessage(onComplete, SendMessageOptions.DontRequireReceiver);
    }
}
