/*
 * Abstract base for the data passed when showing an entity. The constructor fixes the entity id
 * and type id, and position, rotation and scale stay settable. Subclasses add the fields each
 * entity kind needs and pass both ids to this constructor.
 */
using System;
using UnityEngine;

namespace SynoMex
{
    /// <summary>
    /// 实体数据。
    /// </summary>
    [Serializable]
    public abstract class EntityData
    {
        [SerializeField]
        private int m_Id = 0;

        [SerializeField]
        private int m_TypeId = 0;

        /// <summary>
        /// The defaults are origin position, no rotation and unit scale, so data left untouched
        /// describes the neutral transform.
        /// </summary>
        [SerializeField]
        private Vector3 m_Position = Vector3.zero;

        [SerializeField]
        private Quaternion m_Rotation = Quaternion.identity;

        [SerializeField]
        private Vector3 m_Scale = Vector3.one;

        public EntityData(int entityId, int typeId)
        {
            m_Id = entityId;
            m_TypeId = typeId;
            // Starts false for every entity; callers opt in by setting it after construction.
            UseNativePosition = false;
        }
        
        public bool UseNativePosition
        {
            get;
            set;
        }

        /// <summary>
        /// 获取实体编号。
        /// </summary>
        public int Id
        {
            // Id and TypeId have no setters, so they stay fixed for the object's whole life.
            get
            {
                return m_Id;
            }
        }

        /// <summary>
        /// 获取实体类型编号。
        /// </summary>
        public int TypeId
        {
            get
            {
                return m_TypeId;
            }
        }

        /// <summary>
        /// 获取实体位置。
        /// </summary>
        public Vector3 Position
        {
            get
            {
                return m_Position;
            }
            set
            {
                m_Position = value;
            }
        }

        /// <summary>
        /// 获取实体旋转角度。
        /// </summary>
        public Quaternion Rotation
        {
            get
            {
                return m_Rotation;
            }
            set
            {
                m_Rotation = value;
            }
        }

        /// <summary>
        /// 获取实体的缩放比例。
        /// </summary>
        public Vector3 Scale
        {
            get
            {
                return m_Scale;
            }
            set
            {
                m_Scale = value;
            }
        }
    }
}
