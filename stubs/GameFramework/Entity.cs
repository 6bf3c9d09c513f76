// Stand-in for GameFramework.Entity and UnityGameFramework.Runtime's EntityComponent, Entity, EntityLogic (not the library): entities shown from prefabs, grouped, attached, pooled when hidden.
using System;
using System.Collections.Generic;
using GameFramework;
using GameFramework.Entity;
using GameFramework.Resource;
using UnityEngine;

namespace GameFramework.Entity
{
    public interface IEntityGroup
    {
        string Name { get; }
    }
}

namespace UnityGameFramework.Runtime
{
    public sealed class EntityGroup : IEntityGroup
    {
        internal readonly List<Entity> Entities = new List<Entity>();
        internal InstancePool Pool;
        internal Transform Root;

        public string Name { get; internal set; }
        public int EntityCount => Entities.Count;
    }

    /// <summary>The entity on an instance: its id, asset, group and logic; parent and children while attached.</summary>
    public sealed class Entity : MonoBehaviour
    {
        internal Entity Parent;
        internal readonly List<Entity> Children = new List<Entity>();
        internal bool Hidden;

        public int Id { get; internal set; }
        public string EntityAssetName { get; internal set; }
        public EntityGroup EntityGroup { get; internal set; }
        public EntityLogic Logic { get; internal set; }
    }

    public abstract class EntityLogic : MonoBehaviour
    {
        private bool m_Visible;
        private Transform m_OriginalTransform;

        public Entity Entity { get; private set; }
        public string Name { get => gameObject.name; set => gameObject.name = value; }
        public bool Available { get; private set; }
        public Transform CachedTransform { get; private set; }

        /// <summary>Shows or hides the object (SetActive); only while the entity is shown.</summary>
        public bool Visible
        {
            get => Available && m_Visible;
            set
            {
                if (!Available) { Log.Warning("Entity '{0}' is not available.", Name); return; }
                if (m_Visible == value) return;
                m_Visible = value;
                gameObject.SetActive(value);
            }
        }

        protected internal virtual void OnInit(object userData)
        {
            if (CachedTransform == null) CachedTransform = transform;
            Entity = GetComponent<Entity>();
            m_OriginalTransform = CachedTransform.parent;
        }

        protected internal virtual void OnShow(object userData)
        {
            Available = true;
            Visible = true;
        }

        protected internal virtual void OnHide(object userData)
        {
            Visible = false;
            Available = false;
        }

        protected internal virtual void OnAttached(EntityLogic childEntity, Transform parentTransform, object userData) { }
        protected internal virtual void OnDetached(EntityLogic childEntity, object userData) { }

        protected internal virtual void OnAttachTo(EntityLogic parentEntity, Transform parentTransform, object userData)
        {
            CachedTransform.SetParent(parentTransform);
        }

        protected internal virtual void OnDetachFrom(EntityLogic parentEntity, object userData)
        {
            CachedTransform.SetParent(m_OriginalTransform);
        }

        protected internal virtual void OnUpdate(float elapseSeconds, float realElapseSeconds) { }
    }

    /// <summary>
    /// ShowEntity loads the prefab through ResourceComponent (answer on the next frame), or takes a hidden instance of
    /// the same asset from the group's pool at once; the logic type is taken from the prefab or added. Groups are made
    /// on first use under InstanceRoot (a child "Entity Instances" if the scene sets none).
    /// </summary>
    public sealed class EntityComponent : GameFrameworkComponent
    {
        public Transform InstanceRoot;

        private readonly Dictionary<string, EntityGroup> m_Groups = new Dictionary<string, EntityGroup>();
        private readonly Dictionary<int, Entity> m_Entities = new Dictionary<int, Entity>();
        private readonly Dictionary<int, int> m_Loading = new Dictionary<int, int>();
        private readonly HashSet<int> m_ReleaseOnLoad = new HashSet<int>();
        private readonly Queue<Entity> m_Recycle = new Queue<Entity>();
        private int m_Serial;

        public bool HasEntityGroup(string entityGroupName) => m_Groups.ContainsKey(entityGroupName);

        /// <summary>
        /// Takes only the name: the group's pool gets none of the auto-release interval, capacity,
        /// expire time or priority settings that UnityGameFramework's AddEntityGroup requires.
        /// </summary>
        public bool AddEntityGroup(string entityGroupName)
        {
            if (HasEntityGroup(entityGroupName)) return false;
            if (InstanceRoot == null)
            {
                InstanceRoot = new GameObject("Entity Instances").transform;
                InstanceRoot.SetParent(transform);
            }
            var root = new GameObject("Entity Group - " + entityGroupName).transform;
            root.SetParent(InstanceRoot);
            m_Groups.Add(entityGroupName, new EntityGroup
            {
                Name = entityGroupName, Root = root, Pool = new InstancePool("Entity Instance Pool (" + entityGroupName + ")"),
            });
            return true;
        }

        public bool HasEntity(int entityId) => m_Entities.ContainsKey(entityId);

        public Entity GetEntity(int entityId) => m_Entities.TryGetValue(entityId, out var e) ? e : null;

        public Entity[] GetAllLoadedEntities() => new List<Entity>(m_Entities.Values).ToArray();

        public bool IsLoadingEntity(int entityId) => m_Loading.ContainsKey(entityId);

        public bool IsValidEntity(Entity entity) => entity != null && HasEntity(entity.Id);

