/*
 * Holds one diamond table row of five integers, parsed from one text row.
 */
using GameFramework.DataTable;
using System.Collections.Generic;

namespace SynoMex
{
    public class DRDiamond : IDataRow
    {
        public int Id
        {
            get;
            private set;
        }

        public int Base
        {
            get;
            private set;
        }

        public int Free
        {
            get;
            private set;
        }

        public int Flag
        {
            get;
            private set;
        }

        public int Times
        {
            get;
            private set;
        }

        public void ParseDataRow(string dataRowText)
        {
            string[] columnTexts = dataRowText.SplitDataRow();
            int index = 0;
            // Skips column 0. Every value below goes through int.Parse, so an empty cell or a
            // decimal in any of these columns throws.
            index++;
            Id = int.Parse(columnTexts[index++]);
            Base = int.Parse(columnTexts[index++]);
            Free = int.Parse(columnTexts[index++]);
            Flag = int.Parse(columnTexts[index++]);
            Times = int.Parse(columnTexts[index++]);
        }

        private void AvoidJIT()
        {
            new Dictionary<int, DRDiamond>();
        }
    }
}
