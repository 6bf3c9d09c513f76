/*
 * Holds one row of a burger prefab table: ParseDataRow fills all four properties from one text
 * row, and the private setters leave them read-only to every other caller.
 */
using GameFramework.DataTable;
using System.Collections.Generic;

namespace SynoMex
{
    public class DRBurgerPrefab : IDataRow
    {
        public int Id
        {
            get;
            private set;
        }

        public int BurgerId
        {
            get;
            private set;
        }

        public int Level
        {
            get;
            private set;
        }

        public string Prefab
        {
            get;
            private set;
        }

        public void ParseDataRow(string dataRowText)
        {
            string[] columnTexts = dataRowText.SplitDataRow();
            int index = 0;
            // Column 0 is skipped and values start at column 1, so the order of the reads below
            // must match the column order in the table file.
            index++;
            Id = int.Parse(columnTexts[index++]);
            BurgerId = int.Parse(columnTexts[index++]);
            Level = int.Parse(columnTexts[index++]);
            Prefab = columnTexts[index++];
        }

        private void AvoidJIT()
        {
            new Dictionary<int, DRBurgerPrefab>();
        }
    }
}
