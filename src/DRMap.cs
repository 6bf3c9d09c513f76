/*
 * Holds one map row for a scene, with an integer Type, an icon name and an integer RefId, parsed
 * from one text row.
 */
using GameFramework.DataTable;
using System.Collections.Generic;

namespace SynoMex
{
    public class DRMap : IDataRow
    {
        public int Id
        {
            get;
            private set;
        }

        public int SceneId
        {
            get;
            private set;
        }

        public int Type
        {
            get;
            private set;
        }

        public string Icon
        {
            get;
            private set;
        }

        public int RefId
        {
            get;
            private set;
        }

        public void ParseDataRow(string dataRowText)
        {
            string[] columnTexts = dataRowText.SplitDataRow();
            int index = 0;
            // Skips column 0; Type and RefId are stored as plain integers with no lookup or range
            // check.
            index++;
            Id = int.Parse(columnTexts[index++]);
            SceneId = int.Parse(columnTexts[index++]);
            Type = int.Parse(columnTexts[index++]);
            Icon = columnTexts[index++];
            RefId = int.Parse(columnTexts[index++]);
        }

        private void AvoidJIT()
        {
            new Dictionary<int, DRMap>();
        }
    }
}
