/*
 * Holds one customer upgrade row for a scene and level, with its price, an idle factor, a space
 * count and a percentage, parsed from one text row.
 */
using GameFramework.DataTable;
using System.Collections.Generic;
using System.Globalization;

namespace SynoMex
{
    public class DRCustomerUpgrade : IDataRow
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

        public int Level
        {
            get;
            private set;
        }

        public BigInteger Price
        {
            get;
            private set;
        }

        public float IdleCustomerFactor
        {
            get;
            private set;
        }

        public int CustomerSpace
        {
            get;
            private set;
        }

        /// <summary>
        /// Unlike the other values, this property has a public setter, so code outside ParseDataRow
        /// can replace the loaded figure.
        /// </summary>
        public float UpgradePercentage
        {
            get;
            set;
        }

        public void ParseDataRow(string dataRowText)
        {
            string[] columnTexts = dataRowText.SplitDataRow();
            int index = 0;
            // Skips column 0; the reads below must follow the table's column order.
            index++;
            Id = int.Parse(columnTexts[index++]);
            SceneId = int.Parse(columnTexts[index++]);
            Level = int.Parse(columnTexts[index++]);
            Price = new BigInteger(columnTexts[index++]);
            // Floats are parsed with InvariantCulture, so the table must use '.' as the decimal
            // separator.
            IdleCustomerFactor = float.Parse(columnTexts[index++], CultureInfo.InvariantCulture);
            CustomerSpace = int.Parse(columnTexts[index++]);
            UpgradePercentage = float.Parse(columnTexts[index++], CultureInfo.InvariantCulture);

        }

        private void AvoidJIT()
        {
            new Dictionary<int, DRCustomerUpgrade>();
        }
    }

}
