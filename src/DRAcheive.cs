/*
 * Holds one achievement definition read from a data table row. ParseDataRow fills every property
 * in a fixed column order, and the properties can only be set from inside the class. Columns that
 * hold lists are split on commas into arrays: trophy types and icons, targets and reward counts.
 * Callers read the parsed values through the public getters.
 */
using GameFramework.DataTable;
using System.Collections.Generic;


namespace SynoMex
{
    public class DRAcheive : IDataRow
    {
        public int Id
        {
            get;
            private set;
        }

        /// <summary>
        /// 顾客饮用关卡对应饮料次数
        /// </summary>
        public int AchievementType
        {
            get;
            private set;
        }

        /// <summary>
        /// 顾客饮用指定饮料次数
        /// </summary>
        public int AchievementSubType
        {
            get;
            private set;
        }

        /// <summary>
        /// 奖杯类型
        /// </summary>
        public int[] TrophyTypes
        {
            get;
            private set;
        }

        /// <summary>
        /// 奖杯图片
        /// </summary>
        public string[] TrophyIcons
        {
            get;
            private set;
        }

        /// <summary>
        /// 成就描述
        /// </summary>
        public string AchievementDes
        {
            get;
            private set;
        }

        /// <summary>
        /// 成就图片1
        /// </summary>
        public string AchievementIcon
        {
            get;
            private set;
        }

        /// <summary>
        /// 成就图片2
        /// </summary>
        public string AchievementCompleteIcon
        {
            get;
            private set;
        }

        /// <summary>
        /// 成就目标值
        /// </summary>
        public BigInteger[] AchievementTargets
        {
            get;
            private set;
        }


        public int AchievementTargetType
        {
            get;
            private set;
        }

        /// <summary>
        /// 奖励类型
        /// </summary>
        public TaskRewardType AchievementRewardType
        {
            get;
            private set;
        }

        /// <summary>
        /// 奖励量
        /// </summary>
        public BigInteger[] AchievementRewardCounts
        {
            get;
            private set;
        }

        public bool isEnable
        {
            get;
            private set;
        }

        /// <summary>
        /// Reads the columns produced by SplitDataRow strictly by position, so inserting, removing
        /// or reordering a table column shifts every later field. A missing column throws
        /// IndexOutOfRangeException, and a non-numeric value in an int column throws
        /// FormatException.
        /// </summary>
        public void ParseDataRow(string dataRowText)
        {
            string[] splits = dataRowText.SplitDataRow();

            int index = 0;
            // The first column is skipped, and Id is read from the second column.
            ++index;//index
            Id = int.Parse(splits[index++]);
            AchievementType = int.Parse(splits[index++]);
            AchievementSubType = int.Parse(splits[index++]);

            // Example: a cell holding "1,3" yields TrophyTypes {1, 3}. An empty cell still yields
            // one empty item, which int.Parse rejects, so the cell needs at least one number.
            string[] items = splits[index++].Split(',');
            TrophyTypes = new int[items.Length];
            for (int i = 0; i < items.Length; ++i)
            {
                TrophyTypes[i] = int.Parse(items[i]);
            }

            items = splits[index++].Split(',');
            TrophyIcons = new string[items.Length];
            for (int i = 0; i < items.Length; ++i)
            {
                TrophyIcons[i] = items[i];
            }

            AchievementDes = splits[index++];
            AchievementIcon = splits[index++];
            AchievementCompleteIcon = splits[index++];

            items = splits[index++].Split(',');
            AchievementTargets = new BigInteger[items.Length];
            for (int i = 0; i < items.Length; ++i)
            {
                AchievementTargets[i] = new BigInteger(items[i]);
            }

            AchievementTargetType = int.Parse(splits[index++]);

            // The integer is cast to the enum without a range check, so a number with no matching
            // member is stored as that raw value.
            AchievementRewardType = (TaskRewardType)int.Parse(splits[index++]);

            items = splits[index++].Split(',');
            AchievementRewardCounts = new BigInteger[items.Length];
            for (int i = 0; i < items.Length; ++i)
            {
                AchievementRewardCounts[i] = new BigInteger(items[i]);
            }

            // Only the exact value 1 enables the achievement; 0, 2 or any other integer leaves it
            // disabled.
            isEnable = int.Parse(splits[index++]) == 1;
        }

        private void AvoidJIT()
        {
            new Dictionary<int, DRAcheive>();
        }
    }
}
