using UnityEngine;
using UnityGameFramework.Runtime;

namespace SynoMex
{
    /// <summary>
    /// Base of the game's entities. On show it places the object from its EntityData: the position
    /// unless UseNativePosition keeps the prefab's own, then the rotation and scale.
    /// </summary>
    public abstract class Entity : EntityLogic
    {
        [SerializeField]
        private EntityData m_EntityData = null;

        public Entity()
        {
        }

        /// <summary>
        /// The framework entity's id, the one ShowEntity, HideEntity and AttachEntity take.
        /// </summary>
        public int Id
        {
            get
            {
                return Entity.Id;
            }
        }

        protected override void OnInit(object userData)
        {
            base.OnInit(userData);
        }

        protected override void OnShow(object userData)
        {
            base.OnShow(userData);

            m_EntityData = userData as EntityData;
            if (m_EntityData == null)
            {
                Log.Error("Entity data is invalid.");
                return;
            }

            if (!m_EntityData.UseNativePosition)
            {
                transform.position = m_EntityData.Position;
            }

            transform.rotation = m_EntityData.Rotation;
            transform.localScale = m_EntityData.Scale;
        }

        protected override void OnHide(object userData)
        {
            base.OnHide(userData);
        }

        protected override void OnAttached(EntityLogic childEntity, Transform parentTransform, object userData)
        {
            base.OnAttached(childEntity, parentTransform, userData);
        }

        protected override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
        }
    }
}
