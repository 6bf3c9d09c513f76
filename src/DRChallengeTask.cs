/*
 * Holds one task row tied to a boss through BossId and picks one of a boss's tasks at random in
 * proportion to Weight. ParseDataRow fills the row, and Pick reads every loaded row for the given
 * boss.
 */
using GameFramework.DataTable;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SynoMex
{
    public class DRChallengeTask : IDataRow
    {
        public int Id
        {
            get;
            private set;
        }

        public int BossId
        {
            get;
            private set;
        }

        public ChallengeType Type
        {
            get;
            private set;
        }

        public int SpecialValue
        {
            get;
            private set;
        }

        public BigInteger Target
        {
            get;
            private set;
        }

        public int Weight
        {
            get;
            private set;
        }

        public void ParseDataRow(string dataRowText)
        {
            string[] columnTexts = dataRowText.SplitDataRow();
            int index = 0;
            // Column 0 is skipped; the reads below follow the table's column order.
            index++;
            Id = int.Parse(columnTexts[index++]);
            BossId = int.Parse(columnTexts[index++]);
            // The int is cast to ChallengeType without a range check, so a number with no matching
            // enum member is still stored.
            Type = (ChallengeType)int.Parse(columnTexts[index++]);
            SpecialValue = int.Parse(columnTexts[index++]);
            Target = new BigInteger(columnTexts[index++]);
            Weight = int.Parse(columnTexts[index++]);
        }

        /// <summary>
        /// Weighted pick among the boss's tasks. With ints, Random.Range excludes its upper bound,
        /// so points runs from 0 to sum - 1. For weights 2 and 3, points 0 to 1 pick the first task
        /// and 2 to 4 the second. Returns null when the boss has no tasks.
        /// </summary>
        public static DRChallengeTask Pick(int bossId)
        {
            // Both queries use the same filter, and the cumulative scan below depends on them
            // returning the same rows in the same order.
            int sum = GameEntry.DataTable.GetDataTable<DRChallengeTask>().GetDataRows(p => p.BossId == bossId).Sum(p => p.Weight);
            int points = Random.Range(0, sum);
            var tasks = GameEntry.DataTable.GetDataTable<DRChallengeTask>().GetDataRows(p => p.BossId == bossId);
            // A task with weight 0 never moves cumulativeWeight past points, so it is never
            // picked. If every weight is 0, sum is 0 and the method returns null.
            int cumulativeWeight = 0;
            for (var i = 0; i < tasks.Length; i++)
            {
                cumulativeWeight += tasks[i].Weight;
                if (points < cumulativeWeight)
                {
                    return tasks[i];
                }
            }
            return null;
        }

        private void AvoidJIT()
        {
            new Dictionary<int, DRChallengeTask>();
        }
    }
}
