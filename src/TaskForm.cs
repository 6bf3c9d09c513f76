/*
 * Shows the player's current tasks as a scrolling list and handles reward claims. On open it asks
 * Global for the current task of each of the four task types. For each task found, it loads the
 * row prefab asynchronously, places it under the scroll view content and fills it with
 * TaskListItem.SetData. A row whose claim animation finishes fires TaskItemEvent, which
 * OnItemEvent handles: it reports the claim, grants the reward, stores the next task id, and then
 * either refills the row or destroys it. The event subscription lives only from OnOpen to OnClose,
 * and OnClose also destroys every row and notifies other listeners and the guide system.
 */
using System;
using System.Numerics;
using UnityEngine;
using System.Collections.Generic;
using GameFramework;
using GameFramework.Event;
using GameFramework.Resource;
using UnityEngine.UI;

namespace SynoMex
{
	public class TaskForm : StatusFormBase
	{
        [SerializeField] private ScrollRect ScrollView;
        [SerializeField] private Text TextCompleted;

        /// <summary>
        /// Keyed by task type cast to int (1 to 4); the claim handler looks rows up and removes
        /// them with the same key, so OnOpen adds each row under its TaskType value.
        /// </summary>
        private Dictionary<int, GameObject> Items;

        public TaskForm()
        {

	    }

        protected override void OnInit(object userData)
        {
            base.OnInit(userData);
        }

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);

            // Subscribed on each opening and unsubscribed in OnClose, so claims are handled only
            // while the form is open.
            GameEntry.Event.Subscribe(TaskItemEvent.EventId, OnItemEvent);
            Items = new Dictionary<int, GameObject>(4);
            // Each load callback captures this dictionary. If the form is closed and opened again
            // before a load finishes, Items holds a newer dictionary, rows != Items, and the stale
            // load adds nothing.
            var rows = Items;

            // Counts tasks found, not rows created, so it is known right away without waiting for
            // any load.
            int reqCount = 0;
            var playerLevelTask = Global.GetCurrentTask(TaskType.PlayerLevelTask);
            if (playerLevelTask != null)
            {
                // Loads are asynchronous, so rows can appear in any order; a load that completes
                // after this opening was closed makes no row.
                GameEntry.Resource.LoadAsset(AssetUtility.GetUIItemAssets("Item_Task"),
                    new LoadAssetCallbacks(
                        (assetName, asset, duration, userData) =>
                        {
                            if (!Available || rows != Items)
                                return;
                            var go = GameObject.Instantiate((GameObject) asset, ScrollView.content);
                            var item = go.GetComponent<TaskListItem>();
                            item.SetData(playerLevelTask);
                            Items.Add((int) TaskType.PlayerLevelTask, go);
                            //引导
                            var component =
	                            ReferencePool.Acquire<SendToGuideSystemEvent>();
                            // The guide gets TaskFormOpen only from this callback. That happens
                            // only when a player-level task exists and its row has been made, with
                            // the form itself as Data.
                            component.Type = GuideEventType.TaskFormOpen;
                            component.Data = this;
                            GameEntry.Event.Fire(this, component);
                        }
                    )
                );
                reqCount++;
            }

            var updateLevelTask = Global.GetCurrentTask(TaskType.FunctionLevelTask);
            if (updateLevelTask != null)
            {
                GameEntry.Resource.LoadAsset(AssetUtility.GetUIItemAssets("Item_Task"),
                    new LoadAssetCallbacks(
                        (assetName, asset, duration, userData) =>
                        {
                            if (!Available || rows != Items)
                                return;
                            var go = GameObject.Instantiate((GameObject) asset, ScrollView.content);
                            var item = go.GetComponent<TaskListItem>();
                            item.SetData(updateLevelTask);
                            Items.Add((int) TaskType.FunctionLevelTask, go);
                        }
                    )
                );
                reqCount++;
            }

            var drinkLevelTask = Global.GetCurrentTask(TaskType.DrinkLevelTask);
            if (drinkLevelTask != null)
            {
                GameEntry.Resource.LoadAsset(AssetUtility.GetUIItemAssets("Item_Task"),
                    new LoadAssetCallbacks(
                        (assetName, asset, duration, userData) =>
                        {
                            if (!Available || rows != Items)
                                return;
                            var go = GameObject.Instantiate((GameObject) asset, ScrollView.content);
                            var item = go.GetComponent<TaskListItem>();
                            item.SetData(drinkLevelTask);
                            Items.Add((int) TaskType.DrinkLevelTask, go);
                        }
                    )
                );
                reqCount++;
            }

