/*
 * Reports that a plate's child was shown, with ParentId naming the parent entity and PlayScale
 * saying whether to animate the scale. Clear resets neither, so senders set both each time.
 */
using GameFramework.Event;

namespace SynoMex
{
    public class PlateChildShownArgs : GameEventArgs
    {
        /// <summary>
        /// 事件编号。
        /// </summary>
        public static readonly int EventId = typeof(PlateChildShownArgs).GetHashCode();

        public PlateChildShownArgs()
        {
            
        }
        public bool PlayScale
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
        
        public int ParentId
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
    }
}
