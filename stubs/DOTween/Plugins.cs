// Stand-in for DOTween's plugins, eases and the namespaces the game imports (not the library): how a value of each type is interpolated, and the ease curves (approximated).
using System;
using UnityEngine;

namespace DG
{
    /// <summary>Only makes the namespace <c>DG</c> exist (GameBackground.cs imports it).</summary>
    public static class DGNamespace { }
}

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions { }
    public struct VectorOptions { }
    public struct ColorOptions { }
}

namespace DG.Tweening.Plugins.Core
{
    /// <summary>Interpolates values of one type for TweenerCore.</summary>
    public abstract class ABSTweenPlugin<T1, T2, TPlugOptions> where TPlugOptions : struct
    {
        /// <summary>from + (to - from) * t, t not clamped (overshooting eases, incremental loops).</summary>
        public abstract T2 Evaluate(T2 from, T2 to, float t);
        public abstract T2 Add(T2 a, T2 b);
    }
}

namespace DG.Tweening.Plugins.Core.PathCore
{
    /// <summary>Only makes the namespace exist (GameBackground.cs imports it); path tweens are not used.</summary>
    public struct ControlPoint { }
}

namespace DG.Tweening.CustomPlugins
{
    /// <summary>Only makes the namespace exist (GameBackground.cs imports it).</summary>
    public class PureQuaternionPlugin { }
}

namespace DG.Tweening.Plugins
{
    using DG.Tweening.Plugins.Core;
    using DG.Tweening.Plugins.Options;

    public class FloatPlugin : ABSTweenPlugin<float, float, FloatOptions>
    {
        public override float Evaluate(float from, float to, float t) => from + (to - from) * t;
        public override float Add(float a, float b) => a + b;
    }
    public class Vector2Plugin : ABSTweenPlugin<Vector2, Vector2, VectorOptions>
    {
        public override Vector2 Evaluate(Vector2 from, Vector2 to, float t) => from + (to - from) * t;
        public override Vector2 Add(Vector2 a, Vector2 b) => a + b;
    }
    public class Vector3Plugin : ABSTweenPlugin<Vector3, Vector3, VectorOptions>
    {
        public override Vector3 Evaluate(Vector3 from, Vector3 to, float t) => from + (to - from) * t;
        public override Vector3 Add(Vector3 a, Vector3 b) => a + b;
    }
    public class ColorPlugin : ABSTweenPlugin<Color, Color, ColorOptions>
    {
        public override Color Evaluate(Color from, Color to, float t) => from + (to - from) * t;
        public override Color Add(Color a, Color b) => a + b;
    }
}

namespace DG.Tweening.Core.Easing
{
    public static class EaseManager
    {
        /// <summary>Eased position (0..1, may overshoot) at time t (0..1). In/Out/InOut of each family; Flash eases are linear.</summary>
        public static float Evaluate(Ease ease, float t)
        {
            string n = ease.ToString();
            if (ease == Ease.Unset) n = "OutQuad";
            if (n.StartsWith("InOut")) return t < 0.5f ? In(n.Substring(5), t * 2) / 2 : 1 - In(n.Substring(5), 2 - t * 2) / 2;
            if (n.StartsWith("In")) return In(n.Substring(2), t);
            if (n.StartsWith("Out")) return 1 - In(n.Substring(3), 1 - t);
            return t;
        }

        static float In(string family, float t)
        {
            switch (family)
            {
                case "Sine": return 1 - (float)Math.Cos(t * Math.PI / 2);
                case "Quad": return t * t;
                case "Cubic": return t * t * t;
                case "Quart": return t * t * t * t;
                case "Quint": return t * t * t * t * t;
                case "Expo": return t <= 0 ? 0 : (float)Math.Pow(2, 10 * (t - 1));
                case "Circ": return 1 - (float)Math.Sqrt(Math.Max(0, 1 - t * t));
                case "Back": return t * t * (2.70158f * t - 1.70158f);
                case "Elastic": return t <= 0 || t >= 1 ? t : -(float)(Math.Pow(2, 10 * (t - 1)) * Math.Sin((t - 1.075) * 2 * Math.PI / 0.3));
                case "Bounce": return 1 - BounceOut(1 - t);
                default: return t;
            }
        }

        static float BounceOut(float t)
        {
            if (t < 1 / 2.75f) return 7.5625f * t * t;
            if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
            if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
            t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
        }
    }
}
