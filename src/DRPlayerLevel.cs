/*
 * Holds one player level row, with its Target, Reward, OfflineReward and SuperDrink values all
 * parsed as BigInteger from text so large numbers fit.
 */
using GameFramework.DataTable;
using System.Collections.Generic;

namespace SynoMex
{
    public class DRPlayerLevel : IDataRow
    {
        public int Id
        {
            get;
            private set;
        }

        public BigInteger Target
        {
            get;
            private set;
        }

        public BigInteger Reward
        {
            get;
            private set;
        }

        public BigInteger OfflineReward
        {
            get;
            private set;
        }

        public BigInteger SuperDrink
        {
            get;
            private set;
        }

        public void ParseDataRow(string dataRowText)
        {
            string[] columnTexts = dataRowText.SplitDataRow();
            int index = 0;
            // Skips column 0; the four BigInteger columns follow Id in the order Target, Reward,
            // OfflineReward and SuperDrink.
            index++;
            Id = int.Parse(columnTexts[index++]);
            Target = new BigInteger( columnTexts[index++]);
            Reward = new BigInteger( columnTexts[index++]);
            OfflineReward = new BigInteger(columnTexts[index++]);
            SuperDrink = new BigInteger(columnTexts[index++]);

        }

        private void AvoidJIT()
        {
            new Dictionary<int, DRPlayerLevel>();
        }
    }
}
