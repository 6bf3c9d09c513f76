/*
 * Signals that a plate reached its target and carries the Bottle involved. The empty Clear leaves
 * the previous Bottle reference in a pooled instance until the sender replaces it.
 */
using GameFramework.Event;

namespace SynoMex
{
    public class PlateGotTargetEvent : GameEventArgs
    {
        /// <summary>
        /// 事件编号。
        /// </summary>
        public static readonly int EventId = typeof(PlateGotTargetEvent).GetHashCode();
        
        public PlateGotTargetEvent()
        {
        }

        public Bottle Bottle
        {
            get;
            set;
        }

        /// <summary>
        /// 清理事件。
        /// </summary>
        public override void Clear()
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
    }
}
