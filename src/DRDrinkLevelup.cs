/*
 * Holds one bottle material row, used by DRDrink as a material with a fluid colour, three image
 * names, an unlock level and an added price.
 */
using GameFramework.DataTable;
using System.Collections.Generic;
namespace SynoMex
{
    public class DRDrinkLevelup : IDataRow
    {
        public int Id
        {
            get;
            private set;
        }

        public string EmptyImageName
        {
            get;
            private set;
        }

        public string FullImageName
        {
            get;
            private set;
        }

        public string FluidImageName
        {
            get;
            private set;
        }

        public string FluidColor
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

        public void ParseDataRow(string dataRowText)
        {
            string[] columnTexts = dataRowText.SplitDataRow();
            int index = 0;
            // Skips column 0 before reading values.
            index++;
            Id = int.Parse(columnTexts[index++]);
            // The column order differs from the declaration order: FluidColor comes first, then
            // the empty, fluid and full image names. DRDrink.GetColor parses FluidColor as an HTML
            // colour.
            FluidColor = columnTexts[index++];
            EmptyImageName = columnTexts[index++];
            FluidImageName = columnTexts[index++];
            FullImageName = columnTexts[index++];
            // DRDrink counts this material as unlocked once the drink level reaches this Level,
            // and adds Price only when it is above 0.
            Level = int.Parse(columnTexts[index++]);
            Price = new BigInteger(columnTexts[index++]);

        }

        private void AvoidJIT()
        {
            new Dictionary<int, DRDrinkLevelup>();
        }
    }
}
