// Stand-in for GameFramework.UI and UnityGameFramework.Runtime's UIComponent, UIForm, UIFormLogic (not the library): forms opened from prefabs into UI groups with depths, closed ones kept in the "UI Instance Pool".
using System;
using System.Collections.Generic;
using System.Linq;
using GameFramework;
using GameFramework.Resource;
using GameFramework.UI;
using UnityEngine;

namespace GameFramework.UI
{
    public interface IUIGroup
    {
        string Name { get; }
        int Depth { get; set; }
    }
}

namespace UnityGameFramework.Runtime
{
    /// <summary>A UI group: its forms, the top one first; Refresh hands out depths and covers/pauses the forms below.</summary>
    public sealed class UIGroup : IUIGroup
    {
        internal readonly List<UIForm> Forms = new List<UIForm>();
        internal Transform Root;
        private int m_Depth;

        public string Name { get; internal set; }
        public int UIFormCount => Forms.Count;

        public int Depth
        {
            get => m_Depth;
            set { m_Depth = value; Refresh(); }
        }

        internal void Remove(UIForm form)
        {
            if (!Forms.Contains(form)) throw new GameFrameworkException(string.Format("Can not find UI form info for serial id '{0}', UI form asset name is '{1}'.", form.SerialId, form.UIFormAssetName));
            if (!form.Covered) { form.Covered = true; form.Logic.OnCover(); }
            if (!form.Paused) { form.Paused = true; form.Logic.OnPause(); }
            Forms.Remove(form);
        }

        internal void Refresh()
        {
            // pause starts false because this group has no Pause flag; the library's group has
            // one, and while it is set every form in the group is covered and paused.
            bool pause = false, cover = false;
            int depth = Forms.Count;
            foreach (UIForm form in Forms.ToArray())
            {
                form.DepthInUIGroup = depth;
                form.Logic.OnDepthChanged(Depth, depth--);
                if (pause)
                {
                    if (!form.Covered) { form.Covered = true; form.Logic.OnCover(); }
                    if (!form.Paused) { form.Paused = true; form.Logic.OnPause(); }
                    continue;
                }
                if (form.Paused) { form.Paused = false; form.Logic.OnResume(); }
                if (form.PauseCoveredUIForm) pause = true;
                if (cover)
                {
                    if (!form.Covered) { form.Covered = true; form.Logic.OnCover(); }
                }
                else
                {
                    if (form.Covered) { form.Covered = false; form.Logic.OnReveal(); }
                    cover = true;
                }
            }
        }
    }

    /// <summary>The form on an instance: serial id, asset, group and logic.</summary>
    public sealed class UIForm : MonoBehaviour
    {
        internal bool Covered, Paused;

        public int SerialId { get; internal set; }
        public string UIFormAssetName { get; internal set; }
        public UIGroup UIGroup { get; internal set; }
        public int DepthInUIGroup { get; internal set; }
        public bool PauseCoveredUIForm { get; internal set; }
        public UIFormLogic Logic { get; internal set; }
    }

    public abstract class UIFormLogic : MonoBehaviour
    {
        private bool m_Visible;

        public UIForm UIForm { get; private set; }
        public string Name { get => gameObject.name; set => gameObject.name = value; }
        public bool Available { get; private set; }
        public Transform CachedTransform { get; private set; }

        /// <summary>Shows or hides the form's object (SetActive); only while the form is open.</summary>
        public bool Visible
        {
            get => Available && m_Visible;
            set
            {
                if (!Available) { Log.Warning("UI form '{0}' is not available.", Name); return; }
                if (m_Visible == value) return;
                m_Visible = value;
                gameObject.SetActive(value);
            }
        }

        protected internal virtual void OnInit(object userData)
        {
            if (CachedTransform == null) CachedTransform = transform;
            UIForm = GetComponent<UIForm>();
        }

        protected internal virtual void OnOpen(object userData)
        {
            Available = true;
            Visible = true;
        }

