/*
 * Describes one scene and answers unlock and neighbour questions about it. ParseDataRow fills the
 * row. UnlockDiamondCount combines the row with the saved player level, and PreviousScene and
 * NextScene search the whole loaded DRScene table.
 */
using GameFramework.DataTable;
using System.Collections.Generic;
using System.Linq;

namespace SynoMex
{
    public class DRScene : IDataRow
    {
        public int Id
        {
            get;
            protected set;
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

        public int BackgroundId
        {
            get;
            private set;
        }

        public string Name
        {
            get;
            private set;
        }

        public int DiamondUnlockLevel
        {
            get;
            private set;
        }

        /// <summary>
        /// Comma-separated diamond costs, kept as text and parsed by UnlockDiamondCount on each
        /// call.
        /// </summary>
        public string DiamondUnlockCost
        {
            get;
            private set;
        }

        public int AdUnlockLevel
        {
            get;
            private set;
        }

        public int AdUnlockTimes
        {
            get;
            private set;
        }

        public int BurgerDiamondReward
        {
            get;
            private set;
        }

        public string BackgroundImage
        {
            get;
            private set;
        }

        public string TrayImageName
        {
            get;
            private set;
        }

        /// <summary>
        /// Returns 0 once the player has reached this scene's Level or is still below
        /// DiamondUnlockLevel. Otherwise it returns the cost for the current player level.
        /// </summary>
        public int UnlockDiamondCount()
        {
            int playerlevel = GameEntry.PersistentData.GetPlayerLevel();
            if (playerlevel >= this.Level)
            {
                return 0;
            }

            if (playerlevel < DiamondUnlockLevel)
            {
                return 0;
            }

            // Example: DiamondUnlockLevel 5, Level 8, costs 30,20,10 and player level 6 give index
            // 1 and a cost of 20. The list therefore needs Level - DiamondUnlockLevel entries.
            int index = playerlevel - DiamondUnlockLevel;

            string[] diamondCosts = DiamondUnlockCost.Split(',');
            return int.Parse(diamondCosts[index]);
        }

        public void ParseDataRow(string dataRowText)
        {
            string[] columnTexts = dataRowText.SplitDataRow();
            int index = 0;
            // Skips column 0; the reads below must follow the table's column order.
            index++;
            Id = int.Parse(columnTexts[index++]);
            Level = int.Parse(columnTexts[index++]);
            Price = new BigInteger(columnTexts[index++]);
            BackgroundId = int.Parse(columnTexts[index++]);
            Name = columnTexts[index++];
            DiamondUnlockLevel = int.Parse(columnTexts[index++]);
            DiamondUnlockCost = columnTexts[index++];
            AdUnlockLevel = int.Parse(columnTexts[index++]);
            AdUnlockTimes = int.Parse(columnTexts[index++]);
            BurgerDiamondReward = int.Parse(columnTexts[index++]);
            BackgroundImage = columnTexts[index++];
            TrayImageName = columnTexts[index++];
        }

        private void AvoidJIT()
        {
            new Dictionary<int, DRScene>();
        }

        /// <summary>
        /// Sorts by Id, so ids do not need to be consecutive, and returns the nearest lower Id, or
        /// null for the first scene. NextScene below mirrors this with the nearest higher Id.
        /// </summary>
        public DRScene PreviousScene()
        {
            return GameEntry.DataTable.GetDataTable<DRScene>().GetAllDataRows().OrderBy(p => p.Id).LastOrDefault(p => p.Id < Id);
        }

        public DRScene NextScene()
        {
            return GameEntry.DataTable.GetDataTable<DRScene>().GetAllDataRows().OrderBy(p => p.Id).FirstOrDefault(p => p.Id > Id);
        }

    }
}
