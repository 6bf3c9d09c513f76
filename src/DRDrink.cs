/*
 * Describes one drink and works out its price, making time, star count and bottle look from the
 * drink's saved level. Several columns hold comma-separated lists. MaterailIds points into the
 * DRDrinkLevelup table, and TimeRelLevel and MakingTime are paired by index. Price is indexed by
 * drink level minus 1. Most methods read GameEntry.PersistentData.GetDrinkLevel(Id) and the loaded
 * tables, so those must be loaded before they are called.
 */
using GameFramework.DataTable;
using System.Collections.Generic;
using UnityEngine;
using System.Globalization;
namespace SynoMex
{
    public class DRDrink : IDataRow
    {
        public int Id
        {
            get;
            private set;
        }

        public int PlayerLevel
        {
            get;
            private set;
        }

        public int SceneId
        {
            get;
            private set;
        }

        public int[] MaterailIds
        {
            get;
            private set;
        }

        public int MaxLevel
        {
            get;
            private set;
        }

        public int[] TimeRelLevel
        {
            get;
            private set;
        }

        public float[] MakingTime
        {
            get;
            private set;
        }

        public BigInteger[] UpgradeCost
        {
            get;
            private set;
        }

        public BigInteger[] Price
        {
            get;
            private set;
        }

        public int IsSuperDrink
        {
            get;
            private set;
        }

        public void ParseDataRow(string dataRowText)
        {
            string[] columnTexts = dataRowText.SplitDataRow();
            int index = 0;
            // Skips column 0; each list column below is split on ',' with no trimming of entries.
            index++;
            Id = int.Parse(columnTexts[index++]);
            PlayerLevel = int.Parse(columnTexts[index++]);
            SceneId = int.Parse(columnTexts[index++]);

            string str = columnTexts[index++];
            string[] splits = str.Split(',');
            // Each id must be an integer; an empty cell gives one empty entry, which int.Parse
            // rejects.
            MaterailIds = System.Array.ConvertAll<string, int>(splits, int.Parse);

            MaxLevel = int.Parse(columnTexts[index++]);

            str = columnTexts[index++];
            splits = str.Split(',');
            // Level thresholds for MakingTime; GetMakingTimeByDrinkLevel scans them from the end,
            // so they are expected in ascending order.
            TimeRelLevel = System.Array.ConvertAll<string, int>(splits, int.Parse);

            str = columnTexts[index++];
            splits = str.Split(',');
            // Needs at least as many entries as TimeRelLevel, because it is indexed by the same
            // position.
            MakingTime = System.Array.ConvertAll<string, float>(splits, s => float.Parse(s, CultureInfo.InvariantCulture));

            str = columnTexts[index++];
            splits = str.Split(',');
            UpgradeCost = new BigInteger[splits.Length];
            for (int i = 0; i < splits.Length; i++)
            {
                UpgradeCost[i] = new BigInteger(splits[i]);
            }

            // Per-level prices: level 1 uses Price[0], so the list needs one entry for each level
            // a drink can reach.
            str = columnTexts[index++];
            splits = str.Split(',');
            Price = new BigInteger[splits.Length];
            for (int i = 0; i < splits.Length; i++)
            {
                Price[i] = new BigInteger(splits[i]);
            }

            IsSuperDrink = int.Parse(columnTexts[index++]);
        }

        private void AvoidJIT()
        {
            new Dictionary<int, DRDrink>();
        }

        /// <summary>
        /// Returns the material rows in MaterailIds order; the capacity of 6 is only the list's
        /// starting size.
        /// </summary>
        public List<DRDrinkLevelup> GetBottleMaterials()
        {
            List<DRDrinkLevelup> lst = new List<DRDrinkLevelup>(6);

            foreach (var itemId in MaterailIds)
            {
                var item = GameEntry.DataTable.GetDataTable<DRDrinkLevelup>().GetDataRow(p => p.Id == itemId);
                lst.Add(item);
            }

            return lst;
        }

        /// <summary>
        /// Uses the fluid colour of the first material only, parsed as an HTML colour string such
        /// as #RRGGBB; the bool result of the parse is not checked.
        /// </summary>
        public Color GetColor()
        {
            List<DRDrinkLevelup> lst = GetBottleMaterials();
            Color color;
            ColorUtility.TryParseHtmlString(lst[0].FluidColor, out color);

            return color;
        }

