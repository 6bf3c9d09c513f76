/*
 * Reports an action on a scene item. EventType names one of six kinds, from claiming a reward to
 * switching scene, and EventData carries an untyped payload that handlers cast according to that
 * kind.
 */
using GameFramework.Event;

namespace SynoMex
{
    public class SceneItemEvent : GameEventArgs
    {
        /// <summary>
        /// 场景ITEM事件类型定义
        /// </summary>
        public enum SceneItemEventType
        {
            /// <summary>
            /// GetReward is the first member, with value 0, so an EventType that was never assigned
            /// reads as GetReward.
            /// </summary>
            GetReward,
            UnlockByCoins,
            UnlockByDiamond,
            UnlockByAd,
            SwitchScene,
            ResourceLoaded
        }

        /// <summary>
        /// 事件编号。
        /// </summary>
        public static readonly int EventId = typeof(SceneItemEvent).GetHashCode();

        public SceneItemEvent()
        {

        }

        public SceneItemEventType EventType
        {
            get;
            set;
        }

        public object EventData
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
