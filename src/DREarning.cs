/*
 * Holds one earning row with a multiple, a time and a diamond cost, each parsed as an int from one
 * text row.
 */
using GameFramework.DataTable;
using System.Collections.Generic;

namespace SynoMex
{
    public class DREarning : IDataRow
    {
        public int Id
        {
            get;
            private set;
        }

        public int Multiple
        {
            get;
            private set;
        }

        public int Time
        {
            get;
            private set;
        }

        public int DiamondCost
        {
            get;
            private set;
        }

        public void ParseDataRow(string dataRowText)
        {
            string[] columnTexts = dataRowText.SplitDataRow();
            int index = 0;
            // Skips column 0; the three values below follow Id in the same column order as the
            // table file.
            index++;
            Id = int.Parse(columnTexts[index++]);
            Multiple = int.Parse(columnTexts[index++]);
            Time = int.Parse(columnTexts[index++]);
            DiamondCost = int.Parse(columnTexts[index++]);
        }

        private void AvoidJIT()
        {
            new Dictionary<int, DREarning>();
        }
    }
}
