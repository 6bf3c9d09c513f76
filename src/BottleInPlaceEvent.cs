/*
 * Announces that a bottle has arrived in place and carries that Bottle so handlers can act on it.
 * The id comes from the type's hash.
 */
using GameFramework.Event;

namespace SynoMex
{
    public class BottleInPlaceEvent : GameEventArgs
    {
        /// <summary>
        /// 事件编号。
        /// </summary>
        public static readonly int EventId = typeof(BottleInPlaceEvent).GetHashCode();
        
        public BottleInPlaceEvent()
        {
        }

        public Bottle Bottle
        {
            // Clear resets nothing, so each sender assigns Bottle after acquiring an instance from
            // the pool.
            get;set;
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
