/*
 * Plays a Game by typed commands and checks the tutorial's hands and steps. A hand is counted as
 * one "text Text_Guide" line in the screen dump, and a step is passed when the save holds "1"
 * under its Guide_ key. Until keeps waiting until a stat condition holds, so the checks follow the
 * game's progress rather than fixed timings. The tests cover three cases: playing the first steps
 * and restarting from the same save folder, seeding only Player_Level, and seeding a level and
 * coins before doing one action.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace SynoMex.Tests
{
    public class GuideTests
    {
        /// <summary>
        /// Order of the Guide_ keys whose saved values are joined into the ten-character strings of
        /// the old-save theory. The tenth place is step 41, so "1111111001" means steps 1 to 7 and
        /// step 41 are passed, and steps 8 and 9 are not.
        /// </summary>
        static readonly string[] Steps = { "1", "2", "3", "4", "5", "6", "7", "8", "9", "41" };

        /// <summary>The guide hands on screen: each shows its Text_Guide under its form.</summary>
        static int Hands(Game game) => game.Play("screen").Split('\n').Count(l => l.Contains("text Text_Guide"));

        /// <summary>Waits a second at a time (at most a minute) until the screen's numbers meet the test.</summary>
        static void Until(Game game, System.Func<Game, bool> done)
        {
            // Stops as soon as done holds, so it may not wait at all. After sixty one-second waits
            // it returns without failing, and the caller's next assertion reports the problem.
            for (int i = 0; i < 60 && !done(game); i++)
                game.Play("wait 1");
        }

        /// <summary>The typed action takes exactly one hand away (customers are random, so the count is taken around it).</summary>
        static void TakesOneHand(Game game, string action)
        {
            int hands = Hands(game);
            game.Play(action);
            Assert.Equal(hands - 1, Hands(game));
        }

        [Fact]
        public void TheFirstStepsShowAHandThatGoesWithTheirClickAndStayPassedAfterARestart()
        {
            string saveFolder;
            using (var game = new Game())
            {
                // A fresh game shows no hand until the first drink is filled.
                Assert.Equal(0, Hands(game));
                Until(game, g => g.Stat("score") > 0);
                // ClickSpeedUp on the first fill, DrinkLevelUp on the first checkout.
                Assert.Equal(2, Hands(game));
                TakesOneHand(game, "click Button_Manual_101");
                // Waits for 10 coins before clicking level-up on drink 101. That button's hand
                // appeared on the first checkout.
                Until(game, g => g.Stat("coins") >= 10);
                TakesOneHand(game, "click Button_LevelUp_101");
                Until(game, g => g.Stat("score") >= 15);
                // The extra second lets the hand on the level button appear once the score reaches
                // 15.
                game.Play("wait 1");
                // PlayerLevelTo3 on the level button; pressing it below level 3 only takes the hand away.
                Assert.Equal(1, Hands(game));
                TakesOneHand(game, "click Image_Button");
                Dictionary<string, string> save = game.Save();
                // Guide_2 stays "0" because the press below level 3 only took the hand away.
                Assert.Equal(("1", "1", "0"), (save["Guide_1"], save["Guide_10"], save["Guide_2"]));
                saveFolder = game.SaveFolder;
            }
            // Reopens from the same folder. After 20 seconds the first run already showed both
            // hands, so seeing none here means the passed steps were loaded.
            using (var again = new Game(saveFolder))
            {
                again.Play("wait 20");
                Assert.Equal(0, Hands(again));
            }
        }

        /// <summary>
        /// Columns are the seeded player level, the expected passed string in Steps order, and the
        /// hands shown. Level 0 passes nothing and level 6 passes everything, both with no hand.
        /// </summary>
        [Theory]
        [InlineData(0, "0000000000", 0)]
        [InlineData(2, "1000000000", 1)]
        [InlineData(3, "1110111000", 1)]
        [InlineData(5, "1111111001", 2)]
        [InlineData(6, "1111111111", 0)]
        public void AnOldSaveHasTheStepsBelowItsLevelPassedAndShowsTheRest(int level, string passed, int hands)
        {
            // Only Player_Level is seeded, so every Guide_ value in the save comes from the level
            // alone.
            using var game = new Game(save: new Dictionary<string, object> { ["Player_Level"] = level });
            game.Play("wait 1");
            Assert.Equal(hands, Hands(game));
            Dictionary<string, string> save = game.Save();
            Assert.Equal(passed, string.Concat(Steps.Select(s => save["Guide_" + s])));
        }

        /// <summary>
        /// At level 1 the same price-upgrade click passes Guide_3 with 1000 coins but leaves it at
        /// "0" with none. At level 0 Guide_10 is passed by waiting 60 seconds.
        /// </summary>
        [Theory]
        [InlineData(0, 0, "wait 60", "Guide_10", 0, 1, "1")]
        [InlineData(1, 1000, "click Button_PriceUpgrade", "Guide_3", 0, 0, "1")]
        [InlineData(1, 0, "click Button_PriceUpgrade", "Guide_3", 0, 0, "0")]
        [InlineData(2, 0, "click Button_AdEarning\nwait 1\nclick Button", "Guide_6", 1, 0, "1")]
        [InlineData(3, 0, "click Image_Button_Task\nwait 1\nclick Item_Task(Clone)/Image_Button", "Guide_41", 1, 0, "1")]
        [InlineData(4, 0, "click Button_Unlock_102", "Guide_7", 2, 1, "1")]
        [InlineData(5, 0, "click Image_Button_Scene", "Guide_8", 4, 3, "1")]
        [InlineData(5, 0, "click Image_Button_Shop", "Guide_9", 4, 3, "1")]
        public void EachStepIsPassedByItsAction(int level, int coins, string action, string step, int handsBefore, int handsAfter, string passed)
        {
            // Guide_1 is always marked passed. Guide_10 is marked only above level 0, so the
            // level-0 row can test how Guide_10 is passed.
            var save = new Dictionary<string, object> { ["Player_Level"] = level, ["Guide_1"] = 1, ["CoinCount"] = coins.ToString() };
            if (level > 0)
                save["Guide_10"] = 1;
            using var game = new Game(save: save);
            game.Play("wait 1");
            Assert.Equal(handsBefore, Hands(game));
            // The trailing wait lets the screen catch up with the action before hands are counted.
            game.Play(action + "\nwait 1");
            Assert.Equal(handsAfter, Hands(game));
            // A step missing from the save counts as "0".
            Assert.Equal(passed, game.Save().GetValueOrDefault(step, "0"));
        }
    }
}
