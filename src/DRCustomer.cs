/*
 * Holds one customer row, filled once by ParseDataRow, with flags, timings, a burger count, an
 * entity id and two animation names.
 */
using GameFramework.DataTable;
using System.Collections.Generic;
using System.Globalization;

namespace SynoMex
{
    public class DRCustomer : IDataRow
    {
        public int Id
        {
            get;
            private set;
        }

        public bool IsVip
        {
            get;
            private set;
        }

        public float MakingTime
        {
            get;
            private set;
        }

        public float VipSpeed
        {
            get;
            private set;
        }

        public int BurgerCount
        {
            get;
            private set;
        }

        public int EntityId
        {
            get;
            private set;
        }

        public string EatAnimation
        {
            get;
            private set;
        }

        public string GetPtAnimation
        {
            get;
            private set;
        }

        public int ShowFlag
        {
            get;
            private set;
        }

        public void ParseDataRow(string dataRowText)
        {
            string[] columnTexts = dataRowText.SplitDataRow();
            int index = 0;
            // Skips column 0 before reading values.
            index++;
            Id = int.Parse(columnTexts[index++]);
            // bool.Parse takes True or False text, not 0 or 1.
            IsVip = bool.Parse(columnTexts[index++]);
            // InvariantCulture makes '.' the decimal separator whatever the device locale is.
            MakingTime = float.Parse(columnTexts[index++], CultureInfo.InvariantCulture);
            // The column order differs from the declaration order: BurgerCount comes before
            // VipSpeed, and ShowFlag comes before the two animation names.
            BurgerCount = int.Parse(columnTexts[index++]);
            VipSpeed = float.Parse(columnTexts[index++], CultureInfo.InvariantCulture);
            EntityId = int.Parse(columnTexts[index++]);
            ShowFlag = int.Parse(columnTexts[index++]);
            EatAnimation = columnTexts[index++];
            GetPtAnimation = columnTexts[index++];
        }

        private void AvoidJIT()
        {
            new Dictionary<int, DRCustomer>();
        }
    }
}
