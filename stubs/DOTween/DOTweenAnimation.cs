// Stand-in for DOTween's DOTweenAnimation component (not the library): a tween set up in the prefab, on its own GameObject, played by id.
//
// Choices made for the game's callers (src/):
// - The *ById methods act on every DOTweenAnimation on the SAME GameObject whose id matches (real DOTween acts on
//   the whole scene). Every call site finds the component with that id (or GetComponent on its object) and calls
//   the method on it; a prefab chain (onComplete = @Path DOTweenAnimation.DOPlayById(Shadow_Out)) reaches another
//   object by its path.
// - The tween is made in Start, or earlier on first use of `tween` or a DO... method (code sets OnComplete/OnPlay
//   on it right after Instantiate or while the object is inactive), paused; Start plays it when autoPlay. Start
//   values are taken when it first starts playing (after the delay); a From tween jumps to its from-value when made.
// - onComplete/onStart/onPlay (UnityEvents) fire when the tween really completes/starts/plays, in addition to a
//   callback code sets with tween.OnComplete(...) (which replaces only the previous code callback, as in DOTween).
// - autoKill defaults to true as in DOTween; a killed tween cannot rewind, so set autoKill = false on tweens the
//   game rewinds to show again. When the tween has been killed, the next use of `tween` or of a DO... method
//   makes a fresh one (starting from the target's value then), so a completed tween can be played again.
// - Targets: Move/LocalMove/Rotate/LocalRotate/Scale on the Transform (Scale uses endValueV3, or endValueFloat on
//   all axes when endValueV3 is zero); Color on the Image/Text (Graphic) or SpriteRenderer; Fade on the
//   CanvasGroup, else that color's alpha; UIWidthHeight on RectTransform.sizeDelta (endValueV2); FillAmount on the
//   Image; None is a plain timer (its callbacks still fire).
using DG.Tweening.Core;
using DG.Tweening.Plugins;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DG.Tweening.Core
{
    public enum DOTweenAnimationType { None, Move, LocalMove, Rotate, LocalRotate, Scale, Color, Fade, UIWidthHeight, FillAmount }
}

namespace DG.Tweening
{
    public class DOTweenAnimation : MonoBehaviour
    {
        public string id = "";
        public DOTweenAnimationType animationType;
        public float duration = 1, delay;
        public int loops = 1;
        public LoopType loopType;
        public Ease easeType = Ease.OutQuad;
        public float endValueFloat;
        public Vector3 endValueV3;
        public Vector2 endValueV2;
        public Color endValueColor = new Color(1, 1, 1, 1);
        public bool isRelative, isFrom, isIndependentUpdate;
        public bool autoPlay = true, autoKill = true;
        public UnityEvent onComplete = new UnityEvent(), onStart = new UnityEvent(), onPlay = new UnityEvent();

        Tween m_Tween;
        static readonly FloatPlugin s_Float = new FloatPlugin();
        static readonly Vector2Plugin s_V2 = new Vector2Plugin();
        static readonly Vector3Plugin s_V3 = new Vector3Plugin();
        static readonly ColorPlugin s_Color = new ColorPlugin();

        /// <summary>This component's tween (made now if there is none yet or it was killed).</summary>
        public Tween tween
        {
            get
            {
                if (m_Tween == null || !m_Tween.active || m_Tween.owner != this) m_Tween = CreateTween();
                return m_Tween;
            }
        }

        void Start() { if (autoPlay) tween.Play(); else _ = tween; }

        public void DOPlay() => tween.Play();
        public void DOPlayForward() => tween.Play();
        public void DOPause() => tween.Pause();
        public void DORestart() => tween.Restart();
        public void DORewind() => tween.Rewind();
        public void DOComplete() => tween.Complete();
        public void DOKill() { if (m_Tween != null && m_Tween.owner == this) m_Tween.Kill(); }
        public void DOPlayById(string id) { foreach (var a in GetComponents<DOTweenAnimation>()) if (a.id == id) a.tween.Play(); }
        public void DORestartById(string id) { foreach (var a in GetComponents<DOTweenAnimation>()) if (a.id == id) a.tween.Restart(); }

        Tweener CreateTween()
        {
            Transform tr = transform;
            Tweener t;
            switch (animationType)
            {
                case DOTweenAnimationType.Move: t = DOTween.To(s_V3, () => tr.position, v => tr.position = v, endValueV3, duration, tr); break;
                case DOTweenAnimationType.LocalMove: t = DOTween.To(s_V3, () => tr.localPosition, v => tr.localPosition = v, endValueV3, duration, tr); break;
                case DOTweenAnimationType.Rotate: t = DOTween.To(s_V3, () => tr.eulerAngles, v => tr.eulerAngles = v, endValueV3, duration, tr); break;
                case DOTweenAnimationType.LocalRotate: t = DOTween.To(s_V3, () => tr.localEulerAngles, v => tr.localEulerAngles = v, endValueV3, duration, tr); break;
                case DOTweenAnimationType.Scale:
                    t = DOTween.To(s_V3, () => tr.localScale, v => tr.localScale = v, endValueV3 == Vector3.zero ? Vector3.one * endValueFloat : endValueV3, duration, tr); break;
                case DOTweenAnimationType.Color:
                    {
                        var g = GetComponent<Graphic>(); var sr = GetComponent<SpriteRenderer>();
                        if (g != null) t = DOTween.To(s_Color, () => g.color, v => g.color = v, endValueColor, duration, g);
                        else if (sr != null) t = DOTween.To(s_Color, () => sr.color, v => sr.color = v, endValueColor, duration, sr);
                        else t = Timer();
                        break;
                    }
                case DOTweenAnimationType.Fade:
                    {
                        var cg = GetComponent<CanvasGroup>(); var g = GetComponent<Graphic>(); var sr = GetComponent<SpriteRenderer>();
                        if (cg != null) t = DOTween.To(s_Float, () => cg.alpha, v => cg.alpha = v, endValueFloat, duration, cg);
                        else if (g != null) t = DOTween.To(s_Float, () => g.color.a, v => { var c = g.color; c.a = v; g.color = c; }, endValueFloat, duration, g);
                        else if (sr != null) t = DOTween.To(s_Float, () => sr.color.a, v => { var c = sr.color; c.a = v; sr.color = c; }, endValueFloat, duration, sr);
                        else t = Timer();
                        break;
                    }
                case DOTweenAnimationType.UIWidthHeight:
                    {
                        var rt = GetComponent<RectTransform>();
                        t = rt != null ? DOTween.To(s_V2, () => rt.sizeDelta, v => rt.sizeDelta = v, endValueV2, duration, rt) : Timer();
                        break;
                    }
                case DOTweenAnimationType.FillAmount:
                    {
                        var img = GetComponent<Image>();
                        t = img != null ? DOTween.To(s_Float, () => img.fillAmount, v => img.fillAmount = v, endValueFloat, duration, img) : Timer();
                        break;
                    }
                default: t = Timer(); break;
            }
            t.owner = this;
            t.SetId(id).SetEase(easeType).SetDelay(delay).SetLoops(loops, loopType).SetAutoKill(autoKill)
             .SetUpdate(isIndependentUpdate).SetRelative(isRelative);
            if (isFrom) t.From();
            return t;
        }

        Tweener Timer() { float v = 0; return DOTween.To(s_Float, () => v, x => v = x, 1f, duration, this); }
    }
}
