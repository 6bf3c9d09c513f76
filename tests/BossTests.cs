/*
 * Covers the boss challenges: each scene's chain of challenges is tracked by the last beaten boss
 * id saved per scene, with a cooldown stamped in BossTime. The tests check the BossForm panel, the
 * rewards, and how a challenge ends by a win, a timeout or a scene switch. Game-driven tests start
 * from Stall's save and read screens and the saved PlayerPrefs. The StartHere tests call
 * DRChallenge and PersistentData directly.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace SynoMex.Tests
{
    public class BossTests
    {
        /// <summary>
        /// A level 5 save with stations 102 to 104 open and 30 diamonds; the tests pass a
        /// Drink104_Level of 10 where the boss is beaten and 1 where it is not.
        /// </summary>
        static Dictionary<string, object> Stall(int prevBoss, string bossTime, int drink104Level) => new Dictionary<string, object>
        {
            ["Player_Level"] = 5, ["WorkStationStatus_DrinkId102"] = 1, ["WorkStationStatus_DrinkId103"] = 1,
            ["WorkStationStatus_DrinkId104"] = 1, ["Drink104_Level"] = drink104Level, ["Scene_1_Boss"] = prevBoss,
            ["BossTime"] = bossTime, ["DiamondCount"] = 30,
        };

        [Fact]
        public void ABossIsBeatenAndClaimedTheCooldownRefusesTheNextAndTimeRunsOutOnTheOne()
        {
            // Win path: with 11 saved, the current challenge is 12, and a BossTime long past lets
            // it start.
            using (var game = new Game(save: Stall(11, "2020-01-01 00:00:00", 10)))
            {
                game.Play("wait 2\nclick Image_Button_Boss\nwait 1\nclick Button_BossStart\nwait 15");
                Assert.Contains("Boss x1", game.Screen("entities Customer"));
                Assert.Contains("button Button_BossClaim", game.Play("screen"));
                game.Play("click Button_BossClaim\nwait 2");
                Assert.DoesNotContain("Boss", game.Screen("entities Customer"));
                // The 30 saved diamonds plus the 5 from challenge 12's reward.
                Assert.Equal(35, game.Stat("diamonds"));
                string refused = game.Play("click Image_Button_Boss\nwait 1\nclick Button_BossStart\nscreen");
                Assert.Contains("no active button Button_BossStart", refused);
                // Right after the claim, the cooldown shows 04:5x, so it runs for about five
                // minutes and blocks the start button.
                Assert.Contains("text Text_CD: 04:5", refused);
                var save = game.Save();
                Assert.Equal("12", save["Scene_1_Boss"]);
                Assert.NotEqual("2020-01-01 00:00:00", save["BossTime"]);
            }
            // Lose path: with 12 saved, challenge 13 runs out of time within 65 s, the boss
            // leaves, the start button returns, and the saved boss stays 12.
            using (var game = new Game(save: Stall(12, "2020-01-01 00:00:00", 1)))
            {
                game.Play("wait 2\nclick Image_Button_Boss\nwait 1\nclick Button_BossStart\nwait 65");
                Assert.Contains("text Text_Lose", game.Play("screen"));
                Assert.DoesNotContain("Boss", game.Screen("entities Customer"));
                Assert.Contains("button Button_BossStart", game.Play("screen"));
                Assert.Equal("12", game.Save()["Scene_1_Boss"]);
            }
        }

        [Fact]
        public void TheClearedPanelOffersNoStartAfterTheCooldownAndIsGoneForTheNextScenesChallenge()
        {
            // Backdating BossTime by 280 s leaves about 20 s of that cooldown, so the 25 s wait
            // outlasts it.
            var save = Stall(13, System.DateTime.Now.AddSeconds(-280).ToString("yyyy-MM-dd HH:mm:ss"), 1);
            save["Level_2"] = 0;
            using var game = new Game(save: save);
            // 13 is scene 1's last challenge, so the cleared panel points to the next scene
            // instead of offering a start.
            string cleared = game.Play("wait 2\nclick Image_Button_Boss\nwait 25\nscreen");
            Assert.Contains("text Text_NextScene", cleared);
            Assert.DoesNotContain("button Button_BossStart", cleared);
            // On scene 2 the panel opens again without the next-scene text.
            string next = game.Play("click Button_BossClose\nwait 1\nclick Image_Button_Scene\nwait 1\nclick Button_Scene#2\nwait 3\nclick Image_Button_Boss\nwait 1\nscreen");
            Assert.Contains("form BossForm", next);
            Assert.DoesNotContain("Text_NextScene", next);
        }

        [Fact]
        public void DuringAChallengeTheBossButtonRefusesAndASceneSwitchEndsIt()
        {
            var save = new Dictionary<string, object> { ["Player_Level"] = 6, ["Level_2"] = 0 };
            // Marks every guide step done, so no guide step is pending when the test starts
            // clicking.
            foreach (int step in System.Enum.GetValues<GuideStepEnum>()) save["Guide_" + step] = 1;
            using var game = new Game(save: save);
            string during = game.Play("wait 1\nclick Image_Button_Boss\nwait 1\nclick Button_BossStart\nwait 3\nclick Image_Button_Boss\nwait 1\nscreen");
            Assert.Contains("Boss x1", during);
            Assert.DoesNotContain("form BossForm", during);
            // Switching scenes mid-challenge ends it: 65 s later there is no boss and no panel,
            // and scene 2's station 201 is shown.
            string after = game.Play("click Image_Button_Scene\nwait 1\nclick Button_Scene#2\nwait 65\nscreen");
            Assert.DoesNotContain("Boss x1", after);
            Assert.DoesNotContain("form BossForm", after);
            Assert.Contains("station WorkStation_201", after);
        }

        [Fact]
        public void TheChallengesOwnCustomersGetOneOfItsTasks()
        {
            // A fresh save makes 11 the current challenge, so every customer loaded 30 s into it
            // must carry a task of boss 11.
            Game.StartHere();
            Player.Program.Run("click Image_Button_Boss", System.IO.TextWriter.Null);
            Player.Program.Wait(1);
            Player.Program.Run("click Button_BossStart", System.IO.TextWriter.Null);
            Player.Program.Wait(30);
            var customers = GameEntry.Entity.GetAllLoadedEntities().Select(e => e.Logic).OfType<Customer>().ToArray();
            Assert.NotEmpty(customers);
            Assert.All(customers, c => Assert.Equal(11, c.ChallengeTask?.BossId));
        }

        [Theory]
        [InlineData(0, 11, 0)]
        [InlineData(11, 12, 1)]
        [InlineData(12, 13, 2)]
        [InlineData(13, 0, 0)]
        public void TheCurrentChallengeIsTheOneAfterTheSavedBoss(int prevBoss, int current, int index)
        {
            Game.StartHere();
            Player.Program.Wait(1);
            // 0 means nothing beaten and gives 11; after 13, scene 1's last, there is no current
            // challenge, and the index is the position among the scene's 3 challenges.
            GameEntry.PersistentData.SetPrevBossId(prevBoss);
            DRChallenge challenge = DRChallenge.CurrentChallenge();
            Assert.Equal(current, challenge?.Id ?? 0);
            if (challenge != null)
            {
                Assert.Equal(index, challenge.CurrentChallengeIndex(out int total));
                Assert.Equal(3, total);
            }
        }

        [Theory]
        [InlineData(12, 0, 13)]
        [InlineData(13, 0, 21)]
        [InlineData(13, 22, 23)]
        [InlineData(13, 23, 0)]
        public void TheNextAvailableChallengeWalksTheScenes(int scene1Boss, int scene2Boss, int next)
        {
            Game.StartHere();
            Player.Program.Wait(1);
            // Walks from scene 1's chain into scene 2's: after 12 comes 13, after 13 comes 21,
            // after 22 comes 23, and after 23 there is none.
            GameEntry.PersistentData.SetPrevBossId(scene1Boss, 1);
            GameEntry.PersistentData.SetPrevBossId(scene2Boss, 2);
            Assert.Equal(next, DRChallenge.NextAvailableChallenge()?.Id ?? 0);
        }

        [Theory]
        [InlineData(11, "Coin 300")]
        [InlineData(12, "Coin 800;Diamond 5")]
        public void RewardsAreReadAsTypeAndAmountPairs(int id, string rewards)
        {
            Game.StartHere();
            Player.Program.Wait(1);
            var row = GameEntry.DataTable.GetDataTable<DRChallenge>().GetDataRow(id);
            // GetRewards yields pairs of type and amount, written here as "type amount" joined by
            // semicolons; challenge 12 has two.
            Assert.Equal(rewards, string.Join(";", row.GetRewards().Select(r => r.First + " " + r.Second)));
        }
    }
}