        /// <summary>
        /// This only hides the form and marks it unavailable; the library's OnClose also puts back
        /// the layer the object had when OnInit ran.
        /// </summary>
        protected internal virtual void OnClose(object userData)
        {
            Visible = false;
            Available = false;
        }

        protected internal virtual void OnPause() { Visible = false; }
        protected internal virtual void OnResume() { Visible = true; }
        protected internal virtual void OnCover() { }
        protected internal virtual void OnReveal() { }
        protected internal virtual void OnRefocus(object userData) { }
        protected internal virtual void OnUpdate(float elapseSeconds, float realElapseSeconds) { }
        protected internal virtual void OnDepthChanged(int uiGroupDepth, int depthInUIGroup) { }
    }

    /// <summary>
    /// OpenUIForm returns the serial id (0, 1, ...) at once; the form prefab loads through ResourceComponent (answer on
    /// the next frame) unless a closed instance of the same asset waits in the pool, which opens at once.
    /// Groups are made on first use with depth 0 (or by AddUIGroup) under InstanceRoot (a child "UI Form Instances"
    /// if the scene sets none). OnInit runs once per instance, OnOpen each time.
    /// </summary>
    public sealed class UIComponent : GameFrameworkComponent
    {
        public Transform InstanceRoot;

        private readonly Dictionary<string, UIGroup> m_Groups = new Dictionary<string, UIGroup>();
        private readonly Dictionary<int, string> m_Loading = new Dictionary<int, string>();
        private readonly HashSet<int> m_ReleaseOnLoad = new HashSet<int>();
        private readonly Queue<UIForm> m_Recycle = new Queue<UIForm>();
        private InstancePool m_Pool;
        private int m_Serial;

        /// <summary>
        /// Instances stay here until ReleaseAllUnused; the library's instance pool also frees
        /// unused ones by itself once they pass its capacity or expire time.
        /// </summary>
        private InstancePool Pool => m_Pool ??= new InstancePool("UI Instance Pool");

        public bool HasUIGroup(string uiGroupName) => m_Groups.ContainsKey(uiGroupName);

        public UIGroup GetUIGroup(string uiGroupName) => m_Groups.TryGetValue(uiGroupName, out var g) ? g : null;

        public bool AddUIGroup(string uiGroupName, int depth = 0)
        {
            if (HasUIGroup(uiGroupName)) return false;
            if (InstanceRoot == null)
            {
                InstanceRoot = new GameObject("UI Form Instances").transform;
                InstanceRoot.SetParent(transform);
            }
            var root = new GameObject("UI Group - " + uiGroupName).transform;
            root.SetParent(InstanceRoot, false);
            m_Groups.Add(uiGroupName, new UIGroup { Name = uiGroupName, Root = root, Depth = depth });
            return true;
        }

        private IEnumerable<UIForm> AllForms => m_Groups.Values.OrderByDescending(g => g.Depth).SelectMany(g => g.Forms);

        /// <summary>Every open form, the topmost group first and in each group the top form first.</summary>
        public UIForm[] GetAllLoadedUIForms() => AllForms.ToArray();

        public UIForm GetUIForm(int serialId) => AllForms.FirstOrDefault(f => f.SerialId == serialId);
        public UIForm GetUIForm(string uiFormAssetName) => AllForms.FirstOrDefault(f => f.UIFormAssetName == uiFormAssetName);
        public bool HasUIForm(int serialId) => GetUIForm(serialId) != null;
        public bool HasUIForm(string uiFormAssetName) => GetUIForm(uiFormAssetName) != null;
        public bool IsLoadingUIForm(int serialId) => m_Loading.ContainsKey(serialId);
        public bool IsLoadingUIForm(string uiFormAssetName) => m_Loading.ContainsValue(uiFormAssetName);

