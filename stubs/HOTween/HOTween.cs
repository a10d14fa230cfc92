// Stand-in for HOTween (Holoville.HOTween): tweens that move a named field or property (float,
// Vector3, Color) of their target to its end value over the game clock, with easing, loops
// (Yoyo comes back) and OnComplete; Complete jumps to the end. A runner kept across scene loads
// advances them once a frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Holoville.HOTween
{
    public enum EaseType { Linear, EaseInQuad, EaseOutQuad, EaseInBack, EaseOutBack, EaseOutElastic }

    public enum LoopType { Restart, Yoyo }

    public class TweenParms
    {
        internal readonly List<KeyValuePair<string, object>> props = new List<KeyValuePair<string, object>>();
        internal EaseType ease = EaseType.EaseOutQuad;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Action onComplete;

        public TweenParms Prop(string propName, object endValue)
        {
            props.Add(new KeyValuePair<string, object>(propName, endValue));
            return this;
        }

        public TweenParms Ease(EaseType easeType)
        {
            ease = easeType;
            return this;
        }

        public TweenParms Loops(int loops, LoopType loopType)
        {
            this.loops = loops;
            this.loopType = loopType;
            return this;
        }

        public TweenParms OnComplete(Action function)
        {
            onComplete = function;
            return this;
        }
    }

    public class Tweener
    {
        sealed class Channel
        {
            public MemberInfo member;
            public object from, to;
        }

        internal readonly object target;
        readonly float duration;
        readonly TweenParms parms;
        readonly List<Channel> channels = new List<Channel>();
        float elapsed;

        public bool isComplete { get; private set; }

        internal Tweener(object target, float duration, TweenParms parms)
        {
            this.target = target;
            this.duration = duration;
            this.parms = parms;
            foreach (var prop in parms.props)
            {
                MemberInfo m = (MemberInfo)target.GetType().GetProperty(prop.Key) ?? target.GetType().GetField(prop.Key);
                if (m == null) throw new ArgumentException("HOTween: " + target.GetType().Name + " has no " + prop.Key);
                channels.Add(new Channel { member = m, from = Get(m), to = prop.Value });
            }
        }

        object Get(MemberInfo m) => m is PropertyInfo p ? p.GetValue(target) : ((FieldInfo)m).GetValue(target);

        void Set(MemberInfo m, object v)
        {
            if (m is PropertyInfo p) p.SetValue(target, v);
            else ((FieldInfo)m).SetValue(target, v);
        }

        bool TargetGone => target is UnityEngine.Object o && o == null;

        /// <summary>Moves on by dt seconds; false once the tween is done.</summary>
        internal bool Advance(float dt)
        {
            if (isComplete) return false;
            if (TargetGone) { isComplete = true; return false; }
            elapsed += dt;
            float total = duration * Math.Max(1, parms.loops);
            if (elapsed >= total)
            {
                Complete();
                return false;
            }
            Apply(elapsed);
            return true;
        }

        void Apply(float time)
        {
            int loop = duration <= 0 ? 0 : (int)(time / duration);
            float t = duration <= 0 ? 1 : (time - loop * duration) / duration;
            if (parms.loopType == LoopType.Yoyo && loop % 2 == 1) t = 1 - t;
            float e = Easing.Evaluate(parms.ease, t);
            foreach (Channel c in channels) Set(c.member, Lerp(c.from, c.to, e));
        }

        static object Lerp(object a, object b, float t)
        {
            switch (a)
            {
                case float f: return f + (Convert.ToSingle(b) - f) * t;
                case Vector3 v: return v + ((Vector3)b - v) * t;
                case Color c:
                    Color d = (Color)b;
                    return new Color(c.r + (d.r - c.r) * t, c.g + (d.g - c.g) * t, c.b + (d.b - c.b) * t, c.a + (d.a - c.a) * t);
                default: return t < 1 ? a : b;
            }
        }

        /// <summary>Jumps to the end of the last loop and calls OnComplete.</summary>
        public void Complete()
        {
            if (isComplete) return;
            isComplete = true;
            HOTween.tweens.Remove(this);
            if (TargetGone) return;
            bool backAtStart = parms.loopType == LoopType.Yoyo && Math.Max(1, parms.loops) % 2 == 0;
            foreach (Channel c in channels) Set(c.member, backAtStart ? c.from : c.to);
            parms.onComplete?.Invoke();
        }

        internal void Kill()
        {
            isComplete = true;
            HOTween.tweens.Remove(this);
        }
    }

    static class Easing
    {
        public static float Evaluate(EaseType ease, float t)
        {
            const float s = 1.70158f;
            switch (ease)
            {
                case EaseType.Linear: return t;
                case EaseType.EaseInQuad: return t * t;
                case EaseType.EaseOutQuad: return -t * (t - 2);
                case EaseType.EaseInBack: return t * t * ((s + 1) * t - s);
                case EaseType.EaseOutBack: t -= 1; return t * t * ((s + 1) * t + s) + 1;
                case EaseType.EaseOutElastic:
                    if (t <= 0 || t >= 1) return t;
                    return Mathf.Pow(2, -10 * t) * Mathf.Sin((t - 0.075f) * (2 * Mathf.PI) / 0.3f) + 1;
                default: return t;
            }
        }
    }

    public static class HOTween
    {
        internal static readonly List<Tweener> tweens = new List<Tweener>();
        static Runner runner;

        /// <summary>Advances every tween once a frame; kept across scene loads, made again after a reset.</summary>
        sealed class Runner : MonoBehaviour
        {
            void Update()
            {
                foreach (Tweener t in tweens.ToList())
                    if (!t.Advance(Time.deltaTime)) tweens.Remove(t);
            }
        }

        public static Tweener To(object target, float duration, TweenParms parms)
        {
            if (runner == null)
            {
                tweens.Clear();
                GameObject g = new GameObject("HOTween");
                UnityEngine.Object.DontDestroyOnLoad(g);
                runner = g.AddComponent<Runner>();
            }
            var tween = new Tweener(target, duration, parms);
            tweens.Add(tween);
            return tween;
        }

        /// <summary>Completes every tween of the target; returns how many.</summary>
        public static int Complete(object target)
        {
            List<Tweener> found = tweens.Where(t => t.target == target).ToList();
            foreach (Tweener t in found) t.Complete();
            return found.Count;
        }

        /// <summary>Kills every tween of the target; returns how many.</summary>
        public static int Kill(object target)
        {
            List<Tweener> found = tweens.Where(t => t.target == target).ToList();
            foreach (Tweener t in found) t.Kill();
            return found.Count;
        }
    }
}
