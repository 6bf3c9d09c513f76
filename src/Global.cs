/*
 * Holds process-wide static state and helpers shared across the game. These include the lazily
 * created SDK manager object, a customer counter that never goes below 0, and flags for restart,
 * offline form display and challenges. It also decides whether the offline reward form or the
 * fresh gift event comes next, counts a scene's stars, resolves the current task for a task type,
 * and raycasts the UI at a screen point. Persistent data and data tables are read on every call,
 * not cached.
 */
using System;
using System.Collections.Generic;
using GameFramework.Event;
using GameFramework;
using UnityEngine;
using System.Linq;
using System.Numerics;
using UnityEngine.EventSystems;
using Vector2 = UnityEngine.Vector2;
using System.Globalization;

namespace SynoMex
{
    public static class Global
    {
        public static readonly float Tolerance = 0.00001f;
        private static GameObject _SDKManager;

        public static bool SDKOfflineNotified { get; private set; }

        public static bool OfflineFormShown { get; set; }

        public static DateTime IntAdShowTime { get; set; }

        public static bool InChallenge { get; set; }

        public static int ChallengeCommonUserCnt { get; set; }

        /// <summary>
        /// Super burger levels above 1 take the quantity from their DRSuperDrink row. Levels 0 and
        /// 1 use the Advertisement_Drink parameter, or 3 when that row is missing.
        /// </summary>
        public static int SuperDrinkWanted()
        {
            int superBurgerLevel = GameEntry.PersistentData.GetSuperBurgerLevel();
            if (superBurgerLevel > 1)
            {
                DRSuperDrink superBurger = GameEntry.DataTable.GetDataTable<DRSuperDrink>().GetDataRow(superBurgerLevel);
                return superBurger.Quantity;
            }
            DRParam burgerParam = GameEntry.DataTable.GetDataTable<DRParam>().GetDataRow(p => p.Name == "Advertisement_Drink");
            int superBurgerNumber = 3;
            if (burgerParam != null)
            {
                superBurgerNumber = int.Parse(burgerParam.Value);
            }
            return superBurgerNumber;
        }

        private static int customerCnt = 0;

        public static int GetCustomerCount()
        {
            return customerCnt < 0 ? 0 : customerCnt;
        }

        public static void IncreaseCustomerCount()
        {
            customerCnt++;
        }

        /// <summary>
        /// The counter is clamped at 0, so extra decrements cannot leave later increments starting
        /// from a negative count.
        /// </summary>
        public static void DecreaseCustomerCount()
        {
            customerCnt--;
            if (customerCnt < 0)
                customerCnt = 0;
        }

        /// <summary>
        /// On the first read, or after the stored object is set to null or destroyed (Unity's ==
        /// null covers both), the getter builds a new object, adds HBSDKManager, calls Init on it
        /// and sets SDKOfflineNotified. Assigning a value through the setter bypasses that setup.
        /// </summary>
        public static GameObject SDKManager
        {
            get
            {
                if (_SDKManager == null)
                {
                    _SDKManager = new GameObject();
                    _SDKManager.AddComponent<HBSDKManager>();
                    _SDKManager.GetComponent<HBSDKManager>().Init();
                    SDKOfflineNotified = true;
                    _SDKManager.name = "SDKManager";
                }
                return _SDKManager;
            }
            set
            {
                _SDKManager = value;
            }
        }

        public static bool GameStartEventSent = false;
        public static bool PlayDaySent { get; set; }
        public static LoadingForm LoadingForm;

        public static Dictionary<int, int> LevelPrevScore = new Dictionary<int, int>();

        public static int RewardCDTimes { get; set; }

        public static void SendPlayTimeEvent()
        {
            HBSDKManager sdkManager = SDKManager.GetComponent<HBSDKManager>();
            if (sdkManager != null)
            {
                sdkManager.PlayTimeObj.coin = GameEntry.PersistentData.GetCoinCount().ToString();
                sdkManager.SendEvent(SDKStatisticsEventType.PlayTime);
            }
        }

