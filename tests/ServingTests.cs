/*
 * Tests serving: customers paying into coins and score, and that pay being saved and loaded. Other
 * tests cover table parsing under a comma-decimal culture and tray and fill pace measured in
 * seconds. Also covered are the playtime event, the level-up form's two ways out, checkout pay for
 * normal and golden drinks, and how long the speed-up lasts. Full Game runs drive commands and
 * read stats. StartHere tests reach GameEntry and BurgerUtility statics directly, so statics left
 * by earlier tests in the process have to be reset.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

namespace SynoMex.Tests
{
    public class ServingTests
    {
        [Fact]
        public void CustomersAreServedAndTheSaveKeepsWhatTheyPaid()
        {
            long coins;
            string saveFolder;
            using (var game = new Game())
            {
                // A fresh save starts with no coins.
                Assert.Equal(0, game.Stat("coins"));
                game.Play("wait 90");
                Assert.Contains("Customer x", game.Screen("entities Customer"));
                coins = game.Stat("coins");
                Assert.True(coins > 0);
                // Nothing has been spent, so the score equals the coins earned.
                Assert.Equal(coins, game.Stat("score"));
                Assert.Equal(coins.ToString(), game.Save()["CoinCount"]);
                saveFolder = game.SaveFolder;
            }
            // Reloading the same folder brings back the saved coins.
            using (var again = new Game(saveFolder))
                Assert.Equal(coins, again.Stat("coins"));
        }

        [Fact]
        public void ADeviceWritingDecimalsWithACommaReadsTheTablesAlike()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            // de-DE writes decimals with a comma. The old culture is restored in finally so later
            // tests in this process parse as before.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Game.StartHere();
                Customer customer = GameEntry.Entity.GetAllLoadedEntities().Select(e => e.Logic).OfType<Customer>().Single();
                UnityEngine.Vector3 from = customer.transform.position;
                Player.Program.Wait(0.1f);
                // Customer_Movement 0.05 a frame: three frames on the way to the seat, not a jump.
                Assert.InRange(UnityEngine.Vector3.Distance(from, customer.transform.position), 0.14f, 0.16f);
                Player.Program.Wait(12);
                // the first drink, 101 at 5 coins, twice that when golden
                Assert.Contains(GameEntry.PersistentData.GetCoinCount().ToString(), new[] { "5", "10" });
            }
            finally { CultureInfo.CurrentCulture = culture; }
        }

        [Fact]
        public void TraysAndFillsKeepTheirPaceInSecondsWhateverTheFrameRate()
        {
            Game.StartHere();
            Player.Program.Wait(4);
            float speed = BurgerUtility.BurgerConveyorSpeed();
            // Picks a tray that is already on the visible belt (below y = 0) and not preloading,
            // so it moves for the whole half second.
            Tray tray = GameEntry.Entity.GetAllLoadedEntities().Select(e => e.Logic).OfType<Tray>().First(t => !t.IsPreloading && t.transform.position.y < 0);
            float y = tray.transform.position.y;
            Player.Program.Wait(0.5f);
            // In 0.5 s the tray should move half of the per-second belt speed, to two decimal
            // places.
            Assert.Equal(speed / 2, tray.transform.position.y - y, 2);

            // A bottle art 3 units high fills in the drink's making time all the same.
            Bottle filling = null;
            // Polls every 1/30 s for up to 600 frames (20 s) to find a bottle that has only begun
            // filling, so half a second more cannot fill it up.
            for (int i = 0; i < 600 && filling == null; i++, Player.Program.Wait(1 / 30f))
                filling = GameEntry.Entity.GetAllLoadedEntities().Select(e => e.Logic).OfType<Bottle>().FirstOrDefault(b => b.IsFilling() && b.Value < 0.2f);
            // Gives the bottle a 120 × 300 sprite rect and no material, then runs SetupBottle
            // again so the fill uses this art.
            filling.GetComponent<UnityEngine.SpriteRenderer>().sprite.rect = new UnityEngine.Rect(0, 0, 120, 300);
            filling.Material = null;
            filling.SetupBottle();
            float value = filling.Value;
            Player.Program.Wait(0.5f);
            // The fill should advance by 0.5 s divided by drink 101's level-1 making time.
            Assert.Equal(0.5f / filling.Drink.GetMakingTimeByDrinkLevel(1), filling.Value - value, 2);
        }

        [Fact]
        public void PlayTimeIsSentAtTheStartAndEveryMinute()
        {
            using var game = new Game();
            game.Play("wait 130");
            // Over 130 seconds the event is sent at the start, at 60 s and at 120 s. The split
            // yields one more piece than the number of matches.
            Assert.Equal(3, game.Output.ToString().Split("SendCustomEvent playtime").Length - 1);
        }

        [Fact]
        public void EachUnlockedStationServesTheCustomerAndScoreGrowsWithTheCoins()
        {
            // Level 3 with stations 102 and 103 unlocked, so the first customer's order spans
            // three stations.
            using var game = new Game(save: new Dictionary<string, object>
            {
                ["Player_Level"] = 3, ["WorkStationStatus_DrinkId102"] = 1, ["WorkStationStatus_DrinkId103"] = 1,
                ["CoinCount"] = "1000", ["TotalScore"] = "7",
            });
            game.Play("wait 20");
            long earned = game.Stat("score") - 7;
            // The first customer orders one drink of each station: 5 + 20 + 60.
            Assert.True(earned >= 85, "earned " + earned);
            // Coins and score rise by the same amount, so the coin total is 1000 plus what the
            // score gained.
            Assert.Equal(1000 + earned, game.Stat("coins"));
        }

        [Fact]
        public void TheSpeedUpButtonPassesItsGuideStep()
        {
            using var game = new Game();
            Assert.NotEqual("1", game.Save().GetValueOrDefault("Guide_10"));
            Assert.DoesNotContain("no active button", game.Play("click Button_Manual_101"));
            Assert.Equal("1", game.Save()["Guide_10"]);
        }

        /// <summary>
        /// With 1600 score at level 4 the level button shows, and the form offers +800. Claiming
        /// pays 1000 + 800 = 1800 without an interstitial. Closing keeps 1000 and shows an
        /// interstitial. Either way the level becomes 5 and TotalScore is reset to "0".
        /// </summary>
        [Theory]
        [InlineData("Button_LevelUpClaim", 1800, false)]
        [InlineData("Button_CloseLevelUp", 1000, true)]
        public void TheLevelButtonRaisesTheLevelAndTheFormPaysTheReward(string button, long coins, bool interstitial)
        {
            using var game = new Game(save: new Dictionary<string, object>
            {
                ["Player_Level"] = 4, ["TotalScore"] = "1600", ["CoinCount"] = "1000",
            });
            // Carriage returns are removed so the "\n" in the match works whatever the line
            // endings.
            Assert.Contains("button Image_Button\n", game.Play("screen").Replace("\r", ""));
            string screen = game.Play("click Image_Button\nwait 1\nscreen");
            Assert.Contains("form LevelUpForm", screen);
            Assert.Contains("text Text_Level: Level 5", screen);
            Assert.Contains("text Text_Reward: +800", screen);
            Assert.DoesNotContain("button Image_Button\n", screen.Replace("\r", ""));
            screen = game.Play("click " + button + "\nwait 1\nscreen");
            Assert.DoesNotContain("form LevelUpForm", screen);
            Assert.Equal(coins, game.Stat("coins"));
            Assert.Equal(interstitial, game.Output.ToString().Contains("ShowInterstitialAD"));
            var save = game.Save();
            Assert.Equal("5", save["Player_Level"]);
            Assert.Equal("0", save["TotalScore"]);
            Assert.Equal(coins.ToString(), save["CoinCount"]);
        }

        [Fact]
        public void TheLevelButtonStaysHiddenBelowTheTarget()
        {
            using var game = new Game(save: new Dictionary<string, object> { ["Player_Level"] = 4, ["TotalScore"] = "1599" });
            Assert.Contains("no active button Image_Button", game.Play("click Image_Button\nwait 1"));
            Assert.Equal(4, game.Stat("level"));
            Assert.Equal(1599, game.Stat("score"));
        }

        // Drink 101 costs 5 at level 1; 107 is scene 1's super drink, paid by the player level's SuperDrink.
        [Theory]
        [InlineData(101, false, 0, "2", 5)]
        [InlineData(101, true, 0, "2", 10)]
        [InlineData(101, true, 0, "2.5", 12)]
        [InlineData(107, false, 5, "2", 700)]
        [InlineData(107, true, 0, "2", 0)]
        public void ACheckoutPaysTheDrinkIntoCoinsAndScore(int drinkId, bool golden, int level, string goldenDrink, long paid)
        {
            Game.StartHere();
            Player.Program.Wait(1);
            // The pay factors are statics that an earlier game in this process may have raised.
            BurgerUtility.LobbyFactor = BurgerUtility.AdEarning = 1;
            // Re-parses the GoldenDrink row from a tab-separated line holding this row's
            // multiplier. At 2.5 drink 101 pays 5 × 2.5 = 12.5, kept as 12.
            GameEntry.DataTable.GetDataTable<DRParam>().GetDataRow(p => p.Name == "GoldenDrink").ParseDataRow("\t28\tGoldenDrink\t" + goldenDrink);
            GameEntry.PersistentData.SetPlayerLevel(level);
            GameEntry.PersistentData.SetCoinCount((BigInteger)1000);
            GameEntry.PersistentData.SetScore((BigInteger)7);
            // The event is taken from GameFramework's reference pool. Fire queues it, and the
            // short wait lets the handler pay before the totals are read.
            var checkout = GameFramework.ReferencePool.Acquire<BurgerCheckOutEvent>();
            checkout.Drink = GameEntry.DataTable.GetDataTable<DRDrink>().GetDataRow(drinkId);
            checkout.IsGolden = golden;
            GameEntry.Event.Fire(this, checkout);
            Player.Program.Wait(0.1f);
            Assert.Equal((1000 + paid).ToString(), GameEntry.PersistentData.GetCoinCount().ToString());
            Assert.Equal((7 + paid).ToString(), GameEntry.PersistentData.GetScore().ToString());
        }

        [Fact]
        public void TheSpeedUpEndsForEveryBottleAfterThreeAndAHalfSeconds()
        {
            Game.StartHere();
            Player.Program.Wait(1);
            Bottle[] Bottles() => GameEntry.Entity.GetAllLoadedEntities().Select(e => e.Logic).OfType<Bottle>().ToArray();
            Player.Program.Run("click Button_Manual_101", TextWriter.Null);
            // The speed-up applies only to bottles of the clicked drink: 101 runs at 2 and 102
            // stays at 1.
            Assert.All(Bottles().Where(b => b.Drink.Id == 101), b => Assert.Equal(2, b.SpeedFac));
            Assert.All(Bottles().Where(b => b.Drink.Id == 102), b => Assert.Equal(1, b.SpeedFac));
            // Kept up while the first customers' bottles fill, so sped-up bottles are served, hidden and shown again.
            for (int i = 0; i < 30; i++)
            {
                Player.Program.Run("click Button_Manual_101", TextWriter.Null);
                Player.Program.Wait(0.5f);
            }
            // 3.6 s is just past the 3.5 s the boost lasts after the last click.
            Player.Program.Wait(3.6f);
            for (int i = 0; i < 40; i++)
            {
                // Bottles filled during the boost may still ride to their customer; none waiting to be filled is fast.
                Assert.All(Bottles().Where(b => !b.IsFull), b => Assert.Equal(1, b.SpeedFac));
                Player.Program.Wait(1);
            }
        }
    }
}
