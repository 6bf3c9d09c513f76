/*
 * Carries the DRTask row a task item refers to, so handlers can read its fields or move on to
 * NextTask. Clear leaves Task set, so each sender assigns it before firing.
 */
using GameFramework.Event;

namespace SynoMex
{
    /// <summary>
    /// 任务Item事件
    /// </summary>
    public class TaskItemEvent : GameEventArgs
    {
        /// <summary>
        /// 事件编号。
        /// </summary>
        public static readonly int EventId = typeof(TaskItemEvent).GetHashCode();

        public TaskItemEvent()
        {

        }

        public DRTask Task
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