        public void ShowEntity(int entityId, Type entityLogicType, string entityAssetName, string entityGroupName, int priority, object userData)
        {
            if (entityLogicType == null) throw new GameFrameworkException("Entity type is invalid.");
            if (HasEntity(entityId)) throw new GameFrameworkException(string.Format("Entity id '{0}' is already exist.", entityId));
            if (IsLoadingEntity(entityId)) throw new GameFrameworkException(string.Format("Entity '{0}' is already being loaded.", entityId));
            // A missing group is created here on first use, unlike GameFramework, whose ShowEntity
            // throws when the named entity group does not exist.
            AddEntityGroup(entityGroupName);
            EntityGroup group = m_Groups[entityGroupName];
            GameObject instance = group.Pool.Spawn(entityAssetName);
            if (instance != null)
            {
                InternalShowEntity(entityId, entityLogicType, entityAssetName, group, instance, userData);
                return;
            }
            int serial = ++m_Serial;
            m_Loading[entityId] = serial;
            GameEntry.GetComponent<ResourceComponent>().LoadAsset(entityAssetName, typeof(GameObject), priority, new LoadAssetCallbacks(
                (assetName, asset, duration, u) =>
                {
                    if (m_ReleaseOnLoad.Remove(serial)) return;
                    m_Loading.Remove(entityId);
                    InternalShowEntity(entityId, entityLogicType, entityAssetName, group, Instantiate((GameObject)asset), userData);
                },
                (assetName, status, error, u) =>
                {
                    if (m_ReleaseOnLoad.Remove(serial)) return;
                    m_Loading.Remove(entityId);
                    Log.Error("Show entity failure, asset name '{0}', error message '{1}'.", assetName, error);
                }));
        }

        private void InternalShowEntity(int entityId, Type logicType, string assetName, EntityGroup group, GameObject instance, object userData)
        {
            instance.transform.SetParent(group.Root);
            Entity entity = instance.GetComponent<Entity>();
            if (entity == null) entity = instance.AddComponent<Entity>();
            entity.Id = entityId;
            entity.EntityAssetName = assetName;
            entity.EntityGroup = group;
            entity.Hidden = false;
            bool isNewLogic = false;
            if (entity.Logic != null && entity.Logic.GetType() != logicType)
            {
                Destroy(entity.Logic);
                entity.Logic = null;
            }
            if (entity.Logic == null)
            {
                Component logic = instance.GetComponent(logicType);
                entity.Logic = (EntityLogic)(logic != null ? logic : instance.AddComponent(logicType));
                isNewLogic = true;
            }
            entity.Logic.enabled = true;
            m_Entities.Add(entityId, entity);
            group.Entities.Add(entity);
            if (isNewLogic) entity.Logic.OnInit(userData);
            entity.Logic.OnShow(userData);
        }

        public void HideEntity(int entityId, object userData = null)
        {
            if (m_Loading.TryGetValue(entityId, out int serial))
            {
                m_ReleaseOnLoad.Add(serial);
                m_Loading.Remove(entityId);
                return;
            }
            Entity entity = GetEntity(entityId) ?? throw new GameFrameworkException(string.Format("Can not find entity '{0}'.", entityId));
            InternalHideEntity(entity, userData);
        }

        // Children are hidden first, then the entity is detached from its parent and hidden.
        private void InternalHideEntity(Entity entity, object userData)
        {
            while (entity.Children.Count > 0) HideEntity(entity.Children[0].Id, userData);
            if (entity.Hidden) return;
            DetachEntity(entity.Id, userData);
            entity.Hidden = true;
            entity.Logic.OnHide(userData);
            entity.EntityGroup.Entities.Remove(entity);
            m_Entities.Remove(entity.Id);
            m_Recycle.Enqueue(entity);
        }

        /// <summary>Calls the parent's OnAttached, then the child's OnAttachTo (which parents its transform).</summary>
        public void AttachEntity(int childEntityId, int parentEntityId, string parentTransformPath = null, object userData = null)
        {
            if (childEntityId == parentEntityId) throw new GameFrameworkException(string.Format("Can not attach entity when child entity id equals to parent entity id '{0}'.", parentEntityId));
            Entity child = GetEntity(childEntityId) ?? throw new GameFrameworkException(string.Format("Can not find child entity '{0}'.", childEntityId));
            Entity parent = GetEntity(parentEntityId) ?? throw new GameFrameworkException(string.Format("Can not find parent entity '{0}'.", parentEntityId));
            if (child.Hidden || parent.Hidden) throw new GameFrameworkException("Can not attach a hidden entity.");
            DetachEntity(childEntityId, userData);
            Transform parentTransform = parent.Logic.transform;
            Transform found = parentTransformPath != null ? parentTransform.Find(parentTransformPath) : null;
            if (found != null) parentTransform = found;
            child.Parent = parent;
            parent.Children.Add(child);
            parent.Logic.OnAttached(child.Logic, parentTransform, userData);
            child.Logic.OnAttachTo(parent.Logic, parentTransform, userData);
        }

        /// <summary>Harmless when the entity has no parent.</summary>
        public void DetachEntity(int childEntityId, object userData = null)
        {
            Entity child = GetEntity(childEntityId) ?? throw new GameFrameworkException(string.Format("Can not find child entity '{0}'.", childEntityId));
            Entity parent = child.Parent;
            if (parent == null) return;
            child.Parent = null;
            parent.Children.Remove(child);
            parent.Logic.OnDetached(child.Logic, userData);
            child.Logic.OnDetachFrom(parent.Logic, userData);
        }

        private void Update()
        {
            while (m_Recycle.Count > 0)
            {
                Entity entity = m_Recycle.Dequeue();
                if (entity == null) continue;
                entity.Logic.enabled = false;
                entity.EntityGroup.Pool.Unspawn(entity.EntityAssetName, entity.gameObject);
            }
            foreach (EntityGroup group in m_Groups.Values)
                foreach (Entity entity in group.Entities.ToArray())
                    if (!entity.Hidden && entity != null) entity.Logic.OnUpdate(Time.deltaTime, Time.unscaledDeltaTime);
        }
    }
}
