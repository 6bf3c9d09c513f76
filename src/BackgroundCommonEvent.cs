/*
 * Tells background listeners which BackEventType occurred. The sender sets EventType after
 * acquiring the instance, handlers read it, and the event is matched by the type-derived EventId.
 */
using GameFramework.Event;

namespace SynoMex
{
    public class BackgroundCommonEvent : GameEventArgs
    {
        /// <summary>
        /// 事件编号。
        /// </summary>
        public static readonly int EventId = typeof(BackgroundCommonEvent).GetHashCode();
        
        public BackgroundCommonEvent()
        {
        }

        /// <summary>
        /// 游戏背景事件类型
        /// </summary>
        public BackEventType EventType
        {
            // Clear leaves this value alone, so a reused pooled instance keeps its previous type
            // until the sender assigns a new one.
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
