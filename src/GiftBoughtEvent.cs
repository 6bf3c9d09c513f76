/*
 * Reports a completed starter-gift purchase, with OnlyDiamond telling which kind of purchase it
 * was. Clear resets nothing, so the sender assigns OnlyDiamond each time before firing.
 */
using GameFramework.Event;

namespace SynoMex
{
    /// <summary>
    /// 新手礼包购买完成通知事件。
    /// </summary>
    public class GiftBoughtEvent : GameEventArgs
    {
        /// <summary>
        /// 事件编号。
        /// </summary>
        public static readonly int EventId = typeof(GiftBoughtEvent).GetHashCode();

        public GiftBoughtEvent()
        {
            
        }

        public bool OnlyDiamond
        {
            get;
            set;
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
