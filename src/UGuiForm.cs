/*
 * Sets up and runs the shared behaviour of every uGUI form. On init it makes sure the form has a
 * Canvas with its own sorting, a CanvasGroup and a GraphicRaycaster, stretches the form over its
 * parent, and localizes every Text under it. Each opening fades the form in from alpha 0 to 1 over
 * FadeTime. Close either removes the form at once or fades it out first. OnDepthChanged keeps all
 * nested canvases sorted by the form's place in the UI groups, and the Android Escape key goes to
 * an overridable hook.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityGameFramework.Runtime;

namespace SynoMex
{
    public abstract class UGuiForm : UIFormLogic
    {
        /// <summary>
        /// Sorting orders between neighbouring forms in one group; groups themselves are 10000
        /// orders apart.
        /// </summary>
        public const int DepthFactor = 100;
        private const float FadeTime = 0.3f;

        private Canvas m_CachedCanvas = null;
        private CanvasGroup m_CanvasGroup = null;
        /// <summary>
        /// The root canvas sorting order from the prefab, captured once in OnInit and kept as an
        /// offset in every depth change.
        /// </summary>
        public int OriginalDepth { get; private set; }
        public int Depth => m_CachedCanvas.sortingOrder;

        protected LocalizeFormatHelper m_Helper = null;

        protected UGuiForm()
        {
        }

        /// <summary>
        /// Closes with no fade-out.
        /// </summary>
        public void Close()
        {
            Close(true);
        }

        public void Close(bool ignoreFade)
        {
            // Stops a running fade-in or an earlier fade-out, so two fades never fight over the
            // alpha.
            StopAllCoroutines();

            if (ignoreFade)
            {
                UIExtension.CloseUIForm(GameEntry.UI, this);
            }
            else
            {
                StartCoroutine(CloseCo(FadeTime));
            }
        }

        public int? PlaySound(int soundId)
        {
            return GameEntry.Sound.PlaySound(soundId);
        }

        protected override void OnInit(object userData)
        {
            base.OnInit(userData);

            m_CachedCanvas = gameObject.GetOrAddComponent<Canvas>();
            // Without overrideSorting the canvas would take its sorting from the parent canvas and
            // ignore its own sortingOrder.
            m_CachedCanvas.overrideSorting = true;
            OriginalDepth = m_CachedCanvas.sortingOrder;

            m_CanvasGroup = gameObject.GetOrAddComponent<CanvasGroup>();

            // Anchors from 0 to 1 with zero offset and size delta make the form fill its parent.
            var rt = GetComponent<RectTransform>();
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;
            rt.anchoredPosition = Vector2.zero;
            rt.sizeDelta = Vector2.zero;

            gameObject.GetOrAddComponent<GraphicRaycaster>();

            m_Helper = new LocalizeFormatHelper();

            LocalizeAllTexts();
        }

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);

            // Reset on every opening, because a fade-out can leave the alpha at 0.
            m_CanvasGroup.alpha = 0f;

            StopAllCoroutines();
            StartCoroutine(UIExtension.FadeToAlpha(m_CanvasGroup, 1f, FadeTime));
        }

        protected override void OnClose(object userData)
        {
            base.OnClose(userData);
        }

        protected override void OnPause()
        {
            base.OnPause();
        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        protected override void OnCover()
        {
            base.OnCover();
        }

        protected override void OnReveal()
        {
            base.OnReveal();
        }

        protected override void OnRefocus(object userData)
        {
            base.OnRefocus(userData);
        }

        protected override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
            // GetKeyDown is true only on the frame the key goes down, so a held key calls the
            // handler once.
            if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
            {
                AndroidBackButtonClicked();
            }
        }

        protected override void OnDepthChanged(int uiGroupDepth, int depthInUIGroup)
        {
            int oldDepth = Depth;
            base.OnDepthChanged(uiGroupDepth, depthInUIGroup);
            // Target order is 10000 * group depth + 100 * depth in group + OriginalDepth. With
            // OriginalDepth 5 and a current order of 5, group 1 at depth 2 gives 10200 - 5 + 5 =
            // 10200, so the root becomes 10205. Moving later to depth 3 gives a delta of 100.
            int deltaDepth = 10000 * uiGroupDepth + DepthFactor * depthInUIGroup - oldDepth +
                             OriginalDepth;
            // Shifting every canvas, inactive ones included, by the same delta keeps nested
            // canvases in their order relative to the root.
            Canvas[] canvases = GetComponentsInChildren<Canvas>(true);
            for (int i = 0; i < canvases.Length; i++)
            {
                canvases[i].sortingOrder += deltaDepth;
            }
        }

        private IEnumerator CloseCo(float duration)
        {
            // Waits for the whole fade before closing.
            yield return UIExtension.FadeToAlpha(m_CanvasGroup, 0f, duration);
            UIExtension.CloseUIForm(GameEntry.UI, this);
        }

        protected virtual void LocalizeAllTexts()
        {
            // Inactive texts are included too; this runs once in OnInit, so text set later must be
            // localized by whoever sets it.
            Text[] texts = GetComponentsInChildren<Text>(true);

            m_Helper.LocalizedTexts(texts);
        }

        /// <summary>
        /// Empty by default; a form that should react to the Android back key overrides this.
        /// </summary>
        protected virtual void AndroidBackButtonClicked()
        {
            
        }
    }
}
