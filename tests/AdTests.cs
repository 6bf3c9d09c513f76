/*
 * Checks the ad-driven features: the timed right-side bonus offer, the earning boost bought with a
 * video, the super drink and VIP modes, and interstitials. Some tests drive a fresh game through
 * Game's typed commands and read its printed screens and saved PlayerPrefs. Others start with
 * StartHere in the tests' own load context, where they fire CommonEvents, step game time with
 * Player.Program.Wait, and inspect entities, data rows and GameEntry.PersistentData directly.
 * Statics in that shared context outlive a test, so StartOn resets the ad boost before each start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using GameFramework;
using Xunit;

namespace SynoMex.Tests
{
    public class AdTests
    {
        /// <summary>
        /// Format of every time value these tests write into the save, such as EarningSetTime and
        /// AdEarningSetTime.
        /// </summary>
        const string TimeFormat = "yyyy-MM-dd HH:mm:ss";

        /// <summary>The game started in the tests' own context on a save holding these PlayerPrefs lines.</summary>
        static void StartOn(params string[] prefs)
        {
            BurgerUtility.AdEarning = 1;   // as in a new process: an earlier game here may have left its boost
            Game.StartHere(prefs);
            // Advances game time one second after the start, so the test begins from a running
            // game rather than from the moment of start.
            Player.Program.Wait(1);
        }

        static void Fire(CommonEventType type)
        {
            // Takes a CommonEvent of the given type from the pool and fires it with no sender, so
            // a test can start a challenge, the VIP or super drink mode without clicking through
            // forms.
            CommonEvent ce = ReferencePool.Acquire<CommonEvent>();
            ce.EventType = type;
            GameEntry.Event.Fire(null, ce);
        }

        [Theory]
        [InlineData(3, false)]
        [InlineData(5, true)]
        public void BonusOfferComesInItsWindowDrainsAndPlaysAVideo(int level, bool offered)
        {
            using var game = new Game(save: new Dictionary<string, object> { ["Player_Level"] = level });
            // Nothing is offered in the first 44 seconds of play, at either level.
            Assert.DoesNotContain("Button_RightAd", game.Play("wait 44\nscreen"));
            int shown = 0, gone = 0;
            // Steps one second at a time from 45 to 62 and records the first second the button is
            // on screen; shown stays 0 if it never comes, which is what the level 3 case expects.
            for (int s = 45; s <= 62 && shown == 0; s++)
                if (game.Play("wait 1\nscreen").Contains("button Button_RightAd")) shown = s;
            Assert.Equal(offered, shown > 0);
            if (!offered) return;
            // Then looks up to 12 seconds further for the second the button is gone; the check
            // below allows 10 or 11 seconds on screen, one second of slack for the stepping.
            for (int s = shown + 1; s <= shown + 12 && gone == 0; s++)
                if (!game.Play("wait 1\nscreen").Contains("button Button_RightAd")) gone = s;
            Assert.InRange(gone - shown, 10, 11);

            // 62 rounds of a one-second wait and a click, so whenever the offer reappears in that
            // span it is clicked; the played output must show a reward video started on the
            // Android side.
            string played = game.Play(string.Concat(Enumerable.Repeat("wait 1\nclick Button_RightAd\n", 62)) + "wait 1");
            Assert.Contains("[android] ShowRewardVideo", played);
            Assert.Contains("active_rewardvideo", played);
            Assert.DoesNotContain("[Exception]", game.Output.ToString());
            Dictionary<string, string> save = game.Save();
            // The two mode counters must add up to exactly 1; a key missing from the save counts
            // as 0, so it does not matter which mode the offer picked.
            Assert.Equal(1, new[] { "VipShownCount", "SuperBurgerShownCount" }.Sum(k => save.TryGetValue(k, out string v) ? int.Parse(v) : 0));
        }

        [Fact]
        public void AdEarningVideosShowTheBoostAndStackItsTime()
        {
            using var game = new Game(save: new Dictionary<string, object> { ["Player_Level"] = 2 });
            Assert.DoesNotContain("Text_EarningFac", game.Play("screen"));
            string played = game.Play("click Button_AdEarning\nclick Image_Button_AD/Button\nwait 1\nclick Button_AdEarning\nclick Image_Button_AD/Button\nwait 1");
            // Splitting on the marker gives one more piece than there are matches, so 2 means both
            // videos were logged.
            Assert.Equal(2, played.Split("earning_AD").Length - 1);
            Assert.Equal("text Text_EarningFac: x2", game.Screen("text Text_EarningFac"));
            // The remaining time must read 00:59:5x after the two videos, and the saved duration
            // must be 3599 or 3600 seconds, allowing one second of clock drift.
            Assert.StartsWith("text Text_EarningTime: 00:59:5", game.Screen("text Text_EarningTime"));
            Assert.DoesNotContain("form AdEarningForm", game.Play("screen"));
            Assert.InRange(int.Parse(game.Save()["AdEarningDuration"]), 3599, 3600);
        }

        [Fact]
        public void AdEarningBoostDoublesDrinksUntilItsTimeRunsOut()
        {
            StartOn();
            DRDrink drink = GameEntry.DataTable.GetDataTable<DRDrink>().GetDataRow(101);
            // The plain coin value of drink 101 before any boost, the baseline for both checks.
            BigInteger single = BurgerUtility.DrinkCoin(drink, false);
            // SetAdEarning takes the seconds first and the cap second, so this is a 2-second boost
            // capped at 7200.
            GameEntry.PersistentData.SetAdEarning(2, 7200);
            GameEntry.Event.Fire(null, ReferencePool.Acquire<AdEarningEvent>());
            Player.Program.Wait(0.5f);
            Assert.Equal((single * 2).ToString(), BurgerUtility.DrinkCoin(drink, false).ToString());
            // Real time has to pass, not just game time, because the boost's remaining time is
            // counted from the wall-clock set time; 2.5 s outlasts the 2-second boost and the
            // following Wait lets the game notice.
            Thread.Sleep(2500);
            Player.Program.Wait(2);
            Assert.Equal(single.ToString(), BurgerUtility.DrinkCoin(drink, false).ToString());
        }

        [Fact]
        public void ABoughtEarningBoostHoldsThroughAChallengesStartAndEnd()
        {
            // A saved EarningId of 22 with a set time of now must give a coin multiplier of 3, and
            // neither a challenge's start nor its end may change it.
            StartOn("i\tPlayer_Level\t5", "i\tEarningId\t22", "s\tEarningSetTime\t" + DateTime.Now.ToString(TimeFormat));
            Assert.Equal(3, BurgerUtility.CoinTimes);
            Fire(CommonEventType.StartChallenge);
            Player.Program.Wait(1);
            Assert.Equal(3, BurgerUtility.CoinTimes);
            Fire(CommonEventType.ChallengeOver);
            Player.Program.Wait(1);
            Assert.Equal(3, BurgerUtility.CoinTimes);
        }

        [Theory]
        [InlineData(0, 0, 600, 800, 600)]        // no boost yet: a fresh one
        [InlineData(100, 300, 200, 7200, 400)]   // what is left plus the new seconds
        [InlineData(100, 300, 600, 800, 800)]    // capped at the max
        [InlineData(400, 300, 600, 7200, 600)]   // an expired boost starts afresh
        public void SetAdEarningAddsToWhatIsLeftUpToTheMax(int agoSeconds, int duration, int seconds, int max, int expected)
        {
            StartOn("i\tEarningId\t12");
            // With duration 0 nothing is written, which is the no-boost case.
            if (duration > 0)
            {
                // Backdates the set time by agoSeconds. Worked case: 100 s ago with 300 s saved
                // leaves 200, and 200 new seconds make 400 under a 7200 cap. Set 400 s ago, the
                // 300 s have run out, so the new 600 stand alone.
                GameEntry.PersistentData.SetStringValue("AdEarningSetTime", DateTime.Now.AddSeconds(-agoSeconds).ToString(TimeFormat));
                GameEntry.PersistentData.SetIntValue("AdEarningDuration", duration);
            }
            GameEntry.PersistentData.SetAdEarning(seconds, max);
            ObjectPair boost = GameEntry.PersistentData.GetAdEarning();
            // One second of slack, since a whole second may tick over between the write and the
            // read.
            Assert.InRange((int)boost.First, expected - 1, expected);
            // The stored set time must have been reset to about now.
            Assert.InRange((DateTime.Now - (DateTime)boost.Second).TotalSeconds, 0, 2);
            Assert.Null(GameEntry.PersistentData.GetEarningData());
        }

        [Theory]
        [InlineData("10,10", 10 / 20.0)]
        [InlineData("0,9", 0.0)]
        public void BonusOfferPicksTheVipByItsWeight(string weights, double vipShare)
        {
            StartOn("i\tPlayer_Level\t5");
            DRParam row = GameEntry.DataTable.GetDataTable<DRParam>().GetDataRow(p => p.Name == "Advertisement_Type");
            // Replaces the weight pair in the loaded row, so ShowRightAdButton reads these weights
            // for the rest of the test.
            typeof(DRParam).GetProperty("Value").SetValue(row, weights);
            GameForm form = GameEntry.UI.GetAllLoadedUIForms().Select(f => f.Logic).OfType<GameForm>().First();
            MethodInfo show = typeof(GameForm).GetMethod("ShowRightAdButton", BindingFlags.Instance | BindingFlags.NonPublic);
            UnityEngine.GameObject vip = form.transform.Find("Panel_RightAd/Image_VipBonus").gameObject;
            int vips = 0;
            for (int i = 0; i < 2000; i++)
            {
                show.Invoke(form, null);
                if (vip.activeSelf) vips++;
            }
            // With 2000 draws, the VIP share must be within 0.05 of the first weight over the sum:
            // 10,10 gives a half, and 0,9 gives none.
            Assert.InRange(vips / 2000.0, vipShare - 0.05, vipShare + 0.05);
        }

        [Theory]
        [InlineData(1, false, 3)]   // the Advertisement_Drink quota for one station
        [InlineData(3, true, 10)]   // the saved super drink level's Quantity for each of two stations
        public void SuperDrinkModeEndsWhenEveryStationServedItsQuota(int superLevel, bool twoStations, int expected)
        {
            // Setting WorkStationStatus_DrinkId102 to 1 opens a second station, so the quota
            // covers two stations.
            StartOn("i\tPlayer_Level\t5", "i\tSuperBurgerLevel\t" + superLevel, "i\tWorkStationStatus_DrinkId102\t" + (twoStations ? 1 : 0));
            int super = 0, normalAfter = 0;
            GameEntry.Event.Subscribe(BurgerCheckOutEvent.EventId, (s, e) =>
            {
                if (((BurgerCheckOutEvent)e).Drink.IsSuperDrink == 1) super++;
                else if (super == expected) normalAfter++;
            });
            Fire(CommonEventType.ShowAdvBurger);
            // Waits up to 150 seconds, stopping early once two normal drinks follow the quota.
            for (int i = 0; i < 150 && normalAfter < 2; i++) Player.Program.Wait(1);
            Assert.Equal(expected, super);
            Assert.Equal(2, normalAfter);
        }

        /// <summary>
        /// The first loaded customer marked VIP, or null once it has gone.
        /// </summary>
        static Customer Vip() => GameEntry.Entity.GetAllLoadedEntities().Select(e => e.Logic).OfType<Customer>().FirstOrDefault(c => c.IsVip);

        [Theory]
        [InlineData(1, false, 3)]   // BurgerCount of the VIP row
        [InlineData(3, true, 10)]   // the saved VIP level's Quantity for each of two stations
        public void VipWantsItsQuantityForTheSavedLevelAndLeaves(int vipLevel, bool twoStations, int expected)
        {
            StartOn("i\tPlayer_Level\t5", "i\tVipCustomerLevel\t" + vipLevel, "i\tWorkStationStatus_DrinkId102\t" + (twoStations ? 1 : 0));
            int golden = 0;
            GameEntry.Event.Subscribe(BurgerCheckOutEvent.EventId, (s, e) => { if (((BurgerCheckOutEvent)e).IsGolden) golden++; });
            Fire(CommonEventType.ShowVipCustomer);
            Customer vip = null;
            // Waits up to 20 s for the VIP to exist and to hold an order, that is, a nonzero
            // WantBurgerCount.
            for (int i = 0; i < 20 && (vip == null || vip.WantBurgerCount == 0); i++) { Player.Program.Wait(1); vip = Vip(); }
            Assert.Equal(expected, vip.WantBurgerCount);
            // Up to 90 s for the VIP to be served and leave; golden drinks keep being counted
            // afterwards, hence at least the order rather than exactly it.
            for (int i = 0; i < 90 && Vip() != null; i++) Player.Program.Wait(1);
            Assert.Null(Vip());
            Assert.True(golden >= expected);
        }

        [Fact]
        public void AVipLevelBoughtWhileTheVipWaitsLeavesNoTrayHeldAtTheTop()
        {
            StartOn("i\tPlayer_Level\t5", "i\tVipCustomerLevel\t1");
            Fire(CommonEventType.ShowVipCustomer);
            for (int i = 0; i < 20 && (Vip() == null || Vip().WantBurgerCount == 0); i++) Player.Program.Wait(1);
            // The VIP still wants 3; its station now makes 4, the last one after the VIP has left.
            GameEntry.PersistentData.SetVipLevel(2);
            Fire(CommonEventType.VipLevelUp);
            for (int i = 0; i < 90 && Vip() != null; i++) Player.Program.Wait(1);
            Player.Program.Wait(10);
            // After the VIP has gone and 10 more seconds have passed, no tray holding a bottle may
            // remain above y 3.5.
            Assert.DoesNotContain(GameEntry.Entity.GetAllLoadedEntities().Select(e => e.Logic).OfType<Tray>(), t => t.Bottle != null && t.transform.position.y > 3.5f);
        }

        [Theory]
        [InlineData(5, false, 1)]
        [InlineData(5, true, 0)]    // ads removed
        [InlineData(2, false, 0)]   // level 3 is not above Advertisement_level
        public void InterstitialsFollowTheirRules(int level, bool noAd, int shown)
        {
            // Large score and coin values, so that the upgrade and level-up clicks can go through.
            using var game = new Game(save: new Dictionary<string, object> { ["Player_Level"] = level, ["TotalScore"] = "100000", ["CoinCount"] = "100000", ["NoAdFlag"] = noAd ? 1 : 0 });
            Assert.DoesNotContain("ShowInterstitialAD", game.Play("click Button_PriceUpgrade\nwait 1"));   // within the interval
            // Levelling up through the level panel and closing it is where an interstitial may
            // come; the count of Android log lines says how many did.
            string played = game.Play("click Panel_Level/Image_Button\nwait 1\nclick Button_CloseLevelUp\nwait 1");
            Assert.Equal(shown, played.Split("[android] ShowInterstitialAD").Length - 1);
        }
    }
}
