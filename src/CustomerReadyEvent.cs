using GameFramework.Event;

namespace SynoMex
{
    public class CustomerReadyEvent : GameEventArgs
    {
        /// <summary>
        /// 事件编号。
        /// </summary>
        public static readonly int EventId = typeof(CustomerReadyEvent).GetHashCode();
        
        /// <summary>
        /// Boss fires this from OnShow with no payload. Receivers get the Boss only as the sender.
        /// </summary>
        public CustomerReadyEvent()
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