        //新手礼包
        public static bool WillShowNewGiftForm()
        {
            //如果已经领取过，不会弹出
            if (GameEntry.PersistentData.GetNewPlayerGiftFlag())
            {
                return false;
            }
            //参数控制
            //等级
            DRParam giftParam = GameEntry.DataTable.GetDataTable<DRParam>().GetDataRow(p => p.Name == "FreshGift_Show_Level");
            int freshGiftLevel = int.Parse(giftParam.Value);
            //概率
            giftParam = GameEntry.DataTable.GetDataTable<DRParam>().GetDataRow(p => p.Name == "FreshGift_Show_Ratio");
            float ShowRatio = float.Parse(giftParam.Value, CultureInfo.InvariantCulture);

            //如果当前等级大于参数等级
            if (GameEntry.PersistentData.GetPlayerLevel() > freshGiftLevel)
            {
                float dice = UnityEngine.Random.Range(0f, 1f);
                if (dice <= ShowRatio)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Runs only until the offline form has been opened once. When the computed reward is 0, it
        /// fires the ShowFreshGift event instead, and it does so on every call while the flag stays
        /// false.
        /// </summary>
        public static void CheckOfflineReward(int interval)
        {
            if (!OfflineFormShown)
            {
                BigInteger offlineCoin = BurgerUtility.GetDeactiveRewardCoinCount(interval);
                if (offlineCoin > 0)
                {
                    GameEntry.UI.OpenUIForm(UIFormId.OfflineEarning, offlineCoin);
                    OfflineFormShown = true;
                }
                else
                {
                    CommonEvent freshGiftEvent = ReferencePool.Acquire<CommonEvent>();
                    freshGiftEvent.EventType = CommonEventType.ShowFreshGift;
                    GameEntry.Event.Fire(null, freshGiftEvent);
                }
            }
        }

        public static int StarCount(int sceneId)
        {
            // Only non-super drinks of the scene are counted, in the order the table returns them.
            DRDrink[] normalDrinks = GameEntry.DataTable.GetDataTable<DRDrink>().GetDataRows(p => p.SceneId == sceneId && p.IsSuperDrink == 0);

            int starCount = 0;
            int unlockCount = 0;
            foreach (var drink in normalDrinks)
            {
                //如果工作站还没解锁，直接跳过接下来的统计
                if (!GameEntry.PersistentData.WorkStationIsUnlock(drink.Id))
                {
                    // Leaves the loop, so no drink after the first locked station adds stars, even
                    // one that is unlocked.
                    break;
                }

                var material = drink.GetBottleMaterials();
                int curLevel = GameEntry.PersistentData.GetDrinkLevel(drink.Id);
                // Scans the materials from the highest index down and adds index + 1 for the first
                // one whose level has been reached. Example: material levels [1, 5, 10] and drink
                // level 6 stop at index 1 and add 2. A drink level below the first material adds
                // 0.
                for (int i = material.Count - 1; i >= 0; i--)
                {
                    if (material[i].Level <= curLevel)
                    {
                        starCount += (i + 1);
                        break;
                    }
                }

                unlockCount++;
            }
            return starCount;
        }

        public static bool RestartFlag { get; private set; }

        public static void RestartGame()
        {
            RestartFlag = true;
        }

        public static void Restarted()
        {
            RestartFlag = false;
        }

        /// <summary>
        /// A saved id of -1 means no task. An id of 0 means the first task, taken as the lowest Id
        /// of that type, and any other id is looked up directly. Either way, a task with a Level
        /// condition is returned only when the player level is at least its ConditionValue, so a
        /// level 3 task gives null at level 2.
        /// </summary>
        public static DRTask GetCurrentTask(TaskType type)
        {
            int currentTaskId = GameEntry.PersistentData.GetCurrentTaskId(type);
            if (currentTaskId == -1)
            {
                return null;
            }

            int playerLevel = GameEntry.PersistentData.GetPlayerLevel();
            if (currentTaskId == 0)
            {
                //说明说第一个任务，找到code最小值
                DRTask task = GameEntry.DataTable.GetDataTable<DRTask>().GetDataRows(p => p.TaskType == type).OrderBy(p => p.Id).FirstOrDefault();
                //如果第一个任务需要先达到对应等级
                if (task.ConditionType == TaskConditionType.Level)
                {
                    if (playerLevel >= task.ConditionValue)
                    {
                        return task;
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return task;
                }
            }
            else
            {
                DRTask task = GameEntry.DataTable.GetDataTable<DRTask>().GetDataRow(currentTaskId);
                
                if (task.ConditionType == TaskConditionType.Level)
                {
                    if (playerLevel >= task.ConditionValue)
                    {
                        return task;
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return task;
                }
            }
        }

        /// <summary>
        /// Raycasts every raycaster of the current EventSystem at the point and reports whether
        /// anything was hit.
        /// </summary>
        public static bool IsPointerOverUIObject(Vector2 screenPosition)
        {
            PointerEventData pointerEventData = new PointerEventData(EventSystem.current);
            pointerEventData.position = new Vector2(screenPosition.x, screenPosition.y);
            List<RaycastResult> results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(pointerEventData, results);
            return results.Count > 0;
        }

        public static GameObject ClickObject(Vector2 position)
        {
            PointerEventData pointerEventData = new PointerEventData(EventSystem.current);
            pointerEventData.position = new Vector2(position.x, position.y);
            List<RaycastResult> results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(pointerEventData, results);
            // RaycastAll sorts its results, so the first entry is the topmost object under the
            // point.
            if (results.Count > 0)
                return results[0].gameObject;
            return null;
        }
    }
}
