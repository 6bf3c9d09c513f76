/*
 * Holds one super drink row with a quantity and a cost, and finds the row for the following level.
 */
using GameFramework.DataTable;
using System.Collections.Generic;

namespace SynoMex
{
    public class DRSuperDrink : IDataRow
    {
        public int Id
        {
            get;
            private set;
        }

        public int Quantity
        {
            get;
            private set;
        }

        public int Cost
        {
            get;
            private set;
        }

        /// <summary>
        /// The following level is the row whose Id is this Id plus 1, so level ids must be
        /// consecutive.
        /// </summary>
        public DRSuperDrink NextLevel()
        {
            return GameEntry.DataTable.GetDataTable<DRSuperDrink>().GetDataRow(p => p.Id == this.Id + 1);
        }

        public void ParseDataRow(string dataRowText)
        {
            string[] columnTexts = dataRowText.SplitDataRow();
            int index = 0;
            // Skips column 0 before reading values.
            index++;
            Id = int.Parse(columnTexts[index++]);
            Quantity = int.Parse(columnTexts[index++]);
            Cost = int.Parse(columnTexts[index++]);
        }

        private void AvoidJIT()
        {
            new Dictionary<int, DRSuperDrink>();
        }
    }
}
