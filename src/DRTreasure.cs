/*
 * One treasure-chest table row: scene id, chest type, reward type and reward value. ParseDataRow
 * reads them once and they are read-only afterwards.
 */
using UnityEngine;
using GameFramework.DataTable;

namespace SynoMex
{
    /// <summary>
    /// 宝箱配置
    /// </summary>
    public class DRTreasure : IDataRow
    {
        public DRTreasure()
        {

        }

        /// <summary>
        /// ID
        /// </summary>
        public int Id
        {
            get;
            private set;
        }

        /// <summary>
        /// 场景ID
        /// </summary>
        public int SceneId
        {
            get;
            private set;
        }

        /// <summary>
        /// 宝箱类型
        /// </summary>
        public TreasureType TreasureType
        {
            get;
            private set;
        }

        /// <summary>
        /// 奖励类型
        /// </summary>
        public RewardType RewardType
        {
            get;
            private set;
        }

        /// <summary>
        /// 奖励数值
        /// </summary>
        public int RewardValue
        {
            get;
            private set;
        }

        /// <summary>
        /// 解析数据行。
        /// </summary>
        /// <param name="dataRowText">要解析的数据行文本。</param>
        public void ParseDataRow(string dataRowText)
        {
            string[] text = dataRowText.SplitDataRow();
            int index = 0;
            // Column 0 is skipped and the next five columns are read in order. The two type
            // columns are cast from integers to their enums without a range check.
            index++;
            Id = int.Parse(text[index++]);
            SceneId = int.Parse(text[index++]);
            TreasureType = (TreasureType)int.Parse(text[index++]);
            RewardType = (RewardType)int.Parse(text[index++]);
            RewardValue = int.Parse(text[index++]);
        }

        private void AvoidJIT()
        {
            // Only mentions the generic dictionary type so that it exists in ahead-of-time
            // compiled code.
            new System.Collections.Generic.Dictionary<int, DRTreasure>();
        }

    }
}
