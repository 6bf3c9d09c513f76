/*
 * Notice with no payload that a tray has disappeared. Listeners identify it by EventId, which is
 * computed once from this type's hash and returned by every instance.
 */
using GameFramework.Event;

namespace SynoMex
{
    /// <summary>
    /// 托盘消失通知事件
    /// </summary>
    public class TrayHideEvent : GameEventArgs
    {
        /// <summary>
        /// 事件编号。
        /// </summary>
        public static readonly int EventId = typeof(TrayHideEvent).GetHashCode();

        public TrayHideEvent()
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