        public int OpenUIForm(string uiFormAssetName, string uiGroupName, int priority = 0, bool pauseCoveredUIForm = false, object userData = null)
        {
            if (string.IsNullOrEmpty(uiFormAssetName)) throw new GameFrameworkException("UI form asset name is invalid.");
            // A group not yet added is made here with depth 0; the library throws when the group
            // does not exist.
            AddUIGroup(uiGroupName);
            UIGroup group = m_Groups[uiGroupName];
            int serialId = m_Serial++;
            GameObject instance = Pool.Spawn(uiFormAssetName);
            if (instance != null)
            {
                InternalOpenUIForm(serialId, uiFormAssetName, group, instance, pauseCoveredUIForm, false, userData);
                return serialId;
            }
            m_Loading.Add(serialId, uiFormAssetName);
            GameEntry.GetComponent<ResourceComponent>().LoadAsset(uiFormAssetName, typeof(GameObject), priority, new LoadAssetCallbacks(
                (assetName, asset, duration, u) =>
                {
                    if (m_ReleaseOnLoad.Remove(serialId)) return;
                    m_Loading.Remove(serialId);
                    InternalOpenUIForm(serialId, uiFormAssetName, group, Instantiate((GameObject)asset), pauseCoveredUIForm, true, userData);
                },
                (assetName, status, error, u) =>
                {
                    if (m_ReleaseOnLoad.Remove(serialId)) return;
                    m_Loading.Remove(serialId);
                    // A failed load is only logged; the library's UIComponent fires an
                    // OpenUIFormFailure event for it.
                    Log.Error("Open UI form failure, asset name '{0}', error message '{1}'.", assetName, error);
                }));
            return serialId;
        }

        private void InternalOpenUIForm(int serialId, string assetName, UIGroup group, GameObject instance, bool pauseCoveredUIForm, bool isNewInstance, object userData)
        {
            instance.transform.SetParent(group.Root, false);
            UIForm form = instance.GetComponent<UIForm>();
            if (form == null) form = instance.AddComponent<UIForm>();
            form.SerialId = serialId;
            form.UIFormAssetName = assetName;
            form.UIGroup = group;
            form.DepthInUIGroup = 0;
            form.PauseCoveredUIForm = pauseCoveredUIForm;
            if (isNewInstance)
            {
                form.Logic = instance.GetComponent<UIFormLogic>();
                if (form.Logic == null) throw new GameFrameworkException(string.Format("UI form '{0}' can not get UI form logic.", assetName));
                form.Logic.OnInit(userData);
            }
            form.Covered = form.Paused = true;
            group.Forms.Insert(0, form);
            // No OpenUIFormSuccess event is fired on EventComponent after opening, and none is
            // fired for closing either, unlike the library, so code waiting for those events never
            // hears of them.
            form.Logic.OnOpen(userData);
            group.Refresh();
        }

        public void CloseUIForm(int serialId, object userData = null)
        {
            if (IsLoadingUIForm(serialId))
            {
                m_ReleaseOnLoad.Add(serialId);
                m_Loading.Remove(serialId);
                return;
            }
            UIForm form = GetUIForm(serialId);
            if (form == null) throw new GameFrameworkException(string.Format("Can not find UI form '{0}'.", serialId));
            CloseUIForm(form, userData);
        }

        /// <summary>Covers and pauses the form, calls OnClose, and keeps the instance in the pool from the next Update.</summary>
        public void CloseUIForm(UIForm uiForm, object userData = null)
        {
            if (uiForm == null || uiForm.UIGroup == null) throw new GameFrameworkException("UI form is invalid.");
            UIGroup group = uiForm.UIGroup;
            group.Remove(uiForm);
            uiForm.Logic.OnClose(userData);
            group.Refresh();
            m_Recycle.Enqueue(uiForm);
        }

        private void Update()
        {
            while (m_Recycle.Count > 0)
            {
                UIForm form = m_Recycle.Dequeue();
                // The logic gets no OnRecycle call before the instance is pooled, whereas the
                // library calls OnRecycle on each form it recycles.
                if (form != null) Pool.Unspawn(form.UIFormAssetName, form.gameObject);
            }
            foreach (UIGroup group in m_Groups.Values.ToArray())
            {
                foreach (UIForm form in group.Forms.ToArray())
                {
                    if (form.Paused) break;
                    if (form != null) form.Logic.OnUpdate(Time.deltaTime, Time.unscaledDeltaTime);
                }
            }
        }
    }
}
