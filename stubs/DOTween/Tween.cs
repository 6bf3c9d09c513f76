// Stand-in for DOTween's DG.Tweening core (not the library): tweens that advance on the Unity stand-in's frame loop (Host.AfterCoroutines) and call their callbacks only when they really start, play, update, complete or die.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using DG.Tweening.Plugins.Core;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum LoopType { Restart, Yoyo, Incremental }

    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce, Flash, InFlash, OutFlash, InOutFlash
    }

    /// <summary>A running tween. Play/Pause/Restart/Rewind/Complete/Kill as in DOTween; setting a callback (OnComplete...) replaces the previous one.</summary>
    public abstract class Tween
    {
        public TweenCallback onPlay, onStart, onUpdate, onComplete, onKill;
        public object id, target;
        internal float duration, delay;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool autoKill = true, isRelative, isIndependentUpdate;
        internal DOTweenAnimation owner;              // the component whose UnityEvents also fire
        internal bool active = true, playing, complete, inited, startFired, playPending;
        internal float position, delayLeft;

        /// <summary>
        /// Creating a tween only registers it and never starts it: unlike DOTween, where new tweens
        /// play automatically by default, a tween made through DOTween.To here stays still until
        /// Play is called, which the DOMove shortcut does itself.
        /// </summary>
        protected Tween() { DOTween.Register(this); }

        internal abstract void Init();                // captures the start value (first start, or at once for From)
        internal abstract void Apply(int loop, float t);

        public void Play()
        {
            if (!active || complete || playing) return;
            playing = true; playPending = true;
            DOTween.Register(this);
        }
        public void Pause() { playing = false; }
        public void Restart(bool includeDelay = true) { Rewind(includeDelay); Play(); }
        public void Rewind(bool includeDelay = true)
        {
            if (!active) return;
            if (inited) Apply(0, 0);
            position = 0; delayLeft = includeDelay ? delay : 0;
            playing = false; complete = false;
        }
        public void Complete()
        {
            if (!active || complete) return;
            if (!inited) { Init(); inited = true; }
            Finish();
        }
        public void Kill(bool complete = false)
        {
            if (!active) return;
            if (complete) Complete();
            if (!active) return;
            DOTween.Safe(onKill);
            active = false; playing = false;
        }
        public bool IsPlaying() => active && playing;
        public bool IsActive() => active;

        internal void Advance(float dt)
        {
            if (!playing) return;
            if (delayLeft > 0) { delayLeft -= dt; if (delayLeft > 0) return; dt = -delayLeft; delayLeft = 0; }
            if (!inited) { Init(); inited = true; }
            if (!startFired) { startFired = true; DOTween.Safe(onStart); DOTween.Fire(owner?.onStart); }
            if (playPending) { playPending = false; DOTween.Safe(onPlay); DOTween.Fire(owner?.onPlay); }
            if (!active || !playing) return;
            position += dt;
            if (loops >= 0 && (duration <= 0 || position >= duration * loops)) { Finish(); return; }
            if (duration <= 0) return;
            int loop = (int)(position / duration);
            Apply(loop, position / duration - loop);
            DOTween.Safe(onUpdate);
        }

        void Finish()
        {
            Apply(Math.Max(loops, 1) - 1, 1);
            playing = false; complete = true;
            DOTween.Safe(onUpdate);
            DOTween.Safe(onComplete);
            DOTween.Fire(owner?.onComplete);
            if (autoKill) Kill();
        }
    }

    public abstract class Tweener : Tween
    {
        internal bool isFrom;
    }

    /// <summary>Tween settings and callbacks, chained as in DOTween.</summary>
    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween { t.onPlay = action; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { t.onKill = action; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = t.delayLeft = delay; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKill = true) where T : Tween { t.autoKill = autoKill; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.isIndependentUpdate = isIndependentUpdate; return t; }
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { t.isRelative = isRelative; return t; }
        /// <summary>Plays from the end value back to the current one: the target jumps to the end value at once.</summary>
        public static T From<T>(this T t) where T : Tweener { t.isFrom = true; t.Init(); t.inited = true; return t; }
    }

    public static class DOTween
    {
        static readonly List<Tween> s_Tweens = new List<Tween>();

        internal static void Register(Tween t)
        {
            if (!s_Tweens.Contains(t)) s_Tweens.Add(t);
            Host.AfterCoroutines -= Update;           // Host.Reset clears the event: join again, once
            Host.AfterCoroutines += Update;
        }

        /// <summary>Kills the tweens whose target or id is the given object (a GameObject also matches its components' tweens).</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (var t in s_Tweens.ToArray())
                if (t.active && (Equals(t.target, targetOrId) || Equals(t.id, targetOrId)
                    || targetOrId is GameObject go && t.target is Component c && !(c == null) && c.gameObject == go))
                { t.Kill(complete); n++; }
            return n;
        }

        /// <summary>Creates a tween of any value through a plugin (the DOTweenAnimation component builds its tweens with it).</summary>
        internal static TweenerCore<T, T, TOpt> To<T, TOpt>(ABSTweenPlugin<T, T, TOpt> plugin, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, object target) where TOpt : struct
            => new TweenerCore<T, T, TOpt>(plugin, getter, setter, endValue, duration, target);

        static void Update()
        {
            foreach (var t in s_Tweens.ToArray())
            {
                if (t.active && t.target is UnityEngine.Object o && o == null) t.active = false;   // target destroyed: dies silently
                if (!t.active) { s_Tweens.Remove(t); continue; }
                try { t.Advance(t.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal static void Safe(TweenCallback cb) { if (cb != null) try { cb(); } catch (Exception e) { Debug.LogException(e); } }
        internal static void Fire(UnityEngine.Events.UnityEvent ev) { if (ev != null) try { ev.Invoke(); } catch (Exception e) { Debug.LogException(e); } }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);

    /// <summary>A tween of one value. <c>endValue</c> holds the configured end until the tween starts, then the absolute end (relative and From resolved).</summary>
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        public T2 startValue, endValue;
        readonly ABSTweenPlugin<T1, T2, TPlugOptions> plugin;
        readonly DOGetter<T2> getter;
        readonly DOSetter<T2> setter;

        internal TweenerCore(ABSTweenPlugin<T1, T2, TPlugOptions> plugin, DOGetter<T2> getter, DOSetter<T2> setter, T2 endValue, float duration, object target)
        {
            this.plugin = plugin; this.getter = getter; this.setter = setter;
            this.endValue = endValue; this.duration = duration; this.target = target;
        }

        internal override void Init()
        {
            startValue = getter();
            if (isRelative) endValue = plugin.Add(startValue, endValue);
            if (isFrom) { (startValue, endValue) = (endValue, startValue); setter(startValue); }
        }

        internal override void Apply(int loop, float t)
        {
            if (loopType == LoopType.Yoyo && loop % 2 == 1) t = 1 - t;
            float e = EaseManager.Evaluate(ease, t);
            setter(plugin.Evaluate(startValue, endValue, loopType == LoopType.Incremental ? loop + e : e));
        }
    }
}
