/*
 * Checks offline earnings three ways. A full Game pauses for 600 s, then shows and claims the
 * offline form. Direct calls to BurgerUtility.GetDeactiveRewardCoinCount run after level, duty
 * flag and an earning boost are set in PersistentData. SDK messages pause, resume and report a
 * background bonus. Game.StartHere starts the game in this process so the tests can reach
 * GameEntry and Global directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameFramework.Event;
using Xunit;

namespace SynoMex.Tests
{
    public class OfflineTests
    {
        [Fact]
        public void TheOfflineFormPaysWhatWasEarnedAwayOncePerRun()
        {
            using var game = new Game(save: new Dictionary<string, object> { ["Player_Level"] = 5, ["DutyBoughtFlag"] = 1 });
            // "wait 3" lets the game start, "pause 600" stands for ten minutes away, and "wait 1"
            // gives the offline form time to open.
            game.Play("wait 3\npause 600\nwait 1");
            // 600 s of a 120 min cap, level 5 pays 7000 a cap, the duty manager doubles it.
            Assert.Equal("text Text_OfflineCoin: +1.16K", game.Screen("text Text_OfflineCoin"));
            long coins = game.Stat("coins");
            game.Play("click Button_OfflineClaim");
            // The form shows a rounded +1.16K, but the exact payment is 600/7200 × 7000 = 583.33,
            // doubled to 1166.67, which truncates to 1166.
            Assert.Equal(coins + 1166, game.Stat("coins"));
            // A second absence in the same run opens no offline form.
            string again = game.Play("wait 1\npause 600\nwait 1\nscreen");
            Assert.DoesNotContain("OfflineEarning", again);
            Assert.DoesNotContain("[Exception]", game.Output.ToString());
        }

        /// <summary>
        /// Level 1 pays 25 for 600 s. 60 s pays nothing, while 61 s pays 2 (25 × 61/600 = 2.54).
        /// Level 5 is capped at 7200 s: 3 × 7200 s still pays 7000, and duty doubles that to 14000.
        /// Under the triple boost, 900 s pays 7000 × 900/7200 × 3 = 2625.
        /// </summary>
        [Theory]
        [InlineData(1, false, 0, 0, 600, 25)]
        [InlineData(1, false, 0, 0, 60, 0)]
        [InlineData(1, false, 0, 0, 61, 2)]
        [InlineData(0, false, 0, 0, 600, 0)]
        [InlineData(5, false, 0, 0, 3 * 7200, 7000)]
        [InlineData(5, true, 0, 0, 7200, 14000)]
        [InlineData(5, false, 21, 40, 900, 2625)] // left 25 min into a 30 min triple boost
        [InlineData(5, false, 21, 40, 300, 291)] // left after the boost had ended
        public void OfflineCoinsFollowLevelCapDutyAndBoost(int level, bool duty, int earningId, int boostMinutesAgo, int interval, long expected)
        {
            Game.StartHere();
            GameEntry.PersistentData.SetPlayerLevel(level);
            GameEntry.PersistentData.SetDutyFlag(duty);
            if (earningId != 0)
            {
                GameEntry.PersistentData.SetEarningData(earningId);
                GameEntry.PersistentData.SetStringValue("EarningSetTime", DateTime.Now.AddMinutes(-boostMinutesAgo).ToString("yyyy-MM-dd HH:mm:ss"));
            }
            // Compared as text, so the check does not depend on the numeric type the method
            // returns.
            Assert.Equal(expected.ToString(), BurgerUtility.GetDeactiveRewardCoinCount(interval).ToString());
        }

        [Fact]
        public void NothingDueFiresTheFreshGiftAndPauseStopsTheClock()
        {
            Game.StartHere();
            // The flag is static, so it is reset in case an earlier test in this process set it.
            Global.OfflineFormShown = false;
            GameEntry.PersistentData.SetPlayerLevel(5);
            var fired = new List<CommonEventType>();
            GameEntry.Event.Subscribe(CommonEvent.EventId, (object sender, GameEventArgs e) => fired.Add(((CommonEvent)e).EventType));

            Global.SDKManager.SendMessage("PauseGame");
            Player.Program.Wait(0.1f);
            Assert.True(GameEntry.Base.IsGamePaused);
            Global.SDKManager.SendMessage("ResumeGame");
            Assert.False(GameEntry.Base.IsGamePaused);

            // With nothing due for the time away, the bonus message fires ShowFreshGift instead of
            // opening the offline form.
            Global.SDKManager.SendMessage("BackgroundBonus", "5");
            Player.Program.Wait(1);
            Assert.Contains(CommonEventType.ShowFreshGift, fired);
            Assert.False(Global.OfflineFormShown);
            Assert.DoesNotContain(GameEntry.UI.GetAllLoadedUIForms(), f => f.Logic is OfflineEarning);
        }
    }
}
