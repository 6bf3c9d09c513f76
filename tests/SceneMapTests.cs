/*
 * Tests the scene map and scene unlocking. The map is the SwtichSceneForm section of the screen
 * dump. Stations writes scene 1's station unlock flags and drink levels into PersistentData. Map
 * opens the form, cuts out its own text and closes it again. Call runs private ProcedureMain
 * methods on the current procedure through reflection, so the tip logic can be checked without the
 * UI. Some tests play a full Game with a seeded save, and others start in this process and set
 * state directly.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityGameFramework.Runtime;
using Xunit;
using Entry = SynoMex.GameEntry;

namespace SynoMex.Tests
{
    public class SceneMapTests
    {
        [Fact]
        public void ASceneBoughtWithDiamondsIsSwitchedTo()
        {
            using var game = new Game(save: new Dictionary<string, object> { ["Player_Level"] = 5, ["DiamondCount"] = 500 });
            // The settings clicks switch the language, which changes Text_Current to its Chinese
            // text. Only then is the map opened.
            game.Play("wait 3\nclick Button_Setting\nwait 1\nclick Button_Language\nclick Button_CloseSetting\nclick Image_Button_Scene\nwait 1");
            Assert.Equal("text Button_UnlockDiamond: 40", game.Screen("text Button_UnlockDiamond"));
            Assert.Equal("text Text_Current: 当前", game.Screen("text Text_Current"));
            // Buys scene 2 for 40 diamonds, so 500 - 40 = 460. It then switches to scene 2, which
            // clears Level_2 to "0" and sets CurrentLevel to "2".
            game.Play("click Button_UnlockDiamond\nwait 1\nclick Button_Scene#2\nwait 2");
            string screen = game.Play("screen");
            Assert.DoesNotContain("SwtichSceneForm", screen);
            Assert.Contains("text Text_Cost: 300", screen);
            Assert.Equal(460, game.Stat("diamonds"));
            var save = game.Save();
            Assert.Equal("0", save["Level_2"]);
            Assert.Equal("2", save["CurrentLevel"]);
            Assert.DoesNotContain("[Exception]", game.Output.ToString());
        }

        /// <summary>Sets scene 1's stations in order: a drink level each, "-" for a locked one.</summary>
        static void Stations(string levels)
        {
            // The position in the list gives the drink id, counting from 101. "-" marks that
            // station locked and leaves its drink level as it was. For example, "20,-,20" unlocks
            // 101 and 103 at level 20 and locks 102.
            string[] each = levels.Split(',');
            for (int n = 0; n < each.Length; n++)
            {
                Entry.PersistentData.SetBoolValue("WorkStationStatus_DrinkId" + (101 + n), each[n] != "-");
                if (each[n] != "-") Entry.PersistentData.SetDrinkLevel(101 + n, int.Parse(each[n]));
            }
        }

        /// <summary>The map's part of the screen, after opening it on the state the setup leaves.</summary>
        static string Map()
        {
            UIExtension.OpenUIForm(Entry.UI, UIFormId.SwitchScene);
            Player.Program.Wait(1);
            var screen = new StringWriter();
            Player.Program.Run("screen", screen);
            // Splits the dump at each "form " and keeps the section starting with the map form's
            // name, spelled as the game writes it.
            string map = screen.ToString().Split("form ").First(f => f.StartsWith("SwtichSceneForm"));
            // Closes the map so the next Map call opens it fresh.
            Player.Program.Run("click Button_CloseScene", screen);
            return map;
        }

        /// <summary>
        /// The method is looked up as a non-public instance member and called with no arguments.
        /// Invoke throws if the current procedure is not a ProcedureMain.
        /// </summary>
        static object Call(string method) => typeof(ProcedureMain).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(UnityGameFramework.Runtime.GameEntry.GetComponent<ProcedureComponent>().CurrentProcedure, null);

        /// <summary>
        /// Stars stop at the first locked station: "20,-,20" counts only 101, giving 4. Level 1 is
        /// worth 1 star and level 5 is worth 2, so "20,10,5,1" gives 4 + 3 + 2 + 1 = 10.
        /// </summary>
        [Theory]
        [InlineData("1", 1)]
        [InlineData("5", 2)]
        [InlineData("20,10,5,1", 10)]
        [InlineData("20,-,20", 4)]
        [InlineData("20,20,20,20,20,20", 23)]
        public void StarsAddUpTheBottleTierOfEachStationUpToTheFirstLocked(string levels, int stars)
        {
            Game.StartHere();
            Stations(levels);
            Assert.Equal(stars, Global.StarCount(1));
        }

        /// <summary>
        /// SetBoxReward(n, 1) marks chest n (Copper 1, Silver 2, Golden 3) as taken. "5,1,1,1,1,1"
        /// makes 2 + 5 = 7 stars and opens Copper. "20,20,20,20,20,5" makes 22 stars, one short of
        /// Golden. The tip shows only while some reached chest is still untaken.
        /// </summary>
        [Theory]
        [InlineData("1,1,1,1,1,1", "", "", false)]
        [InlineData("5,1,1,1,1,1", "", "Copper", true)]
        [InlineData("5,1,1,1,1,1", "1", "", false)]
        [InlineData("20,20,10,5,1,1", "", "Copper,Silver", true)]
        [InlineData("20,20,10,5,1,1", "1", "Silver", true)]
        [InlineData("20,20,20,20,20,5", "1,2", "", false)]
        [InlineData("20,20,20,20,20,20", "1,2", "Golden", true)]
        [InlineData("20,20,20,20,20,20", "1,2,3", "", false)]
        public void ChestsOpenAtSevenFifteenAndTwentyThreeStarsOnce(string levels, string taken, string open, bool tip)
        {
            Game.StartHere();
            Stations(levels);
            foreach (string box in taken.Split(',', System.StringSplitOptions.RemoveEmptyEntries))
                Entry.PersistentData.SetBoxReward(int.Parse(box), 1);
            Assert.Equal(tip, Call("HasAnyTreasureReward"));
            string map = Map();
            foreach (string box in new[] { "Copper", "Silver", "Golden" })
                Assert.Equal(open.Contains(box), map.Contains("button Button_Box" + box + "\n"));
        }

        /// <summary>
        /// At level 3, scene 2 only shows its "Level 6" requirement. From level 4 the diamond price
        /// is offered (60 at level 4, 40 at level 5). At level 5 the ad unlock is offered as well.
        /// At level 6 only the 5K coin price is shown.
        /// </summary>
        [Theory]
        [InlineData(3, "text Text_Level: Level 6", 0, "", "")]
        [InlineData(4, "text Button_UnlockDiamond: 60", 60, "2", "")]
        [InlineData(5, "text Button_UnlockAd: 0/3", 40, "2", "2")]
        [InlineData(6, "text Button_UnlockCoin: 5K", 0, "2", "2")]
        public void ALockedSceneOffersWhatThePlayerLevelReaches(int level, string shown, int diamonds, string byDiamond, string byAd)
        {
            Game.StartHere();
            Entry.PersistentData.SetPlayerLevel(level);
            Assert.Equal(diamonds, Entry.DataTable.GetDataTable<DRScene>().GetDataRow(2).UnlockDiamondCount());
            Assert.Equal(byDiamond, string.Join(",", ((ArrayList)Call("CanUnlockSceneByDiamond")).ToArray()));
            Assert.Equal(byAd, string.Join(",", ((ArrayList)Call("CanUnlockSceneByAd")).ToArray()));
            string map = Map();
            Assert.Contains(shown, map);
            Assert.Equal(level == 5, map.Contains("Button_UnlockDiamond: 40"));
            // once the map has been seen, or once the scene is unlocked, the tip no longer asks for it
            Assert.Empty((ArrayList)Call("CanUnlockSceneByDiamond"));
            // With scene 2 unlocked, the ad offer is also withdrawn.
            Entry.PersistentData.SetLevelLockState(2, false);
            Assert.Empty((ArrayList)Call("CanUnlockSceneByAd"));
        }

        [Fact]
        public void AStallShownAgainHoldsEachOfItsBeltsOnceAndServesAStationUnlockedThen()
        {
            // Each prefs line is "type\tkey\tvalue". Here "i" seeds integers and "s" seeds
            // strings.
            Game.StartHere("i\tPlayer_Level\t6", "i\tLevel_2\t0", "s\tCoinCount\t1000");
            // Switches scenes 2, 1, 2, 1, so the test ends on scene 1 after its stall has been
            // shown again twice.
            foreach (string scene in new[] { "2", "1", "2", "1" })
            {
                Player.Program.Run("click Image_Button_Scene", TextWriter.Null);
                Player.Program.Wait(1);
                Player.Program.Run("click Button_Scene#" + scene, TextWriter.Null);
                Player.Program.Wait(2);
            }
            var stall = Entry.Entity.GetAllLoadedEntities().Select(e => e.Logic).OfType<GameBackground>().Single();
            var belts = (List<LineConveyor>)typeof(GameBackground).GetField("m_LineConveyors", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(stall);
            Assert.Equal(1, Entry.PersistentData.GetCurrentLevel());
            // Six belts, one per station, and none added again by the repeated showing.
            Assert.Equal(6, belts.Count);
            bool served = false;
            // The flag is combined with OR, so any checkout of drink 102 within the next 30
            // seconds counts.
            Entry.Event.Subscribe(BurgerCheckOutEvent.EventId, (s, e) => served |= ((BurgerCheckOutEvent)e).Drink.Id == 102);
            Player.Program.Run("click Button_Unlock_102", TextWriter.Null);
            Player.Program.Wait(30);
            Assert.True(served);
        }

        [Fact]
        public void ASceneBoughtWithCoinsLeavesTheMainFormShowingTheRest()
        {
            // Unlocking by coins costs 5K, so 10000 - 5000 leaves the 5K the main form should
            // show.
            using var game = new Game(save: new Dictionary<string, object> { ["Player_Level"] = 6, ["CoinCount"] = "10000" });
            game.Play("wait 2\nclick Image_Button_Scene\nwait 1\nclick Button_UnlockCoin\nwait 1\nclick Button_CloseScene\nwait 1");
            Assert.Equal("text Text_Coin: 5K", game.Screen("text Text_Coin"));
        }

        [Theory]
        [InlineData(6, "Button_UnlockCoin", "Not enough coins")]
        [InlineData(5, "Button_UnlockDiamond", "Not enough diamonds")]
        public void AnUnlockShortOfMoneyIsRefusedWithATip(int level, string button, string tip)
        {
            // 4999 coins is one short of the 5K coin price, and 39 diamonds is one short of the
            // 40-diamond price at level 5.
            using var game = new Game(save: new Dictionary<string, object> { ["Player_Level"] = level, ["CoinCount"] = "4999", ["DiamondCount"] = 39 });
            string screen = game.Play("wait 3\nclick Image_Button_Scene\nwait 1\nclick " + button + "\nwait 0.5\nscreen");
            Assert.Contains("text Text_Tip: " + tip, screen);
            Assert.Contains("button " + button, screen);
            Assert.Equal("4999", game.Save()["CoinCount"]);
            Assert.Equal(39, game.Stat("diamonds"));
        }
    }
}
