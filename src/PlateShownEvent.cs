/*
 * Notice with no payload that a plate was shown. Subscribers match it by EventId, the hash of this
 * type, which every instance shares.
 */
using GameFramework.Event;

namespace SynoMex
{
    public class PlateShownEvent : GameEventArgs
    {
        /// <summary>
        /// 事件编号。
        /// </summary>
        public static readonly int EventId = typeof(PlateShownEvent).GetHashCode();
        
        public PlateShownEvent()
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
