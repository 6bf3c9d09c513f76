/*
 * Holds one purchase product row with an Id, a product identifier string and a float price.
 */
using GameFramework.DataTable;
using System.Collections.Generic;
using System.Globalization;

namespace SynoMex
{
    public class DRIAP : IDataRow
    {
        public int Id
        {
            get;
            private set;
        }

        public string ProductId
        {
            get;
            private set;
        }

        public float Price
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
            ProductId = columnTexts[index++];
            // InvariantCulture makes '.' the decimal separator for the price whatever the device
            // locale is.
            Price = float.Parse(columnTexts[index++], CultureInfo.InvariantCulture);
        }

        private void AvoidJIT()
        {
            new Dictionary<int, DRIAP>();
        }
    }

}
