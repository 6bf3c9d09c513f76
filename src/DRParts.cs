/*
 * Holds one customer appearance part row, with a category, an integer Sex, a scene and one or two
 * image names, parsed from one text row.
 */
using GameFramework.DataTable;
using System.Collections.Generic;

namespace SynoMex
{
    public class DRParts : IDataRow
    {
        /// <summary>
        /// The category numbers are not contiguous, and each row's category column must hold one of
        /// these numeric values.
        /// </summary>
        public enum CustomerPartCategory
        {
            Hair = 1,
            EyeBrow = 3,
            Eye = 4,
            Mouth = 5,
            Clothes = 8,
            Trousers = 9,

            Neckless = 100,
            HeadWear = 101,
            Glass = 102,
        }
        public int Id
        {
            get;
            private set;
        }

        public CustomerPartCategory PartCategory
        {
            get;
            private set;
        }

        public int Sex
        {
            get;
            private set;
        }

        public int SceneId
        {
            get;
            private set;
        }

        public string Image
        {
            get;
            private set;
        }

        public string SecondImage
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
            // The cast does not check that the number is a defined member, so an unlisted number
            // still parses.
            PartCategory = (CustomerPartCategory)int.Parse(columnTexts[index++]);
            Sex = int.Parse(columnTexts[index++]);
            SceneId = int.Parse(columnTexts[index++]);
            // The image cell holds one name or two names separated by a comma. SecondImage is set
            // only when there are exactly two, so with one name, or with three or more, it keeps
            // its default and extra names are dropped.
            string[] images = columnTexts[index++].Split(',');
            Image = images[0];
            if (images.Length == 2)
            {
                SecondImage = images[1];
            }
        }

        private void AvoidJIT()
        {
            new Dictionary<int, DRParts>();
        }
    }
}
