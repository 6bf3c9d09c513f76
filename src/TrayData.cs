/*
 * Show parameters for a tray: the parent entity id and a target position. Both are stored in
 * private fields at construction and exposed read-only. Position from the base class is separate
 * from TargetPosition, so setting one leaves the other unchanged.
 */
using UnityEngine;

namespace SynoMex
{
    /// <summary>
    /// 传送带座位。
    /// </summary>
    public class TrayData : EntityData
    {
        private Vector3 _targetPoint;
        private int _parentId;
        public TrayData(int entityId,
            int typeId,
            int parentId,
            Vector3 targetPoint
            )
            : base(entityId, typeId)
        {
            _parentId = parentId;
            _targetPoint = targetPoint;
        }

        /// <summary>
        /// 获取父实体编号。
        /// </summary>
        public int ParentId
        {
            get
            {
                return _parentId;
            }
        }

        /// <summary>
        /// 获取传送带的目标位置。
        /// </summary>
        public Vector3 TargetPosition
        {
            get
            {
                return _targetPoint;
            }
        }
    }
}
