// Stand-in for the Unity player loop (not the engine): Host.Step runs one frame in Unity's order; the scene list; Awake/OnEnable/Start/OnDisable/OnDestroy; deferred Destroy.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Host
    {
        /// <summary>The folder holding Assets/ (prefabs and data are read under it).</summary>
        public static string AssetsRoot { get; set; } = Directory.GetCurrentDirectory();
        /// <summary>The folder holding the PlayerPrefs file.</summary>
        public static string SaveFolder { get; set; } = Directory.GetCurrentDirectory();
        /// <summary>Runs each frame after the coroutines, before LateUpdate (the tweens).</summary>
        public static event Action AfterCoroutines;

        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static List<Action> s_Next = new List<Action>();
        static readonly List<(Object obj, float at)> s_Destroy = new List<(Object, float)>();
        static float s_FixedAccum;

        /// <summary>Runs the action at the start of the next frame.</summary>
        public static void NextFrame(Action action) => s_Next.Add(action);
        /// <summary>Holds the key down during the next frame.</summary>
        public static void PressKey(KeyCode key) => Input.s_Pending.Add(key);
        /// <summary>What the player does when the app quits: OnApplicationQuit, then PlayerPrefs saved.</summary>
        public static void Quit()
        {
            // Only OnApplicationQuit runs here, and the objects stay alive afterwards; Unity's
            // player goes on to tear the scene down, calling OnDisable and OnDestroy on the
            // behaviours.
            foreach (var mb in Live()) Messages.Call(mb, "OnApplicationQuit");
            PlayerPrefs.Save();
        }

        /// <summary>Runs one frame of dt seconds (unscaled).</summary>
        public static void Step(float dt)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.unscaledTime += dt;
            Time.realtimeSinceStartup += dt;
            Time.time += Time.deltaTime;
            Input.NewFrame();

            var next = s_Next; s_Next = new List<Action>();
            foreach (var a in next) Messages.Run(a);
            FlushDestroy();

            foreach (var mb in Live())
                if (!mb.m_Started && mb.isActiveAndEnabled && mb.m_Awoken)
                {
                    mb.m_Started = true;
                    var m = Messages.Find(mb.GetType(), "Start");
                    if (m != null && typeof(System.Collections.IEnumerator).IsAssignableFrom(m.ReturnType))
                        Messages.Run(() => mb.StartCoroutine((System.Collections.IEnumerator)m.Invoke(mb, null)));
                    else if (m != null) Messages.Run(() => m.Invoke(mb, null));
                }

            s_FixedAccum += Time.deltaTime;
            // Only the fixed-step backlog is capped here, at a fixed 0.3333 s, so a long step
            // yields at most as many FixedUpdate calls as fit in that span. The frame's
            // Time.deltaTime is left at dt times timeScale. Unity instead caps Time.deltaTime
            // itself at Time.maximumDeltaTime, which is settable and is 0.3333 by default.
            if (s_FixedAccum > 0.3333f) s_FixedAccum = 0.3333f;
            float frameDelta = Time.deltaTime;
            while (Time.fixedDeltaTime > 0 && s_FixedAccum >= Time.fixedDeltaTime)
            {
                s_FixedAccum -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                foreach (var mb in Live()) if (mb.m_Started && mb.isActiveAndEnabled) Messages.Bind(mb).FixedUpdate?.Invoke();
            }
            Time.deltaTime = frameDelta;

            foreach (var mb in Live()) if (mb.m_Started && mb.isActiveAndEnabled) Messages.Bind(mb).Update?.Invoke();
            RunCoroutines(false);
            if (AfterCoroutines != null) Messages.Run(AfterCoroutines);
            foreach (var mb in Live()) if (mb.m_Started && mb.isActiveAndEnabled) Messages.Bind(mb).LateUpdate?.Invoke();
            RunCoroutines(true);
            FlushDestroy();
            s_Objects.RemoveAll(g => g.m_Destroyed);
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        /// <summary>Clears the scene, the queues, the clock, the prefab cache and the PlayerPrefs in memory (for a new game in the same process).</summary>
        public static void Reset()
        {
            foreach (var go in s_Objects.ToArray()) if (!go.m_Destroyed && go.transform.m_Parent == null) DestroyNow(go);
            s_Objects.Clear(); s_Behaviours.Clear(); s_Coroutines.Clear(); s_Next.Clear(); s_Destroy.Clear();
            AfterCoroutines = null;
            s_FixedAccum = 0;
            Time.Reset();
            PrefabLoader.ClearCache();
            PlayerPrefs.Unload();
        }

        internal static void Register(GameObject go) => s_Objects.Add(go);
        internal static void Register(MonoBehaviour mb) => s_Behaviours.Add(mb);
        internal static void AddCoroutine(Coroutine co) => s_Coroutines.Add(co);
        internal static IEnumerable<GameObject> SceneObjects() => s_Objects.Where(g => !g.m_Destroyed).ToArray();
        static MonoBehaviour[] Live() => s_Behaviours.Where(b => !b.m_Destroyed).ToArray();

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in s_Coroutines.ToArray())
                if (!co.m_Done && co.Ready(endOfFrame)) co.Advance();
        }

        internal static void QueueDestroy(Object obj, float delay) => s_Destroy.Add((obj, Time.time + delay));

        static void FlushDestroy()
        {
            if (s_Destroy.Count == 0) return;
            var due = s_Destroy.Where(d => d.at <= Time.time).ToList();
            s_Destroy.RemoveAll(d => d.at <= Time.time);
            foreach (var d in due) if (!d.obj.m_Destroyed) DestroyNow(d.obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                var all = new List<GameObject>();
                Collect(go, all);
                foreach (var g in all)
                    foreach (var c in g.m_Components.ToArray()) if (c is MonoBehaviour mb && g.m_InScene) EndBehaviour(mb);
                foreach (var g in all)
                {
                    foreach (var c in g.m_Components) c.m_Destroyed = true;
                    g.m_Destroyed = true;
                }
                go.m_Transform.m_Parent?.m_Children.Remove(go.m_Transform);
                go.m_Transform.m_Parent = null;
            }
            else if (obj is Transform) Debug.LogError("Destroying the Transform component is not allowed.");
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb && c.m_GameObject.m_InScene) EndBehaviour(mb);
                c.m_Destroyed = true;
                c.m_GameObject.m_Components.Remove(c);
            }
            else obj.m_Destroyed = true;
        }

        static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (var ch in go.m_Transform.m_Children) Collect(ch.m_GameObject, all);
            if (go.m_Hidden != null) foreach (var h in go.m_Hidden) Collect(h, all);
        }

        static void EndBehaviour(MonoBehaviour mb)
        {
            if (mb.m_Destroyed) return;
            mb.StopAllCoroutines();
            if (mb.m_OnEnableCalled) { mb.m_OnEnableCalled = false; Messages.Call(mb, "OnDisable"); }
            if (mb.m_Awoken) Messages.Call(mb, "OnDestroy");
            mb.StopAllCoroutines();
        }
    }

    /// <summary>Awake/OnEnable/OnDisable as objects are activated, deactivated, reparented or enabled.</summary>
    internal static class Lifecycle
    {
        public static void Sync(GameObject go)
        {
            if (go == null || !go.m_InScene) return;
            foreach (var g in go.Tree(true).ToList())
                foreach (var c in g.m_Components.ToArray())
                    if (c is MonoBehaviour mb) SyncOne(mb);
        }

        public static void SyncOne(MonoBehaviour mb)
        {
            var go = mb.m_GameObject;
            if (go == null || !go.live || mb.m_Destroyed) return;
            if (go.activeInHierarchy)
            {
                if (!mb.m_Awoken) { mb.m_Awoken = true; Messages.Call(mb, "Awake"); }
                if (mb.m_Enabled && !mb.m_OnEnableCalled && go.activeInHierarchy && !mb.m_Destroyed)
                {
                    mb.m_OnEnableCalled = true;
                    Messages.Call(mb, "OnEnable");
                }
            }
            if (mb.m_OnEnableCalled && (!mb.m_Enabled || !go.activeInHierarchy))
            {
                mb.m_OnEnableCalled = false;
                Messages.Call(mb, "OnDisable");
            }
            if (!go.activeInHierarchy) mb.StopAllCoroutines();
        }
    }

    /// <summary>Finds Unity message methods (any access, declared on the type or a base) by reflection, cached per type.</summary>
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> s_Cache = new Dictionary<(Type, string), MethodInfo>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal sealed class Set { public Action Update, LateUpdate, FixedUpdate; }

        public static MethodInfo Find(Type type, string name)
        {
            if (s_Cache.TryGetValue((type, name), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                m = t.GetMethod(name, Flags, null, Type.EmptyTypes, null);
            return s_Cache[(type, name)] = m;
        }

        public static MethodInfo FindWithArg(Type type, string name, object arg)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                foreach (var m in t.GetMethods(Flags))
                {
                    if (m.Name != name) continue;
                    var ps = m.GetParameters();
                    if (ps.Length == 0 || ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg)))
                        return m;
                }
            return null;
        }

        public static Set Bind(MonoBehaviour mb)
        {
            if (mb.m_Messages != null) return mb.m_Messages;
            var s = new Set();
            s.Update = Make(mb, "Update"); s.LateUpdate = Make(mb, "LateUpdate"); s.FixedUpdate = Make(mb, "FixedUpdate");
            return mb.m_Messages = s;
        }

        static Action Make(MonoBehaviour mb, string name)
        {
            var m = Find(mb.GetType(), name);
            if (m == null) return null;
            Action call = m.ReturnType == typeof(void) ? (Action)m.CreateDelegate(typeof(Action), mb) : () => m.Invoke(mb, null);
            return () => { if (!mb.m_Destroyed && mb.isActiveAndEnabled) Run(call); };
        }

        public static void Call(MonoBehaviour mb, string name)
        {
            var m = Find(mb.GetType(), name);
            if (m == null) return;
            if (typeof(System.Collections.IEnumerator).IsAssignableFrom(m.ReturnType))
                Run(() => mb.StartCoroutine((System.Collections.IEnumerator)m.Invoke(mb, null)));
            else Run(() => m.Invoke(mb, null));
        }

        /// <summary>Runs game code; an exception is logged and the frame goes on, as in Unity.</summary>
        public static void Run(Action a)
        {
            try { a(); }
            catch (TargetInvocationException e) when (e.InnerException != null) { Debug.LogException(e.InnerException); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}
