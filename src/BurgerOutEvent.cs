/*
 * Reports coins gained as a BigInteger in AddedCoin, so amounts can exceed the range of long. The
 * empty Clear keeps the last amount until the sender sets a new one.
 */
using GameFramework.Event;

namespace SynoMex
{
    public class BurgerOutEvent : GameEventArgs
    {
        /// <summary>
        /// 事件编号。
        /// </summary>
        public static readonly int EventId = typeof(BurgerOutEvent).GetHashCode();
        
        public BurgerOutEvent()
        {
        }

        public BigInteger AddedCoin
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
