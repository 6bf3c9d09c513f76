// Stand-in for GameFramework.ObjectPool and UnityGameFramework.Runtime.ObjectPoolComponent (not the library): pools of unused GameObject instances kept by asset name.
using System;
using System.Collections.Generic;
using GameFramework.ObjectPool;
using UnityEngine;

namespace GameFramework.ObjectPool
{
    public abstract class ObjectPoolBase
    {
        protected ObjectPoolBase(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public abstract Type ObjectType { get; }
        public string FullName => ObjectType.FullName + "." + Name;
        public abstract void ReleaseAllUnused();
    }
}

namespace UnityGameFramework.Runtime
{
    /// <summary>Unused (closed or hidden) instances by asset name; ReleaseAllUnused destroys them.</summary>
    internal sealed class InstancePool : ObjectPoolBase
    {
        private readonly Dictionary<string, Stack<GameObject>> m_Unused = new Dictionary<string, Stack<GameObject>>();

        public InstancePool(string name) : base(name)
        {
            // The pool is listed only if an ObjectPoolComponent is already registered, so a pool
            // made earlier is never found by GetObjectPool or GetObjectPools; the library's
            // manager lists every pool it makes.
            UnityGameFramework.Runtime.GameEntry.GetComponent<ObjectPoolComponent>()?.Pools.Add(this);
        }

        public override Type ObjectType => typeof(GameObject);

        public GameObject Spawn(string assetName)
        {
            if (!m_Unused.TryGetValue(assetName, out var stack)) return null;
            while (stack.Count > 0)
            {
                GameObject go = stack.Pop();
                if (go != null) return go;
            }
            return null;
        }

        public void Unspawn(string assetName, GameObject instance)
        {
            if (!m_Unused.TryGetValue(assetName, out var stack)) m_Unused[assetName] = stack = new Stack<GameObject>();
            stack.Push(instance);
        }

        public override void ReleaseAllUnused()
        {
            foreach (var stack in m_Unused.Values)
                foreach (GameObject go in stack)
                    if (go != null) UnityEngine.Object.Destroy(go);
            m_Unused.Clear();
        }
    }

    public sealed class ObjectPoolComponent : GameFrameworkComponent
    {
        internal readonly List<ObjectPoolBase> Pools = new List<ObjectPoolBase>();

        public ObjectPoolBase GetObjectPool(Predicate<ObjectPoolBase> condition) => Pools.Find(condition);

        public ObjectPoolBase[] GetObjectPools(Predicate<ObjectPoolBase> condition) => Pools.FindAll(condition).ToArray();
    }
}
