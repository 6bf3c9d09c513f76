/*
 * Announces an upgrade and carries the id of the upgraded item in BurgerId. Listeners filter by
 * EventId and then read that id. Clear leaves BurgerId as it was, so each sender must assign it.
 */
using GameFramework.Event;

namespace SynoMex
{
    /// <summary>
    /// 工作站升级事件
    /// </summary>
    public class BurgerUpgradeEvent : GameEventArgs
    {
        /// <summary>
        /// 事件编号。
        /// </summary>
        public static readonly int EventId = typeof(BurgerUpgradeEvent).GetHashCode();

        public BurgerUpgradeEvent()
        {
            
        }

        public int BurgerId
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
