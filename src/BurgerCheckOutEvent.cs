/*
 * Reports one drink checked out, with its DRDrink row and whether it was golden. Clear resets
 * neither property, so senders set both after acquiring the instance.
 */
using GameFramework.Event;

namespace SynoMex
{
   public class BurgerCheckOutEvent : GameEventArgs
    {
        /// <summary>
        /// 事件编号。
        /// </summary>
        public static readonly int EventId = typeof(BurgerCheckOutEvent).GetHashCode();

        public BurgerCheckOutEvent()
        {
            
        }

        public DRDrink Drink
        {
            get;
            set;
        }

        public bool IsGolden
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
