/*
 * Checks that the data tables load and agree with each other. One drink row is compared with its
 * raw tab-separated file. Then every DR row type must have rows, the links between tables must
 * hold, per-scene level tables must be numbered 1..n, parameter values must parse, and referenced
 * entity ids must exist. Rows and Param are shortcuts into GameEntry.DataTable after StartHere has
 * loaded the tables.
 */
using System;
using System.IO;
using System.Linq;
using GameFramework.DataTable;
using Xunit;

namespace SynoMex.Tests
{
    public class DataTests
    {
        static T[] Rows<T>() where T : IDataRow => GameEntry.DataTable.GetDataTable<T>().GetAllDataRows();

        static string Param(string name)
        {
            DRParam row = GameEntry.DataTable.GetDataTable<DRParam>().GetDataRow(p => p.Name == name);
            // Fails with the parameter's name when its row is missing, rather than with a null
            // error later.
            Assert.True(row != null, "no DRParam " + name);
            return row.Value;
        }

        static void IdsAreLevels(int[] ids, string table) =>
            Assert.True(ids.OrderBy(i => i).SequenceEqual(Enumerable.Range(1, ids.Length)), table + " ids are not 1..n");

        [Fact]
        public void ADrinkRowIsReadFromItsTableTextListsIncluded()
        {
            Game.StartHere();
            // Takes the file line whose second column is 101, so the cells line up with the file's
            // columns; list cells are compared with the row's values joined by commas.
            string[] cells = File.ReadAllLines(Path.Combine(UnityEngine.Host.AssetsRoot, AssetUtility.GetDataTableAsset("Drink")))
                .Select(l => l.Split('\t')).First(c => c[1] == "101");
            DRDrink row = GameEntry.DataTable.GetDataTable<DRDrink>().GetDataRow(101);
            Assert.Equal(int.Parse(cells[3]), row.SceneId);
            Assert.Equal(cells[4], string.Join(",", row.MaterailIds));
            Assert.Equal(cells[6], string.Join(",", row.TimeRelLevel));
            Assert.Equal(cells[7], string.Join(",", row.MakingTime));
            Assert.Equal(cells[8], string.Join(",", row.UpgradeCost));
            Assert.Equal(cells[9], string.Join(",", row.Price));
            // Price has one entry per level.
            Assert.Equal(row.MaxLevel, row.Price.Length);
        }

