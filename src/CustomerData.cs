/*
 * Show parameters for a customer entity. The parent to attach to, the VIP flag, the customer table
 * row id and the seat index are fixed at construction, while ChallengeTask can still be set
 * afterwards.
 */
using UnityEngine;

namespace SynoMex
{
    /// <summary>
    /// 传送带道具数据。
    /// </summary>
    public class CustomerData : EntityData
    {
        public CustomerData(int entityId, 
            int typeId, 
            int parentId, 
            bool isVip,
            int drCustomerId, 
            int seat)
            : base(entityId, typeId)
        {
            ParentId = parentId;
            IsVip = isVip;
            DRCustomerId = drCustomerId;
            SeatIndex = seat;
        }

        /// <summary>
        /// 获取父实体编号。
        /// </summary>
        public int ParentId
        {
            get;
            private set;
        }

        public bool IsVip
        {
            get;
            private set;
        }

        public int DRCustomerId
        {
            get;
            private set;
        }

        public int SeatIndex
        {
            get;
            private set;
        }

        /// <summary>
        /// The constructor does not set this, so it stays null until a caller assigns a task row.
        /// </summary>
        public DRChallengeTask ChallengeTask
        {
            get;
            set;
        }
    }
}
