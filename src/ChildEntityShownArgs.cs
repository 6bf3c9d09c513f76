/*
 * Signals that a child entity was shown, without saying which one. Listeners subscribe by EventId,
 * which is computed once from this type's hash and returned by every instance.
 */
using GameFramework.Event;

namespace SynoMex
{
    public class ChildEntityShownArgs : GameEventArgs
    {
        /// <summary>
        /// 事件编号。
        /// </summary>
        public static readonly int EventId = typeof(ChildEntityShownArgs).GetHashCode();

        public ChildEntityShownArgs()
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
