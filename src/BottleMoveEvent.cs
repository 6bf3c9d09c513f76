/*
 * Signal about a bottle move with no payload. Subscribers match it only by EventId, which is the
 * hash of this type and so is the same for all instances.
 */
using GameFramework.Event;

namespace SynoMex
{
    /// <summary>
    /// 工作站升级事件
    /// </summary>
    public class BottleMoveEvent : GameEventArgs
    {
        /// <summary>
        /// 事件编号。
        /// </summary>
        public static readonly int EventId = typeof(BottleMoveEvent).GetHashCode();
        
        public BottleMoveEvent()
        {
        }
        
        /// <summary>
        /// 获取事件编号。
        /// </summary>
        public override int Id
        {
            get
            {
                return EventId;
            }
        }

        /// <summary>
        /// 清理事件。
        /// </summary>
        public override void Clear()
        {

        }
    }
}
