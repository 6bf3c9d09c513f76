/*
 * Show parameters for a Boss entity: the challenge row whose Target the boss must reach and the id
 * of the entity it attaches to. Both are fixed at construction.
 */
using UnityEngine;

namespace SynoMex
{
    /// <summary>
    /// Boss数据。
    /// </summary>
    public class BossData : EntityData
    {
        public BossData(int entityId, 
            int typeId, 
            int parentId,
            DRChallenge challenge)
            : base(entityId, typeId)
        {
            DRChallenge = challenge;
            ParentId = parentId;
        }

        public DRChallenge DRChallenge
        {
            get;
            private set;
        }
                
        public int ParentId
        {
            get;
            private set;
        }
    }
}
