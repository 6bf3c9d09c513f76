/*
 * Holds one coin table row with an Id and two BigInteger values, all parsed from one text row.
 */
using GameFramework.DataTable;
using System.Collections.Generic;

namespace SynoMex
{
	public class DRCoin : IDataRow
	{
		public int Id
        {
            get;
            private set;
        }

		public BigInteger Lower
		{
			get;
			private set;
		}

		public BigInteger Higher
		{
			get;
			private set;
		}

		public void ParseDataRow(string dataRowText)
        {
            string[] columnTexts = dataRowText.SplitDataRow();
            int index = 0;
            // Skips column 0; Lower is read before Higher.
            index++;
            Id = int.Parse(columnTexts[index++]);
            Lower = new BigInteger(columnTexts[index++]);
            Higher = new BigInteger(columnTexts[index++]);
        }

        private void AvoidJIT()
        {
            new Dictionary<int, DRCoin>();
        }
    }
}
