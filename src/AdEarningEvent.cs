/*
 * Carries no payload. Firing an instance only signals that the settlement happened, and
 * subscribers tell it apart by EventId, which this class computes once from its own type.
 */
using GameFramework.Event;

namespace SynoMex
{
    /// <summary>
    /// 小时结算事件
    /// </summary>
    public class AdEarningEvent : GameEventArgs
    {
        /// <summary>
        /// 事件编号。
        /// </summary>
        public static readonly int EventId = typeof(AdEarningEvent).GetHashCode();

        public AdEarningEvent()
        {

        }

        /// <summary>
        /// 获取事件编号。
        /// </summary>
        public override int Id
        {
            get
            {
                // Returns the shared static value, so every pooled instance reports the same id.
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
