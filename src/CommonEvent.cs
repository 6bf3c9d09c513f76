using GameFramework.Event;

namespace SynoMex
{
    public class CommonEvent : GameEventArgs
    {
        /// <summary>
        /// 事件编号。
        /// </summary>
        public static readonly int EventId = typeof(CommonEvent).GetHashCode();
        
        public CommonEvent()
        {
        }

        /// <summary>
        /// Clear resets both properties, so a pooled instance keeps nothing of its last use.
        /// </summary>
        public CommonEventType EventType
        {
            get;
            set;
        }

        /// <summary>
        /// Untyped, so the receiver casts it based on EventType. Boss fires ChallengeFinished
        /// without setting it.
        /// </summary>
        public object ExtraData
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
            EventType = default(CommonEventType);
            ExtraData = null;
        }
    }
}
