/*
 * One VIP level row holding a level number, an upgrade count and a cost, parsed from columns 1 to
 * 3 after skipping column 0.
 */
using UnityEngine;
using GameFramework.DataTable;


namespace SynoMex
{
    public class DRVipLevel : IDataRow
    {
        public DRVipLevel()
        {

        }
        //int 等级
        public int Id
        {
            get;
            private set;
        }
        //int 升级次数
        public int Quantity
        {
            get;
            private set;
        }
        //int 升级消耗
        public int Cost
        {
            get;
            private set;
        }

        public DRVipLevel NextLevel()
        {
            // Levels are linked by consecutive Id: level 4 looks up 5, and the top level finds no
            // row.
            return GameEntry.DataTable.GetDataTable<DRVipLevel>().GetDataRow(p => p.Id == Id + 1);
        }

        public void ParseDataRow(string dataRowText)
        {
            string[] text = dataRowText.SplitDataRow();
            int index = 0;
            index++;
            Id = int.Parse(text[index++]);
            Quantity = int.Parse(text[index++]);
            Cost = int.Parse(text[index++]);
        }

        private void AvoidJIT()
        {
            new System.Collections.Generic.Dictionary<int, DRVipLevel>();
        }
    }
}
