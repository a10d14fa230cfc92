// Stand-in for HOTween (Holoville.HOTween): tweens that move a named field or property (float,
// Vector3, Color) of their target to its end value over the game clock, with easing, loops
// (Yoyo comes back), a delay, OnStart and OnComplete; Complete jumps to the end. Sequences play
// tweens one after another or at set times. A runner kept across scene loads advances them once
// a frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Holoville.HOTween
{
    /// <summary>
    /// Tweens here move float, Vector3 or Color fields and properties of a target by reflection.
    /// HOTween.To or From registers a Tweener, and a Runner object kept across scene loads advances
    /// every registered tween and played sequence each frame. A Sequence takes its tweens out of
    /// that list and advances them on its own timeline, completing each one when the timeline ends.
    /// </summary>
    public enum EaseType { Linear, EaseInQuad, EaseOutQuad, EaseInBack, EaseOutBack, EaseOutElastic }

    public enum LoopType { Restart, Yoyo }

    public class TweenDelegate
    {
        public delegate void TweenCallbackWParms(Core.TweenEvent data);
    }

    public class TweenParms
    {
        internal readonly List<KeyValuePair<string, object>> props = new List<KeyValuePair<string, object>>();
        internal readonly List<string> relative = new List<string>();
        internal EaseType ease = EaseType.EaseOutQuad;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Action onComplete;
        internal float delay;
        internal TweenDelegate.TweenCallbackWParms onStart;
        internal object[] onStartParms;

        public TweenParms Prop(string propName, object endValue)
        {
            props.Add(new KeyValuePair<string, object>(propName, endValue));
            return this;
        }

        /// <summary>A relative end value is added to where the property is when the tween starts.</summary>
        public TweenParms Prop(string propName, object endValue, bool isRelative)
        {
            if (isRelative) relative.Add(propName);
            return Prop(propName, endValue);
        }

        /// <summary>
        /// The overshoot or amplitude is ignored in this stub, so back and elastic eases keep fixed
        /// shapes, whereas HOTween uses this value to shape them.
        /// </summary>
        public TweenParms Ease(EaseType easeType, float overshootOrAmplitude) => Ease(easeType);

        public TweenParms Ease(EaseType easeType)
        {
            ease = easeType;
            return this;
        }

        /// <summary>The elastic and back eases' amplitude and period are not modelled.</summary>
        public TweenParms Ease(EaseType easeType, float amplitude, float period)
        {
            ease = easeType;
            return this;
        }

        public TweenParms Delay(float delay)
        {
            this.delay = delay;
            return this;
        }

        public TweenParms OnStart(TweenDelegate.TweenCallbackWParms function, params object[] funcParms)
        {
            onStart = function;
            onStartParms = funcParms;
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
        bool started;

        public bool isComplete { get; private set; }

        /// <summary>With isFrom the target jumps to the given values now and moves back to where it was.</summary>
        internal Tweener(object target, float duration, TweenParms parms, bool isFrom)
        {
            this.target = target;
            this.duration = duration;
            this.parms = parms;
            foreach (var prop in parms.props)
            {
                MemberInfo m = (MemberInfo)target.GetType().GetProperty(prop.Key) ?? target.GetType().GetField(prop.Key);
                if (m == null) throw new ArgumentException("HOTween: " + target.GetType().Name + " has no " + prop.Key);
                var c = new Channel { member = m, to = prop.Value };
                if (isFrom)
                {
                    c.from = prop.Value;
                    c.to = Get(m);
                    Set(m, c.from);
                }
                channels.Add(c);
            }
        }

        /// <summary>
        /// A loop count of 0 or less counts as one loop in this stub, so -1 does not loop forever
        /// as it does in HOTween.
        /// </summary>
        internal float TotalDuration => parms.delay + duration * Math.Max(1, parms.loops);

        /// <summary>At its start (after the delay) a To tween takes its start values and OnStart is called.</summary>
        void Start()
        {
            started = true;
            foreach (Channel c in channels)
            {
                if (c.from != null) continue;
                c.from = Get(c.member);
                if (parms.relative.Contains(c.member.Name)) c.to = Lerp(c.from, c.to, 1f, true);
            }
            parms.onStart?.Invoke(new Core.TweenEvent(this, parms.onStartParms));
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
            if (elapsed < parms.delay) return true;
            if (!started) Start();
            if (elapsed >= TotalDuration)
            {
                Complete();
                return false;
            }
            Apply(elapsed - parms.delay);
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

        /// <summary>From a towards b by t; with add, a plus b (a relative end value).</summary>
        static object Lerp(object a, object b, float t, bool add = false)
        {
            switch (a)
            {
                case float f: return add ? f + Convert.ToSingle(b) : f + (Convert.ToSingle(b) - f) * t;
                case Vector3 v: return add ? v + (Vector3)b : v + ((Vector3)b - v) * t;
                // A relative Color end value is not added in this stub: with add, t is 1, so the
                // result is simply the end colour, whereas HOTween adds it to the start colour.
                case Color c:
                    Color d = (Color)b;
                    return new Color(c.r + (d.r - c.r) * t, c.g + (d.g - c.g) * t, c.b + (d.b - c.b) * t, c.a + (d.a - c.a) * t);
                // Members of any other type, such as int, Vector2 or Quaternion, which HOTween
                // tweens smoothly, stay where they are and jump to the end value once t reaches 1
                // in this stub; a relative end value of such a type is also taken as absolute.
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
            if (!started) Start();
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
        internal static readonly List<Sequence> sequences = new List<Sequence>();
        static Runner runner;

        /// <summary>Advances every tween once a frame; kept across scene loads, made again after a reset.</summary>
        sealed class Runner : MonoBehaviour
        {
            void Update()
            {
                foreach (Tweener t in tweens.ToList())
                    if (!t.Advance(Time.deltaTime)) tweens.Remove(t);
                foreach (Sequence s in sequences.ToList())
                    if (!s.Advance(Time.deltaTime)) sequences.Remove(s);
            }
        }

        internal static void EnsureRunner()
        {
            if (runner != null) return;
            tweens.Clear();
            sequences.Clear();
            GameObject g = new GameObject("HOTween");
            UnityEngine.Object.DontDestroyOnLoad(g);
            runner = g.AddComponent<Runner>();
        }

        public static Tweener To(object target, float duration, TweenParms parms)
        {
            EnsureRunner();
            var tween = new Tweener(target, duration, parms, false);
            tweens.Add(tween);
            return tween;
        }

        public static Tweener From(object target, float duration, TweenParms parms)
        {
            EnsureRunner();
            var tween = new Tweener(target, duration, parms, true);
            tweens.Add(tween);
            return tween;
        }

        /// <summary>Completes the sequence: each of its tweens jumps to its end.</summary>
        public static int Complete(Sequence sequence)
        {
            sequence.Complete();
            return 1;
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

    public class SequenceParms
    {
        internal Action onComplete;

        public SequenceParms OnComplete(Action function)
        {
            onComplete = function;
            return this;
        }
    }

    /// <summary>Tweens played on one timeline: Append after the ones before, Insert at a time.</summary>
    public class Sequence
    {
        readonly SequenceParms parms;
        readonly List<KeyValuePair<float, Tweener>> items = new List<KeyValuePair<float, Tweener>>();
        float duration, elapsed;

        public bool isComplete { get; private set; }

        public Sequence() : this(new SequenceParms()) { }
        public Sequence(SequenceParms parms) { this.parms = parms; }

        public float Append(Tweener tween) => Insert(duration, tween);

        public float Insert(float time, Tweener tween)
        {
            HOTween.tweens.Remove(tween);
            items.Add(new KeyValuePair<float, Tweener>(time, tween));
            duration = Math.Max(duration, time + tween.TotalDuration);
            return duration;
        }

        public void Play()
        {
            HOTween.EnsureRunner();
            if (!HOTween.sequences.Contains(this)) HOTween.sequences.Add(this);
        }

        internal bool Advance(float dt)
        {
            if (isComplete) return false;
            float before = elapsed;
            elapsed += dt;
            foreach (var item in items)
                if (elapsed > item.Key) item.Value.Advance(elapsed - Math.Max(before, item.Key));
            if (elapsed < duration) return true;
            Complete();
            return false;
        }

        public void Complete()
        {
            if (isComplete) return;
            isComplete = true;
            HOTween.sequences.Remove(this);
            foreach (var item in items) item.Value.Complete();
            parms.onComplete?.Invoke();
        }

        public void Kill()
        {
            isComplete = true;
            HOTween.sequences.Remove(this);
            foreach (var item in items) item.Value.Kill();
        }
    }
}

namespace Holoville.HOTween.Core
{
    public class TweenEvent
    {
        public readonly object tween;
        public readonly object[] parms;

        internal TweenEvent(object tween, object[] parms)
        {
            this.tween = tween;
            this.parms = parms;
        }
    }
}
