/*
 * Queue-related signal with no payload. It carries nothing beyond EventId, which every instance
 * returns from the value computed once from this type's hash.
 */
using GameFramework.Event;

namespace SynoMex
{
    /// <summary>
    /// 出瓶子事件
    /// </summary>
    public class WantQueueEvent : GameEventArgs
    {
        /// <summary>
        /// 事件编号。
        /// </summary>
        public static readonly int EventId = typeof(WantQueueEvent).GetHashCode();

        public WantQueueEvent()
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
