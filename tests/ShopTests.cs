/*
 * Tests the shop: coin packs priced in diamonds, daily counters, free gems with a cooldown, paid
 * purchases, the new-player gift popup, and bought items reaching the stall's pay. Save builds a
 * level-5 save with 100000 coins and the given diamonds, and the extra pairs override or add keys.
 * Paying sets a static flag before start so purchases succeed. Without it every purchase fails.
 * The saved counters pair a count with a date, and the date format differs per key, which is why
 * Today and Time exist.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Xunit;

namespace SynoMex.Tests
{
    public class ShopTests
    {
        /// <summary>
        /// The date format used by the BuyDiamondCount_ keys, stored as "date,count".
        /// </summary>
        static readonly string Today = DateTime.Now.ToString("yyyyMMdd");

        static Dictionary<string, object> Save(int diamonds, params (string, object)[] more)
        {
            var save = new Dictionary<string, object> { ["Player_Level"] = 5, ["CoinCount"] = "100000", ["DiamondCount"] = diamonds };
            foreach (var (key, value) in more) save[key] = value;
            return save;
        }

        static string Time(DateTime t) => t.ToString("yyyy-MM-dd HH:mm:ss");

        static Game Paying(Dictionary<string, object> save) =>
            new Game(save: save, beforeStart: g => g.SetStatic("Android.AndroidActivity", "PayForPurchases", true));

        [Fact]
        public void CoinsCostMoreDiamondsEachBuyAndAreRefusedWhenDiamondsAreShort()
        {
            using var game = new Game(save: Save(45));
            // The low pack costs 10 diamonds, then 20, and then shows 30. So 45 - 10 - 20 leaves
            // 15, too few for the high pack. Coins rise by at least 3600 for the two buys.
            string shown = game.Play("wait 3\nclick Image_Button_Shop\nwait 2\nclick Button_TabShop\nwait 1\n"
                + "click Button_LowCoin\nwait 1\nclick Button_LowCoin\nwait 1\nclick Button_HighCoin\nwait 0.3\nscreen");
            Assert.Contains("Text_Tip: Not enough diamonds", shown);
            Assert.Contains("Text_Price: 30", shown);
            Assert.Equal(15, game.Stat("diamonds"));
            Assert.True(game.Stat("coins") >= 103600);
            var saved = game.Save();
            Assert.StartsWith("2,", saved["BuyCoinsTimes_Low"]);
            Assert.False(saved.ContainsKey("BuyCoinsTimes_High"));
        }

        [Fact]
        public void TheMainFormShowsTheBoughtCoinsOnceTheShopCloses()
        {
            using var game = new Game(save: Save(100));
            game.Play("wait 2\nclick Image_Button_Shop\nwait 1\nclick Button_TabShop\nwait 1\nclick Button_LowCoin\nwait 1\nclick Button_CloseShop\nwait 1");
            Assert.Equal("text Text_Coin: 101K", game.Screen("text Text_Coin"));
            // The shop opens again on the page it was closed on, and sells from it.
            game.Play("click Image_Button_Shop\nwait 1\nclick Button_LowCoin\nwait 1");
            Assert.True(game.Stat("coins") >= 103600);
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        public void DailyCountersResetOnANewDay(int daysAgo)
        {
            DateTime day = DateTime.Today.AddDays(-daysAgo);
            // Seeds the counters as already used on the given day. Coin buys take
            // "count,yyyy/MM/dd", diamond buys "yyyyMMdd,count", and free gems a count plus a
            // time.
            using var game = new Game(save: Save(50, ("BuyCoinsTimes_Low", "7," + day.ToString("yyyy/MM/dd")),
                ("BuyDiamondCount_0", day.ToString("yyyyMMdd") + ",5"), ("GotFreeDiamondTimes", 3), ("FreeDiamondTime", Time(day))));
            string gifts = game.Play("wait 3\nclick Image_Button_Shop\nwait 2\nscreen");
            string coins = game.Play("click Button_TabShop\nwait 1\nscreen");
            bool sameDay = daysAgo == 0;
            Assert.Equal(sameDay, gifts.Contains("button Button_Diamond1 (not interactable)"));
            Assert.Equal(sameDay, gifts.Contains("Text_More: No more free gems today"));
            Assert.Equal(sameDay, gifts.Contains("button Button_FreeDiamond (not interactable)"));
            // After seven buys the same day the low pack costs 30. A new day resets it to 10.
            Assert.Contains(sameDay ? "Text_Price: 30\n  text Text_LowCoin" : "Text_Price: 10\n  text Text_LowCoin", coins);
        }

        [Theory]
        [InlineData(0, 1, 2)]
        [InlineData(1, 0, 3)]
        [InlineData(0, 0, 3)]
        public void FreeGemsTakenCountFromNoneOnANewCalendarDay(int monthsAgo, int daysAgo, int taken)
        {
            // A new calendar day resets the count even on the same day of another month. A new day
            // pays 5 gems (55) and restarts the count at "1". Three taken today leaves it at "3".
            bool newDay = monthsAgo + daysAgo > 0;
            using var game = new Game(save: Save(50, ("GotFreeDiamondTimes", taken), ("FreeDiamondTime", Time(DateTime.Today.AddMonths(-monthsAgo).AddDays(-daysAgo)))));
            string shown = game.Play("wait 3\nclick Image_Button_Shop\nwait 2\nclick Button_FreeDiamond\nwait 1\nscreen");
            Assert.Equal(!newDay, shown.Contains("Text_More: No more free gems today"));
            Assert.Equal(newDay ? 55 : 50, game.Stat("diamonds"));
            Assert.Equal(newDay ? "1" : "3", game.Save()["GotFreeDiamondTimes"]);
        }

        [Theory]
        [InlineData(239, false)]
        [InlineData(241, true)]
        public void FreeGemsComeByVideoOnceTheCooldownFromTheTableIsOver(int minutesAgo, bool granted)
        {
            // 239 minutes is still inside a 240-minute cooldown and 241 is past it. A granted gem
            // restarts the countdown at about 03:59:5x.
            using var game = new Game(save: Save(50, ("GotFreeDiamondTimes", 0), ("FreeDiamondTime", Time(DateTime.Now.AddMinutes(-minutesAgo)))));
            string shown = game.Play("wait 3\nclick Image_Button_Shop\nwait 2\nclick Button_FreeDiamond\nwait 1\nscreen");
            Assert.Equal(granted ? 55 : 50, game.Stat("diamonds"));
            Assert.Contains("button Button_FreeDiamond (not interactable)", shown);
            if (granted) Assert.Contains("Text_CD: 03:59:5", shown);
            Assert.Equal(granted ? "1" : "0", game.Save()["GotFreeDiamondTimes"]);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void PurchasesGrantWhatIsBoughtOnlyWhenBillingPays(bool paid)
        {
            // Four diamond-pack buys already made today. A paid buy makes it five and disables the
            // button.
            var save = Save(50, ("BuyDiamondCount_1", Today + ",4"));
            using var game = paid ? Paying(save) : new Game(save: save);
            string shown = game.Play("wait 3\nclick Image_Button_Shop\nwait 2\nclick Button_Diamond2\nwait 1\nclick Button_NoAd\nwait 1\n"
                + "click Button_NewGift\nwait 1\nscreen\nclick Button_TabShop\nwait 1\nclick Button_Lobby\nwait 1\nclick Button_Duty\nwait 1");
            Assert.Equal(paid, shown.Contains("button Button_Diamond2 (not interactable)"));
            Assert.Equal(!paid, shown.Contains("Text_Tip: Purchase failed"));
            // Paid purchases add 330 + 30 + 150 diamonds to the starting 50.
            Assert.Equal(paid ? 50 + 330 + 30 + 150 : 50, game.Stat("diamonds"));
            var saved = game.Save();
            Assert.Equal(paid ? Today + ",5" : Today + ",4", saved["BuyDiamondCount_1"]);
            foreach (string flag in new[] { "NoAdFlag", "NewPlayerGiftFlag", "LobbyBoughtFlag", "DutyBoughtFlag" })
                Assert.Equal(paid, saved.TryGetValue(flag, out string v) && v == "1");
        }

        [Fact]
        public void TheGiftPopupClosesAndWhenBoughtPaysItsDiamondsAndNoLongerShows()
        {
            using var game = Paying(Save(50));
            game.Play("wait 3");
            // Leaves and returns by pausing 30 s up to 30 times, and returns the first screen
            // showing the gift. Returns "" if the gift never shows.
            string ReturnUntilGift()
            {
                for (int i = 0; i < 30; i++)
                {
                    string shown = game.Play("pause 30\nwait 2\nscreen");
                    if (shown.Contains("form FreshGift")) return shown;
                }
                return "";
            }
            Assert.Contains("Text_GiftDiamond: 100", ReturnUntilGift());
            Assert.DoesNotContain("form FreshGift", game.Play("click Button_GiftClose\nwait 2\nscreen"));
            ReturnUntilGift();
            Assert.DoesNotContain("form FreshGift", game.Play("click Button_GiftBuy\nwait 2\nscreen"));
            Assert.Equal(150, game.Stat("diamonds"));
            // Once bought, the gift does not show again in any of the 30 returns.
            Assert.Equal("", ReturnUntilGift());
            Assert.Equal("1", game.Save()["NewPlayerGiftFlag"]);
        }

        [Fact]
        public void WhatTheShopSellsReachesTheStallAndItsPay()
        {
            Game.StartHere();
            var output = new StringWriter();
            // Runs each line separately and collects all output in one writer.
            void Play(string commands) { foreach (string c in commands.Split('\n')) Player.Program.Run(c, output); }
            try
            {
                // The flag is static and shared with other tests in this process, so finally
                // clears it again.
                Android.AndroidActivity.PayForPurchases = true;
                GameEntry.PersistentData.SetDiamondCount(500);
                var drink = GameEntry.DataTable.GetDataTable<DRDrink>().GetDataRow(101);
                var pay = BurgerUtility.DrinkCoin(drink, false);
                var offline = BurgerUtility.GetDeactiveRewardCoinCount(3600);
                UIExtension.OpenUIForm(GameEntry.UI, UIFormId.ShopForm);
                Play("wait 2\nclick Button_TabShop\nwait 1\nclick Button_SuperDrink\nclick Button_VipLevel\nclick Button_Earning3\n"
                    + "click Button_Lobby\nwait 1\nclick Button_Duty\nwait 1");
                var background = UnityEngine.Object.FindObjectOfType<GameBackground>();
                int Field(string name) => (int)typeof(GameBackground).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(background);
                // The super drink and the VIP level-up each raise the stall's count to 4.
                Assert.Equal(4, Field("_superDrinkCount"));
                Assert.Equal(4, Field("VipLevelupBurgerCnt"));
                // Drink pay becomes six times its earlier value, and so does an hour of offline
                // pay.
                Assert.Equal(pay * 3 * 2, BurgerUtility.DrinkCoin(drink, false));
                Assert.Equal(offline * 2 * 3, BurgerUtility.GetDeactiveRewardCoinCount(3600));
                // Each of the three items bought with diamonds costs 20.
                Assert.Equal(500 - 20 - 20 - 20, GameEntry.PersistentData.GetDiamondCount());
            }
            finally
            {
                Android.AndroidActivity.PayForPurchases = false;
            }
        }
    }
}
