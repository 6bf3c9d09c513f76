/*
 * Reports a finished drink through public fields rather than properties: Drink names the row and
 * IsGolden marks the golden variant. Clear leaves both as they were, so senders overwrite them on
 * every firing.
 */
using GameFramework.Event;

namespace SynoMex
{
    /// <summary>
    /// 出瓶子事件
    /// </summary>
    public class BurgerDoneEvent : GameEventArgs
    {
        /// <summary>
        /// 事件编号。
        /// </summary>
        public static readonly int EventId = typeof(BurgerDoneEvent).GetHashCode();

        public BurgerDoneEvent()
        {
            
        }

        public DRDrink Drink;
        public bool IsGolden;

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
