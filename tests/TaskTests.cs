/*
 * Tests the task system both through a scripted game session and through table rows read directly.
 * The session claims every finished task and then checks the rewards, the badge, the ids saved for
 * the next tasks and the reset shown counts. The theories check that the last row of each type
 * ends its chain, how a task id maps to a scene and to a function or drink, and that a
 * player-level condition hides the current special task. Each Row call restarts the game first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace SynoMex.Tests
{
    public class TaskTests
    {
        [Fact]
        public void FinishedTasksAreClaimedForCoinsAndDiamondsAndTheBadgeClears()
        {
            // The save puts the player at level 4 on player-level task 103 and seeds both shown
            // counts above zero. The test expects both counts to read 0 once the tasks are
            // claimed.
            using var game = new Game(save: new Dictionary<string, object>
            {
                ["Player_Level"] = 4, ["CurrentTaskId_Type_PlayerLevelTask"] = 103, ["UpgradePriceLevel_1"] = 1,
                ["VipShownCount"] = 1, ["SuperBurgerShownCount"] = 2,
            });
            game.Play("wait 1");
            // The "!" badge shows before the panel is opened, because claimable tasks already
            // exist.
            Assert.Equal("text Text_TaskTip: !", game.Screen("text Text_TaskTip"));
            game.Play("click Image_Button_Task\nwait 1");
            Assert.Equal("text Text_Desc: Reach player level 4", game.Screen("text Text_Desc: Reach"));
            // player level (5 diamonds), price upgrade (30 coins), VIP (5 diamonds); the drink row is locked
            game.Play("click Item_Task(Clone)/Image_Button\nwait 1\nclick Item_Task(Clone)/Image_Button\nwait 1\nclick Item_Task(Clone)/Image_Button\nwait 1");
            // After three claims the remaining row is the locked drink task, so a fourth click has
            // no active button to press.
            Assert.Contains("no active button", game.Play("click Item_Task(Clone)/Image_Button"));
            Assert.Equal("text Text_Progress: 0/1", game.Screen("text Text_Progress: 0"));
            // No coins are seeded, so the coin total equals the single 30-coin reward.
            Assert.Equal(30, game.Stat("coins"));
            Assert.Equal(40, game.Stat("diamonds"));
            game.Play("click Button_CloseTask\nwait 1");
            Assert.DoesNotContain("Text_TaskTip", game.Play("screen"));
            Assert.Equal("text Text_Coin: 30", game.Screen("text Text_Coin"));
            var save = game.Save();
            // Claiming advances each type's saved id by one, so 103 becomes 104, and the unseeded
            // function and special types move on to 202 and 402.
            Assert.Equal("104", save["CurrentTaskId_Type_PlayerLevelTask"]);
            Assert.Equal("202", save["CurrentTaskId_Type_FunctionLevelTask"]);
            Assert.Equal("402", save["CurrentTaskId_Type_SpecialTask"]);
            Assert.Equal("0", save["VipShownCount"]);
            Assert.Equal("0", save["SuperBurgerShownCount"]);
        }

        /// <summary>
        /// Restarts the game and waits one step so the data tables are loaded before the lookup.
        /// Every caller therefore starts from a fresh game.
        /// </summary>
        static DRTask Row(int id)
        {
            Game.StartHere();
            Player.Program.Wait(1);
            return GameEntry.DataTable.GetDataTable<DRTask>().GetDataRow(id);
        }

        [Theory]
        [InlineData(1, "PlayerLevelTask", 107)]
        [InlineData(2, "FunctionLevelTask", 215)]
        [InlineData(3, "DrinkLevelTask", 307)]
        [InlineData(4, "SpecialTask", 404)]
        public void TheTableTypeNumberNamesTheSaveKeyAndTheLastTaskEndsTheList(int number, string name, int last)
        {
            DRTask task = Row(last);
            Assert.Equal((TaskType)number, task.TaskType);
            Assert.Null(task.NextTask());
            // Storing -1 goes to the key "CurrentTaskId_Type_" plus the type name, and
            // GetCurrentTask then yields null.
            GameEntry.PersistentData.SetCurrentTaskId(task.TaskType, -1);
            Assert.Equal(-1, PlayerPrefs.GetInt("CurrentTaskId_Type_" + name));
            Assert.Null(Global.GetCurrentTask(task.TaskType));
        }

        [Theory]
        [InlineData(212, 2, 3, 0)]  // tag 23: scene 2, customer upgrade
        [InlineData(201, 1, 1, 0)]  // tag 11: scene 1, price
        [InlineData(307, 2, 0, 1)]  // tag 201: scene 2, drink 1
        [InlineData(303, 1, 0, 2)]  // tag 102: scene 1, drink 2
        public void TheTaskTagGivesSceneAndFunctionOrDrink(int id, int scene, int function, int drink)
        {
            // From the data, tag 23 splits into scene 2 and function 3, and tag 201 into scene 2
            // and drink 1. A zero in a data column means that accessor must throw.
            DRTask task = Row(id);
            Assert.Equal(scene, task.SceneId());
            if (function > 0) Assert.Equal(function, task.FunctionType());
            else Assert.Throws<NotSupportedException>(() => task.FunctionType());
            if (drink > 0) Assert.Equal(drink, task.DrinkNo());
            else Assert.Throws<NotSupportedException>(() => task.DrinkNo());
        }

        [Fact]
        public void PlayerAndSpecialTasksHaveNoScene()
        {
            Assert.Throws<NotSupportedException>(() => Row(101).SceneId());
            Assert.Throws<NotSupportedException>(() => Row(401).SceneId());
        }

        [Theory]
        [InlineData(3, 0, null)]    // the first special task (401) waits for level 4
        [InlineData(4, 0, 401)]
        [InlineData(3, 401, null)]  // so does a saved one
        [InlineData(3, 402, 402)]   // the next has no level to wait for
        public void ALevelConditionHidesTheCurrentTaskUntilReached(int level, int saved, int? current)
        {
            // The row is discarded; the call only starts the game.
            Row(401);
            GameEntry.PersistentData.SetPlayerLevel(level);
            GameEntry.PersistentData.SetCurrentTaskId(TaskType.SpecialTask, saved);
            // The answer is null while the current task's level condition is unmet.
            Assert.Equal(current, Global.GetCurrentTask(TaskType.SpecialTask)?.Id);
        }
    }
}