        [Fact]
        public void EveryTableLoadsAtTheStartAndTheTiesBetweenTablesHold()
        {
            // A full game start in its own load context must print no exception while the tables
            // load.
            using (var game = new Game())
            {
                game.Play("wait 1");
                Assert.DoesNotContain("[Exception]", game.Output.ToString());
            }
            Game.StartHere();
            // Each DR row type in the game assembly is found by reflection and must have at least
            // one row, so a new table is covered without being listed here.
            foreach (Type type in typeof(GameEntry).Assembly.GetTypes().Where(t => t.Name.StartsWith("DR") && typeof(IDataRow).IsAssignableFrom(t)))
            {
                object table = GameEntry.DataTable.GetType().GetMethod("GetDataTable").MakeGenericMethod(type).Invoke(GameEntry.DataTable, null);
                Assert.True(table != null && (int)table.GetType().GetProperty("Count").GetValue(table) > 0, type.Name + " has no rows");
            }

            foreach (DRDrink drink in Rows<DRDrink>())
                Assert.True(drink.Id / 100 == drink.SceneId && drink.Id % 100 >= 1, "drink " + drink.Id);
            DRDiamond[] diamonds = Rows<DRDiamond>();
            Assert.Equal(4, diamonds.Length);
            for (int i = 0; i < 4; i++)
                Assert.Equal(diamonds[i].Id, Rows<DRIAP>().Single(p => p.ProductId == "burger.tapper.diamond." + (i + 1)).Id);
            foreach (string product in new[] { "freshgift.1", "freshgift.2", "freshgift.3", "manager.1", "manager.2" })
                Assert.Single(Rows<DRIAP>(), p => p.ProductId == "burger.tapper." + product);
            Assert.Equal(new[] { 11, 12, 21, 22 }, Rows<DREarning>().Select(e => e.Id).OrderBy(i => i));

            foreach (DRScene scene in Rows<DRScene>())
            {
                Assert.Contains(Rows<DRChallenge>(), c => c.SceneId == scene.Id);
                foreach (TreasureType type in Enum.GetValues(typeof(TreasureType)))
                    Assert.Single(Rows<DRTreasure>(), t => t.SceneId == scene.Id && t.TreasureType == type);
                IdsAreLevels(Rows<DRCustomerUpgrade>().Where(r => r.SceneId == scene.Id).Select(r => r.Level).ToArray(), "CustomerUpgrade " + scene.Id);
                IdsAreLevels(Rows<DRPriceUpgrade>().Where(r => r.SceneId == scene.Id).Select(r => r.Level).ToArray(), "PriceUpgrade " + scene.Id);
                IdsAreLevels(Rows<DRSpeedUpgrade>().Where(r => r.SceneId == scene.Id).Select(r => r.Level).ToArray(), "SpeedUpgrade " + scene.Id);
                // Each scene needs at least Level minus DiamondUnlockLevel diamond unlock costs,
                // all of them ints.
                Assert.True(scene.DiamondUnlockCost.Split(',').Select(int.Parse).Count() >= scene.Level - scene.DiamondUnlockLevel, "scene " + scene.Id);
            }
            IdsAreLevels(Rows<DRPlayerLevel>().Select(r => r.Id).ToArray(), "PlayerLevel");
            IdsAreLevels(Rows<DRCoin>().Select(r => r.Id).ToArray(), "Coin");
            IdsAreLevels(Rows<DRSuperDrink>().Select(r => r.Id).ToArray(), "SuperDrink");
            IdsAreLevels(Rows<DRVipLevel>().Select(r => r.Id).ToArray(), "VipLevel");
            foreach (DRChallenge challenge in Rows<DRChallenge>())
                Assert.NotEmpty(challenge.GetRewards());

            // Entity ids 5, 7 and 8, and every scene background, customer and challenge prefab id,
            // must have a DREntity row.
            int[] entities = new[] { 5, 7, 8 }.Concat(Rows<DRScene>().Select(s => s.BackgroundId))
                .Concat(Rows<DRCustomer>().Select(c => c.EntityId)).Concat(Rows<DRChallenge>().Select(c => c.PrefabId)).ToArray();
            foreach (int id in entities)
                Assert.True(GameEntry.DataTable.GetDataTable<DREntity>().HasDataRow(id), "no DREntity " + id);

            // Params read as ints must parse as one; a name appearing in two lists must parse both
            // ways.
            foreach (string name in new[] { "Advertisement_Drink", "Advertisement_Interstitial", "Advertisement_level", "Advertisement_Time_Disppear",
                "Challenge_ColdTime", "Challenge_Time", "Defalut_Customer_Number", "FreshGift_Show_Level", "Offline_Reward", "Operation_SpeedUp",
                "Shop_FreeDiamonds_ColdTime", "Shop_FreeDiamonds_Quantity", "Shop_FreeDiamonds_TimePerDay", "Shop_Manager_Lobby_Multiple",
                "Shop_Manager_Night_Multiple", "Version", "Defalut_Speed_Spacing" })
                int.Parse(Param(name));
            foreach (string name in new[] { "FreshGift_Show_Ratio", "Defalut_Price_Multiple", "Defalut_Price_GoldenRatio", "Conveyer_Speed",
                "Conveyer_Spacing", "Defalut_Speed_Conveyer", "Customer_Movement", "Defalut_Customer_Frequency", "Defalut_Speed_Spacing" })
                float.Parse(Param(name));
            decimal.Parse(Param("GoldenDrink"));
            decimal.Parse(Param("Defalut_Customer_Frequency"));
            // These must be comma lists of exactly two ints; the next two must have three.
            foreach (string name in new[] { "Challenge_CustomeShow", "Advertisement_Time_Interval", "Advertisement_Type", "Defalut_Resource" })
                Assert.Equal(2, Param(name).Split(',').Select(int.Parse).Count());
            foreach (string name in new[] { "Shop_BuyCoins_Less", "Shop_BuyCoins_More" })
                Assert.Equal(3, Param(name).Split(',').Select(int.Parse).Count());
            // Rows 25 and 26 are looked up by id rather than by name and must hold ints.
            foreach (int id in new[] { 25, 26 })
                int.Parse(GameEntry.DataTable.GetDataTable<DRParam>().GetDataRow(id).Value);
        }
    }
}
