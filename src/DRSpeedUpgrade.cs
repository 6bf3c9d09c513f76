/*
 * Holds one speed upgrade row for a scene and level, with a BigInteger price, a float conveyor
 * factor, an integer space factor and a float percentage.
 */
using GameFramework.DataTable;
using System.Collections.Generic;
using System.Globalization;

namespace SynoMex
{
    public class DRSpeedUpgrade : IDataRow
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

        public float ConveyorSpeedFactor
        {
            get;
            private set;
        }

        public int BurgerSpaceFactor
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
            // Skips column 0; BurgerSpaceFactor is read with int.Parse, so that column cannot hold
            // a decimal.
            index++;
            Id = int.Parse(columnTexts[index++]);
            SceneId = int.Parse(columnTexts[index++]);
            Level = int.Parse(columnTexts[index++]);
            Price = new BigInteger(columnTexts[index++]);
            // InvariantCulture makes '.' the decimal separator whatever the device locale is.
            ConveyorSpeedFactor = float.Parse(columnTexts[index++], CultureInfo.InvariantCulture);
            BurgerSpaceFactor = int.Parse(columnTexts[index++]);
            UpgradePercentage = float.Parse(columnTexts[index++], CultureInfo.InvariantCulture);

        }

        private void AvoidJIT()
        {
            new Dictionary<int, DRSpeedUpgrade>();
        }
    }
}