        /// <summary>
        /// Scans from the last material backwards and returns the first one whose Level is at or
        /// below level, or null if none is. Example: material levels 1, 5 and 10 with level 7
        /// return the level 5 material.
        /// </summary>
        public DRDrinkLevelup GetBottleMaterialByLevel(int level)
        {
            DRDrinkLevelup objDrinkMaterial = null;
            List<DRDrinkLevelup> lst = GetBottleMaterials();
            for (int i = lst.Count - 1; i >= 0; i--)
            {
                if (lst[i].Level <= level)
                {
                    objDrinkMaterial = lst[i];
                    break;
                }
            }

            return objDrinkMaterial;
        }

        /// <summary>
        /// Picks the last threshold at or below level. Example: TimeRelLevel 1,10,20 with level 15
        /// gives index 1 and returns MakingTime[1]. A level below every threshold leaves index at
        /// 0.
        /// </summary>
        public float GetMakingTimeByDrinkLevel(int level)
        {
            int index = 0;
            for (int i = TimeRelLevel.Length - 1; i >= 0; i--)
            {
                index = i;
                if (level >= TimeRelLevel[i])
                {
                    break;
                }
            }

            return MakingTime[index];
        }

        /// <summary>
        /// Base price for the saved drink level plus the price of each material that is unlocked at
        /// that level and has a positive Price. The unscaled counterpart of DrinkPrice.
        /// </summary>
        public BigInteger OrgDrinkPrice()
        {
            BigInteger addPrice = 0;
            int drinklevel = GameEntry.PersistentData.GetDrinkLevel(Id);
            foreach (var materialId in MaterailIds)
            {
                DRDrinkLevelup drinklevelup = GameEntry.DataTable.GetDataTable<DRDrinkLevelup>().GetDataRow(p => p.Id == materialId);
                if (drinklevelup.Price > 0 && drinklevelup.Level <= drinklevel)
                {
                    addPrice += drinklevelup.Price;
                }
            }

            // The saved drink level must be at least 1 and no greater than Price.Length. Example:
            // level 3, Price[2] of 100 and unlocked material prices 0 and 20 give 120.
            return Price[drinklevel - 1] + addPrice;
        }

        /// <summary>
        /// Same sum as OrgDrinkPrice, scaled by BurgerUtility.BurgerPriceFactor.
        /// </summary>
        public BigInteger DrinkPrice()
        {
            float percentage = BurgerUtility.BurgerPriceFactor();

            BigInteger addPrice = 0;
            foreach (var materialId in MaterailIds)
            {
                int drinklevel = GameEntry.PersistentData.GetDrinkLevel(Id);
                DRDrinkLevelup drinklevelup = GameEntry.DataTable.GetDataTable<DRDrinkLevelup>().GetDataRow(p => p.Id == materialId);
                if (drinklevelup.Price > 0 && drinklevelup.Level <= drinklevel)
                {
                    addPrice += drinklevelup.Price;
                }
            }

            int drinkLevel = GameEntry.PersistentData.GetDrinkLevel(Id);
            // The factor becomes whole thousandths and is truncated, so 1.2505 counts as 1250; a
            // sum of 120 then gives 120 * 1250 / 1000 = 150.
            return (Price[drinkLevel - 1] + addPrice) *(int)(percentage*1000f) / 1000;
        }

        /// <summary>
        /// Relies on drink ids being consecutive within a scene; the neighbour is found as Id - 1,
        /// and NextDrink below uses Id + 1.
        /// </summary>
        public DRDrink PreviousDrink()
        {
            return GameEntry.DataTable.GetDataTable<DRDrink>().GetDataRow(p => p.Id == Id - 1 && p.SceneId == this.SceneId);
        }

        public DRDrink NextDrink()
        {
            return GameEntry.DataTable.GetDataTable<DRDrink>().GetDataRow(p => p.Id == Id + 1 && p.SceneId == this.SceneId);
        }

        /// <summary>
        /// Stars are the 1-based position of the highest material unlocked at the saved drink
        /// level, and 0 if none is. Example: material levels 1, 5 and 10 at level 7 give 2.
        /// </summary>
        public int DrinkStar()
        {
            int star = 0;
            List<DRDrinkLevelup> lst = GetBottleMaterials();
            int drinklevel = GameEntry.PersistentData.GetDrinkLevel(Id);
            for (int i = lst.Count - 1; i >= 0; i--)
            {
                if (lst[i].Level <= drinklevel)
                {
                    star = i + 1;
                    break;
                }
            }
            return star;
        }
    }
}
