/*
 * Tick signal for the conveyor with no payload. Firing it carries nothing but the event id, which
 * is this type's hash and is the same for every instance.
 */
using GameFramework.Event;

namespace SynoMex
{
    /// <summary>
    /// 出瓶子事件
    /// </summary>
    public class ConveyorTickEvent : GameEventArgs
    {
        /// <summary>
        /// 事件编号。
        /// </summary>
        public static readonly int EventId = typeof(ConveyorTickEvent).GetHashCode();

        public ConveyorTickEvent()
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