            var specialTask = Global.GetCurrentTask(TaskType.SpecialTask);
            if (specialTask != null)
            {
                GameEntry.Resource.LoadAsset(AssetUtility.GetUIItemAssets("Item_Task"),
                    new LoadAssetCallbacks(
                        (assetName, asset, duration, userData) =>
                        {
                            if (!Available || rows != Items)
                                return;
                            var go = GameObject.Instantiate((GameObject) asset, ScrollView.content);
                            var item = go.GetComponent<TaskListItem>();
                            item.SetData(specialTask);
                            Items.Add((int) TaskType.SpecialTask, go);
                        }
                    )
                );
                reqCount++;
            }

            // Decided as soon as the loads are issued: with no current task of any of the four
            // types, only the completed text is shown.
            if (reqCount == 0)
            {
                TextCompleted.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// The sender must be the TaskListItem that fired the event, since the cast throws for any
        /// other sender; the task comes from the event, not from the row.
        /// </summary>
        private void OnItemEvent(object sender, GameEventArgs e)
        {
            var item = (TaskListItem) sender;
            var task = ((TaskItemEvent) e).Task;
            //统计任务完成
            HBSDKManager hbsdkManager = Global.SDKManager.GetComponent<HBSDKManager>();
            // The task id goes into the SDK task record, together with the current player level,
            // before the statistics event is sent.
            hbsdkManager.Task.type = task.Id;
            hbsdkManager.Task.playerlevel = GameEntry.PersistentData.GetPlayerLevel();
            hbsdkManager.SendEvent(SDKStatisticsEventType.Task);

            //奖励
            if (task.RewardType == TaskRewardType.Coin)
            {
                // The coin effect starts at the row's reward icon and ends at the Image under
                // CoinText.
                SetCoinEffectPosition(item.GetDiamondOrCoinTransform(), CoinText.gameObject.GetComponentInChildren<Image>().rectTransform);
                AddCoins(task.RewardAmount, false);
            }
            else
            {
                SetDiamondEffectPosition(item.GetDiamondOrCoinTransform(), DiamondText.gameObject.GetComponentInChildren<Image>().rectTransform);
                // The amount reaches AddDiamond's int through its string form; int.Parse throws if
                // that string is outside the int range.
                var rewardStr = task.RewardAmount.ToString();
                AddDiamond(int.Parse(rewardStr));
            }

            // TaskListItem measures special tasks by these two counters, so zeroing both makes the
            // next special task count from zero.
            if (task.TaskType == TaskType.SpecialTask)
            {
                //如果点击了特殊任务,那么播放角色次数清零
                GameEntry.PersistentData.SetVipShownCount(0);
                GameEntry.PersistentData.SetSuperBurgerShownCnt(0);
            }

            // Tasks of one type form a chain: the next task becomes current and reuses the same
            // row.
            var nextTask = task.NextTask();

            if (nextTask != null)
            {
                GameEntry.PersistentData.SetCurrentTaskId(task.TaskType, nextTask.Id);
                // SetData sets the row's button state again. If the next goal is already met, the
                // button the click disabled becomes enabled again.
                item.SetData(nextTask);
            }
            else
            {
                // With no next task, -1 is stored for this type, and the row is destroyed and
                // removed under the same int key OnOpen used.
                GameEntry.PersistentData.SetCurrentTaskId(task.TaskType, -1);
                var go = Items[(int) task.TaskType];
                Destroy(go);
                Items.Remove((int) task.TaskType);
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        protected override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
        }

        protected override void OnClose(object userData)
        {
            base.OnClose(userData);

            // Rows are destroyed and the dictionary is cleared; the next OnOpen makes a new
            // dictionary anyway.
            foreach (var pair in Items)
            {
                Destroy(pair.Value);
            }

            Items.Clear();

            // Unsubscribed before the closing events fire, so no claim can be handled after this
            // point.
            GameEntry.Event.Unsubscribe(TaskItemEvent.EventId, OnItemEvent);

            // Other listeners learn of the closing first, and the guide system's TaskFormClose is
            // fired after it.
            var e = ReferencePool.Acquire<CommonEvent>();
            e.EventType = CommonEventType.TaskFormClosing;
            GameEntry.Event.Fire(this, e);

            //引导
            var component =
	            ReferencePool.Acquire<SendToGuideSystemEvent>();
            component.Type = GuideEventType.TaskFormClose;
            GameEntry.Event.Fire(this, component);
        }
    }
}
