/*
 * Holds one entity row that maps an Id to an asset name.
 */
using GameFramework.DataTable;
using System.Collections.Generic;

namespace SynoMex
{
    public class DREntity : IDataRow
    {
        public int Id
        {
            get;
            private set;
        }

        public string AssetName
        {
            get;
            private set;
        }

        public void ParseDataRow(string dataRowText)
        {
            string[] columnTexts = dataRowText.SplitDataRow();
            int index = 0;
            // Skips column 0 before reading the Id.
            index++;
            Id = int.Parse(columnTexts[index++]);
            // Also skips column 2, so AssetName is read from column 3.
            index++;
            AssetName = columnTexts[index++];
        }

        private void AvoidJIT()
        {
            new Dictionary<int, DREntity>();
        }
    }
}
