/*
 * Holds one price upgrade row for a scene and level, with a BigInteger price and three float
 * factors parsed from one text row.
 */
using GameFramework.DataTable;
using System.Collections.Generic;
using System.Globalization;

namespace SynoMex
{
    public class DRPriceUpgrade : IDataRow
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

        public float PriceFactor
        {
            get;
            private set;
        }

        public float GoldenBurger
        {
            get;
            private set;
        }

        public float UpgradePercentage
        {
            get;
            private set;
        }

        public void ParseDataRow(string dataRowText)
        {
            string[] columnTexts = dataRowText.SplitDataRow();
            int index = 0;
            // Skips column 0; SceneId and Level come before the price, and the three floats follow
            // in the order PriceFactor, GoldenBurger and UpgradePercentage.
            index++;
            Id = int.Parse(columnTexts[index++]);
            SceneId = int.Parse(columnTexts[index++]);
            Level = int.Parse(columnTexts[index++]);
            Price = new BigInteger( columnTexts[index++]);
            // InvariantCulture makes '.' the decimal separator for all three floats whatever the
            // device locale is.
            PriceFactor = float.Parse(columnTexts[index++], CultureInfo.InvariantCulture);
            GoldenBurger = float.Parse(columnTexts[index++], CultureInfo.InvariantCulture);
            UpgradePercentage = float.Parse(columnTexts[index++], CultureInfo.InvariantCulture);

        }

        private void AvoidJIT()
        {
            new Dictionary<int, DRPriceUpgrade>();
        }
    }
}
