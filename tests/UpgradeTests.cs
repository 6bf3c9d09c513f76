/*
 * Tests drink-station level-ups, station unlocks and the price, speed and customer stall upgrades.
 * Each test starts the game on a save, clicks buttons and checks the screen, the saved values and
 * the factors read from BurgerUtility. Start writes a fresh prefs file in its own temp folder and
 * can run a hook after startup. Run captures the output of each command.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace SynoMex.Tests
{
    public class UpgradeTests
    {
        [Fact]
        public void DrinkStationAndStallUpgradesAreBoughtAndSaved()
        {
            using var game = new Game(save: new Dictionary<string, object> { ["Player_Level"] = 2, ["CoinCount"] = "1000", ["Drink101_Level"] = 3 });
            // Two level-ups take drink 101 from level 3 to 5, and station 102 is unlocked at
            // player level 2.
            game.Play("wait 1\nclick Button_LevelUp_101\nclick Button_LevelUp_101\nclick Button_Unlock_102\nwait 2");
            foreach (string button in new[] { "Price", "Speed", "Customer" })
                game.Play($"click Button_{button}Upgrade\nclick Button_{button}Upgrade");
            game.Play("wait 1");
            Assert.Contains("Text_Level LV.5; Text_Cost 29; Image_Star S_image_two_star", game.Screen("station WorkStation_101"));
            Assert.Contains("button Button_LevelUp_102", game.Screen("station WorkStation_102"));
            Assert.Equal("text Text_PriceFactor: x1.2", game.Screen("text Text_PriceFactor"));
            Assert.Equal("text Text_Frequency: 7/min", game.Screen("text Text_Frequency"));
            long score = game.Stat("score");
            var save = game.Save();
            // The sum traces as 1000 − 17 − 22 for the two level-ups, minus 15 + 26 for each of
            // the three stall upgrades bought twice, plus the coins earned while playing.
            Assert.Equal((1000 - 17 - 22 - 3 * (15 + 26) + score).ToString(), save["CoinCount"]);
            Assert.Equal("5", save["Drink101_Level"]);
            Assert.Equal("1", save["WorkStationStatus_DrinkId102"]);
            foreach (string key in new[] { "UpgradePriceLevel_1", "UpgradeSpeedLevel_1", "CustomerUpgradeLevel_1" })
                Assert.Equal("2", save[key]);
        }

        // Starts the game in the tests' own context on a save holding these values.
        static string Start(string prefs, Action before = null)
        {
            string folder = Path.Combine(Path.GetTempPath(), "synomex-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // Each prefs line reads "type key value", with i for an int and s for a string. Every
            // space becomes a tab, so no value can contain a space.
            File.WriteAllText(Path.Combine(folder, "PlayerPrefs.txt"), prefs.Replace(' ', '\t'));
            Player.Program.Start(folder);
            Player.Program.Wait(1);
            // The hook runs after startup and before the test's first command.
            before?.Invoke();
            return folder;
        }

        static string Run(string commands)
        {
            var output = new StringWriter();
            TextWriter console = Console.Out;
            // Console output is captured too, and the finally block restores the console even if a
            // command throws.
            Console.SetOut(output);
            try
            {
                foreach (string line in commands.Split('\n'))
                    Player.Program.Run(line, output);
            }
            finally { Console.SetOut(console); }
            return output.ToString();
        }

        /// <summary>
        /// Level 19 with 2000 coins pays 1100 to reach the maximum of 20. At level 20 there is no
        /// button left. At level 3, 16 coins are one short of the 17 cost, so nothing changes.
        /// </summary>
        [Theory]
        [InlineData(3, 1000, "", 4, 983, "S_image_one_star")]
        [InlineData(4, 1000, "", 5, 978, "S_image_two_star")]
        [InlineData(9, 1000, "", 10, 918, "S_image_three_star")]
        [InlineData(19, 2000, "", 20, 900, "Panel_LevelMax MAX; Image_Star S_image_four_star")]
        [InlineData(20, 2000, "no active button Button_LevelUp_101", 20, 2000, "Panel_LevelMax MAX; Image_Star S_image_four_star")]
        [InlineData(3, 16, "", 3, 16, "S_image_one_star")]
        public void ALevelUpPaysTheCostOfTheLevelUpToMaxLevelAndGivesAStarAtAMaterialLevel(int level, int coins, string said, int newLevel, int newCoins, string shown)
        {
            Start($"i Player_Level 2\ns CoinCount {coins}\ni Drink101_Level {level}");
            Assert.Equal(said, Run("click Button_LevelUp_101").Trim());
            Assert.Equal(newLevel, GameEntry.PersistentData.GetDrinkLevel(101));
            Assert.Equal(newCoins.ToString(), GameEntry.PersistentData.GetCoinCount().ToString());
            Assert.Contains($"Text_Level LV.{newLevel}; ", Run("screen"));
            Assert.Contains(shown, Run("screen").Split('\n').First(l => l.StartsWith("station WorkStation_101")));
        }

        [Theory]
        [InlineData(1, 102, "no active button Button_Unlock_102", "Unlocks at Lv.2")]
        [InlineData(2, 102, "", "Button_LevelUp_102")]
        [InlineData(2, 103, "no active button Button_Unlock_103", "Unlocks at Lv.3")]
        public void AStationUnlocksFromItsDrinksPlayerLevel(int playerLevel, int drinkId, string said, string shown)
        {
            Start($"i Player_Level {playerLevel}");
            Assert.Equal(said, Run($"click Button_Unlock_{drinkId}").Trim());
            Run("wait 2");
            Assert.Contains(shown, Run("screen").Split('\n').First(l => l.StartsWith($"station WorkStation_{drinkId}")));
            // The station counts as unlocked only when the click printed nothing.
            Assert.Equal(said == "", GameEntry.PersistentData.WorkStationIsUnlock(drinkId));
        }

        [Fact]
        public void ALevelUpOffersTheUnlockOfEveryStationTheLevelReaches()
        {
            // A total score of 400 raises the player past level 2. Stations 102 and 103 are then
            // both offered for unlock, and 103 needs Lv.3.
            using var game = new Game(save: new Dictionary<string, object> { ["Player_Level"] = 2, ["CoinCount"] = "0", ["TotalScore"] = "400" });
            game.Play("wait 1\nclick Image_Button\nwait 1\nclick Button_LevelUpClaim\nwait 1");
            Assert.Contains("button Button_Unlock_102", game.Screen("station WorkStation_102"));
            Assert.Contains("button Button_Unlock_103", game.Screen("station WorkStation_103"));
        }

        [Fact]
        public void AtLevelZeroTheFactorsAreTheDefaultParams()
        {
            Start("i Player_Level 0");
            Assert.Equal(1.0f, BurgerUtility.BurgerPriceFactor());
            Assert.Equal(0.1f, BurgerUtility.GoldenBurgerRatio());
            Assert.Equal(2f * 1.0f, BurgerUtility.BurgerConveyorSpeed());
            Assert.Equal(25f * 10, BurgerUtility.BurgerGap());
            Assert.Equal(6f, BurgerUtility.CustomerRatio());
            Assert.Equal(3, BurgerUtility.MaxCustomerNumber());
        }

        [Fact]
        public void TheStallUpgradesRaisePayBeltSpeedAndArrivalsUntilCoinsFallShort()
        {
            Start("i Player_Level 5\ns CoinCount 80");
            // The purchases cost 15 + 26 for the two price upgrades plus 15 each for speed and
            // customer, so 80 − 71 = 9 coins remain.
            Assert.DoesNotContain("interactable", Run("click Button_PriceUpgrade\nclick Button_PriceUpgrade\nclick Button_SpeedUpgrade\nclick Button_CustomerUpgrade\nwait 0.5"));
            // A second speed or customer upgrade would cost 26, which is more than the 9 coins
            // left.
            Assert.Equal("button Button_SpeedUpgrade is not interactable", Run("click Button_SpeedUpgrade").Trim());
            Assert.Equal("button Button_CustomerUpgrade is not interactable", Run("click Button_CustomerUpgrade").Trim());
            Assert.Equal("9", GameEntry.PersistentData.GetCoinCount().ToString());
            Assert.Equal(new[] { 2, 1, 1 }, new[] { GameEntry.PersistentData.GetBurgerPriceLevel(), GameEntry.PersistentData.GetSpeedLevel(), GameEntry.PersistentData.GetCustomerUpgradeLevel() });
            // At price level 2 the factor is 1.2, as the first test's screen shows.
            Assert.Equal("6", GameEntry.DataTable.GetDataTable<DRDrink>().GetDataRow(101).DrinkPrice().ToString());
            // Speed level 1 multiplies the base belt speed of 2 by 1.1, and customer level 1
            // raises the ratio from 6 to 6.5.
            Assert.Equal(2f * 1.1f, UnityEngine.Object.FindObjectOfType<HorizontalConveyor>().Speed, 4);
            Assert.Equal(6.5f, BurgerUtility.CustomerRatio());
        }

        /// <summary>
        /// The ad appears only at level 5 with no NoAd flag and the last ad 61 seconds back. Level
        /// 3, the flag, or an ad only 5 seconds back each prevent it.
        /// </summary>
        [Theory]
        [InlineData(5, 0, -61, true)]
        [InlineData(3, 0, -61, false)]
        [InlineData(5, 1, -61, false)]
        [InlineData(5, 0, -5, false)]
        public void AnUpgradeAsksForAnInterstitialAboveTheAdLevelWithoutNoAdOnceTheIntervalIsOver(int playerLevel, int noAd, int lastAdSeconds, bool shown)
        {
            Start($"i Player_Level {playerLevel}\ns CoinCount 1000\ni NoAdFlag {noAd}", () => Global.IntAdShowTime = DateTime.Now.AddSeconds(lastAdSeconds));
            Assert.Equal(shown, Run("click Button_SpeedUpgrade\nwait 0.5").Contains("[android] ShowInterstitialAD"));
        }
    }
}
