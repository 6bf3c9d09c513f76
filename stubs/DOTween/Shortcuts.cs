// Stand-in for DOTween's shortcut extensions (not the library): the DO... methods the game calls on Unity objects; each tween plays at once, as DOTween's do.
using DG.Tweening.Core;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static readonly Vector3Plugin s_V3 = new Vector3Plugin();

        /// <summary>Moves the transform's world position to endValue (ParMove.cs).</summary>
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            var t = DOTween.To(s_V3, () => target.position, v => target.position = v, endValue, duration, target);
            t.Play();
            return t;
        }
    }
}
