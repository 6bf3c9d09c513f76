/*
 * Show parameters for the game background: a conveyor speed fixed at construction, and a
 * StartChallenge flag that stays false until a caller sets it.
 */
using UnityEngine;

namespace SynoMex
{
    /// <summary>
    /// 传送带座位。
    /// </summary>
    public class GameBackgroundData : EntityData
    {
        public GameBackgroundData(int entityId,
            int typeId,
            float deskConveyorSpeed)
            : base(entityId, typeId)
        {
            ConveyorSpeed = deskConveyorSpeed;
        }

        public float ConveyorSpeed
        {
            get;
            private set;
        }

        public bool StartChallenge
        {
            get;
            set;
        }
    }
}
