/*
 * Holds one parameter row whose Name and Value are kept as raw strings; callers must convert Value
 * themselves.
 */
using GameFramework.DataTable;
using System.Collections.Generic;

namespace SynoMex
{
    public class DRParam : IDataRow
    {
        public int Id
        {
            get;
            private set;
        }

        public string Name
        {
            get;
            private set;
        }

        public string Value
        {
            get;
            private set;
        }

        public void ParseDataRow(string dataRowText)
        {
            string[] columnTexts = dataRowText.SplitDataRow();
            int index = 0;
            // Skips column 0; Name and Value are taken as they are, with no trimming.
            index++;
            Id = int.Parse(columnTexts[index++]);
            Name = columnTexts[index++];
            Value = columnTexts[index++];
        }

        private void AvoidJIT()
        {
            new Dictionary<int, DRParam>();
        }
    }
}
