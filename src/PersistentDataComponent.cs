/*
 * Stores game progress as key/value pairs in Unity PlayerPrefs, with four in-memory caches, one
 * each for int, bool, float and string. A getter serves a key from its cache and, on the first
 * miss, loads it from PlayerPrefs or the supplied default. A setter updates the cache and writes
 * PlayerPrefs at once, unless the key is marked memory-only; such keys are never persisted.
 * Synchronize rewrites the persisted cache entries, and Clear wipes everything. The methods in the
 * region below build keys from format strings and ids, then route levels, currencies, upgrades,
 * flags and timestamps through these primitives.
 */
using System.Collections.Generic;
using System.Linq;
using GameFramework.DataTable;
using LitJson;
using UnityEngine;
using UnityGameFramework.Runtime;
namespace SynoMex
{
    public sealed class PersistentDataComponent : GameFrameworkComponent
    {
        /// <summary>
        /// string.Format fills the {0}/{1} placeholders with ids. For example, kTargetStateFormat
        /// with 3 and 2 gives "Level_3_Target_2_State". Changing any of these strings orphans
        /// values already saved under the old key.
        /// </summary>
        private const string kIsFirstOpen = "FirstOpen";
        private const string kLevelFormat = "Level_{0}";
        private const string kMaterialFormat = "Material_{0}";
        private const string kCoinCount = "CoinCount";
        private const string kDiamondCount = "DiamondCount";
        private const string kHamburgCountInLevelFormat = "HamburgCountInLevel_{0}";
        private const string kLevelPointsFormat = "Level_{0}_Points";
        private const string kTargetStateFormat = "Level_{0}_Target_{1}_State";
        private const string kCurrentLevel = "CurrentLevel";
        private const string kDecorationInLevelFormat = "Decoration_{0}_InLevel_{1}";
        private const string kUsedDecorationFormat = "UsedDecoration_{0}";
        private const string kDecorationFormat = "Decoration_{0}";
        private const string kLevelHighestScore = "Level_{0}_Highest_Score";
        private const string kHamburgTopInLevelFormat = "HamburgTopInLevel_{0}";
        private const string kUsedHamburgTop = "UseHamburgTop";
        private const string kShouldShowTargetTip = "ShouldShowTargetTip";

        /// <summary>
        /// Each value type has its own cache, so the same key read as int and as bool gets two
        /// independent entries that can disagree.
        /// </summary>
        private Dictionary<string, int> m_CachedIntData = new Dictionary<string, int>();

        private Dictionary<string, bool> m_CachedBoolData = new Dictionary<string, bool>();

        private Dictionary<string, float> m_CachedFloatData = new Dictionary<string, float>();

        private Dictionary<string, string> m_CachedStringData = new Dictionary<string, string>();

        /// <summary>
        /// Keys listed here are skipped both by the setters' PlayerPrefs writes and by Synchronize.
        /// A key stays listed until Remove or Clear, even if it is later set with onlyInMemory
        /// false. In that case the setter writes PlayerPrefs, but Synchronize still skips the key.
        /// </summary>
        private List<string> m_OnlyInMemoryKeys = new List<string>();

        public PersistentDataComponent() { }

        /// <summary>
        /// 是否仅在内存缓存中
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool OnlyCachedInMemory(string key)
        {
            return m_OnlyInMemoryKeys.Contains(key);
        }

        /// <summary>
        /// 添加一个 仅仅缓存在内存中的 key
        /// </summary>
        /// <param name="key"></param>
        private void AddOnlyInMemoryKey(string key)
        {
            if (OnlyCachedInMemory(key) == false)
            {
                m_OnlyInMemoryKeys.Add(key);
            }
        }

        /// <summary>
        /// 从Key获取 PlayerPrefs 的Bool值，如果没有则返回可选参数值。（使用缓存）
        /// </summary>
        /// <param name="key">键</param>
        /// <param name="defaultValue">可选参数</param>
        public bool GetBoolValue(string key, bool defaultValue = false)
        {
            if (m_CachedBoolData.ContainsKey(key) == false)
            {
                bool value = GetPlayerPrefsBool(key, defaultValue);
                m_CachedBoolData.Add(key, value);
            }

            return m_CachedBoolData[key];
        }

        /// <summary>
        /// 设置 PlayerPrefs的值（使用缓存）
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void SetBoolValue(string key, bool value, bool onlyInMemory = false)
        {
            if (onlyInMemory)
            {
                AddOnlyInMemoryKey(key);
            }
            else
            {
                SavePlayerPrefsBool(key, value);
            }

            m_CachedBoolData[key] = value;
        }

        /// <summary>
        /// 获取INT 缓存值
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public int GetIntValue(string key, int defaultValue = 0)
        {
            // Same lazy-load rule as GetBoolValue: a default used on the first miss is cached and
            // wins over later, different defaults.
            if (m_CachedIntData.ContainsKey(key) == false)
            {
                int value = PlayerPrefs.GetInt(key, defaultValue);
                m_CachedIntData.Add(key, value);
            }

            return m_CachedIntData[key];
        }

        /// <summary>
        /// 保存Int 类型
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void SetIntValue(string key, int value, bool onlyInMemory = false)
        {
            m_CachedIntData[key] = value;
            if (onlyInMemory)
            {
                AddOnlyInMemoryKey(key);
            }
            else
            {
                PlayerPrefs.SetInt(key, value);
            }
        }

        /// <summary>
        /// 获取字符传值
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public string GetStringValue(string key)
        {
            if (false == m_CachedStringData.ContainsKey(key))
            {
                if (PlayerPrefs.HasKey(key))
                {
                    m_CachedStringData.Add(key, PlayerPrefs.GetString(key));
                }
                else
                {
                    return null;
                }
            }

            return m_CachedStringData[key];
        }

        /// <summary>
        /// 保存字符传
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void SetStringValue(string key, string value, bool onlyInMemory = false)
        {
            if (onlyInMemory)
            {
                AddOnlyInMemoryKey(key);
            }
            else
            {
                PlayerPrefs.SetString(key, value);
            }

            m_CachedStringData[key] = value;
        }

        /// <summary>
        /// 获取float值
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public float GetFloatValue(string key, float defaultValue = 0.0f)
        {
            if (m_CachedFloatData.ContainsKey(key) == false)
            {
                float val = PlayerPrefs.GetFloat(key, defaultValue);
                m_CachedFloatData.Add(key, val);
            }

            return m_CachedFloatData[key];
        }

        /// <summary>
        /// 保存float值
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void SetFloatValue(string key, float value, bool onlyInMemory = false)
        {
            if (onlyInMemory)
            {
                AddOnlyInMemoryKey(key);
            }
            else
            {
                PlayerPrefs.SetFloat(key, value);
            }

            m_CachedFloatData[key] = value;
        }

        /// <summary>
        /// 从PlayerPrefs中获取 bool 值
        /// </summary>
        /// <param name="key"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public bool GetPlayerPrefsBool(string key, bool defaultValue = false)
        {
            int val = PlayerPrefs.GetInt(key, defaultValue ? 1 : 0);
            return val == 0 ? false : true;
        }

        /// <summary>
        /// 从PlayerPrefs中保存 bool 值
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void SavePlayerPrefsBool(string key, bool value)
        {
            PlayerPrefs.SetInt(key, value ? 1 : 0);
        }


        /// <summary>
        /// 从key对应的值
        /// </summary>
        /// <param name="key"></param>
        private void Remove(string key)
        {
            //移除会话中的key
            m_CachedIntData.Remove(key);
            m_CachedBoolData.Remove(key);
            m_CachedFloatData.Remove(key);
            m_CachedStringData.Remove(key);
            if (OnlyCachedInMemory(key))
            {
                m_OnlyInMemoryKeys.Remove(key);
            }

            //移除本地中的key
            if (PlayerPrefs.HasKey(key))
            {
                PlayerPrefs.DeleteKey(key);
            }
        }

        /// <summary>
        /// Checks only PlayerPrefs. A memory-only key, or a default that is only cached, reports
        /// false here even though the getters return a value for it.
        /// </summary>
        public bool HasKey(string key)
        {
            return PlayerPrefs.HasKey(key);
        }

        /// <summary>
        /// 同步数据
        /// 把数据全部写入到磁盘中
        /// </summary>
        public void Synchronize(bool abnormal = false)
        {
            foreach (var intData in m_CachedIntData)
            {
                if (OnlyCachedInMemory(intData.Key))
                {
                    continue;
                }
                PlayerPrefs.SetInt(intData.Key, intData.Value);
            }

            foreach (var keyValuePair in m_CachedBoolData)
            {
                if (OnlyCachedInMemory(keyValuePair.Key))
                {
                    continue;
                }
                SavePlayerPrefsBool(keyValuePair.Key, keyValuePair.Value);
            }

            foreach (var floatData in m_CachedFloatData)
            {
                if (OnlyCachedInMemory(floatData.Key))
                {
                    continue;
                }
                PlayerPrefs.SetFloat(floatData.Key, floatData.Value);
            }

            foreach (var stringData in m_CachedStringData)
            {
                if (OnlyCachedInMemory(stringData.Key))
                {
                    continue;
                }
                PlayerPrefs.SetString(stringData.Key, stringData.Value);
            }

            if (abnormal)
            {
                PlayerPrefs.Save();
            }
        }


        /// <summary>
        /// 清除
        /// </summary>
        public void Clear()
        {
            // Besides emptying the caches, PlayerPrefs.DeleteAll erases every PlayerPrefs key,
            // including keys this component did not write.
            m_CachedBoolData.Clear();
            m_CachedFloatData.Clear();
            m_CachedIntData.Clear();
            m_CachedStringData.Clear();
            m_OnlyInMemoryKeys.Clear();

            PlayerPrefs.DeleteAll();
        }


        //===============================//
        #region 业务接口
        /// <summary>
        /// 是否已经完成新手引导
        /// </summary>
        /// <returns></returns>
        public bool IsFirstOpen()
        {
            // Defaults to true, so a fresh install reports a first open until SetFirstOpen(false)
            // is called.
            return GetBoolValue(kIsFirstOpen, true);
        }

        /// <summary>
        /// 设置新手引导开启标志
        /// </summary>
        /// <param name="value"></param>
        public void SetFirstOpen(bool value)
        {
            SetBoolValue(kIsFirstOpen, value);
            SavePlayerPrefsBool(kIsFirstOpen, value);
        }

        /// <summary>
        /// 获取关卡的锁定状态
        /// </summary>
        /// <param name="levelId"></param>
        /// <returns>true: lock</returns>
        public bool GetLevelLockState(int levelId, bool defaultValue = true)
        {
            // Level 1 is always unlocked, whatever is stored under Level_1.
            if (levelId == 1)
            {
                return false;
            }
            var key = string.Format(kLevelFormat, levelId);
            return GetBoolValue(key, defaultValue);
        }

        /// <summary>
        /// 设置关卡锁定的状态
        /// </summary>
        /// <param name="levelId"></param>
        /// <param name="value"></param>
        public void SetLevelLockState(int levelId, bool value)
        {
            var key = string.Format(kLevelFormat, levelId);
            SetBoolValue(key, value);
        }

        /// <summary>
        /// Filters levelIds, or every DRScene id if none is given, down to the unlocked ones,
        /// keeping the input order. The smallest scene id always counts as unlocked. Example: ids
        /// {1,2,3} with Level_2 stored as false and Level_3 absent returns [1,2]. Min throws if the
        /// scene table has no rows.
        /// </summary>
        public int[] GetUnlockLevels(IEnumerable<int> levelIds = null)
        {
            if (levelIds == null)
            {
                levelIds = GameEntry.DataTable.GetDataTable<DRScene>().Select(p => p.Id);
            }

            int minUnlockLevel = GameEntry.DataTable.GetDataTable<DRScene>().Min(p => p.Id);

            List<int> unlocks = new List<int>();
            foreach (var levelId in levelIds)
            {
                if (minUnlockLevel == levelId)
                {
                    unlocks.Add(levelId);
                    continue;
                }

                bool isLock = GetLevelLockState(levelId, true);
                if (!isLock)
                    unlocks.Add(levelId);
            }

            return unlocks.ToArray();
        }

        /// <summary>
        /// Walks the scene rows from last to first and returns the first unlocked id, so "max"
        /// means last in row order, not largest id. It returns 0 only when no row is unlocked; a
        /// row with id 1 is always unlocked.
        /// </summary>
        public int GetMaxUnlockLevelId()
        {
            var scenes = GameEntry.DataTable.GetDataTable<DRScene>().GetAllDataRows();

            int levelId = 0;
            for (int i = scenes.Length - 1; i >= 0; i--)
            {
                bool isLock = GetLevelLockState(scenes[i].Id);
                if (!isLock)
                {
                    levelId = scenes[i].Id;
                    break;
                }
            }

            return levelId;
        }

        /// <summary>
        /// 获取材料的锁定状态
        /// </summary>
        /// <param name="materialId"></param>
        public bool GetMaterialLockState(int materialId, bool defaultValue = true)
        {
            var key = string.Format(kMaterialFormat, materialId);
            return GetBoolValue(key, defaultValue);
        }

        /// <summary>
        /// 设置材料锁定状态
        /// </summary>
        /// <param name="materialId"></param>
        /// <param name="value"></param>
        public void SetMaterialLockState(int materialId, bool value)
        {
            var key = string.Format(kMaterialFormat, materialId);
            SetBoolValue(key, value);
        }

        /// <summary>
        /// 取游戏内币的数量
        /// </summary>
        /// <returns></returns>
        public BigInteger GetCoinCount()
        {
            // Coins are stored as a decimal string so that values beyond int range survive. When
            // the key is absent, the first comma-separated entry of the "Defalut_Resource" param
            // is returned; this default is neither cached nor saved. Example: Value "500,20" gives
            // 500 coins. It returns 0 if that row is missing.
            string str = GetStringValue(kCoinCount);
            var drResource = GameEntry.DataTable.GetDataTable<DRParam>().GetDataRow(p => p.Name == "Defalut_Resource");
            if (str == null)
            {
                if (drResource != null)
                {
                    string[] amounts = drResource.Value.Split(',');
                    return int.Parse(amounts[0]);
                }
                return 0;
            }
            else
            {
                return new BigInteger(str);
            }
        }

        /// <summary>
        /// 设置游戏内币的数量
        /// </summary>
        /// <param name="count"></param>
        public void SetCoinCount(BigInteger count)
        {
            SetStringValue(kCoinCount, count.ToString());
        }


        /// <summary>
        /// 取游戏总分
        /// </summary>
        /// <returns></returns>
        public BigInteger GetScore()
        {
            string str = GetStringValue("TotalScore");
            if (str == null)
            {
                return 0;
            }
            else
            {
                return new BigInteger(str);
            }
        }

        /// <summary>
        /// 设置游戏总分
        /// </summary>
        /// <param name="score"></param>
        public void SetScore(BigInteger score)
        {
            SetStringValue("TotalScore", score.ToString());
        }

        /// <summary>
        /// 取进游戏钻石的数量
        /// </summary>
        /// <returns></returns>
        public int GetDiamondCount()
        {
            // -1 marks "never set", and the -1 is cached. While the key is unset, each call
            // returns the second entry of "Defalut_Resource" (20 for "500,20"). If that row is
            // missing, it returns -1. Any stored negative count also falls back to the default.
            int count = GetIntValue(kDiamondCount, -1);
            if (count < 0)
            {
                var drResource = GameEntry.DataTable.GetDataTable<DRParam>().GetDataRow(p => p.Name == "Defalut_Resource");
                if (drResource != null)
                {
                    string[] amounts = drResource.Value.Split(',');
                    return int.Parse(amounts[1]);
                }
            }

            return count;
        }

        /// <summary>
        /// 设置进游戏钻石的数量
        /// </summary>
        /// <param name="count"></param>
        public void SetDiamondCount(int count)
        {
            SetIntValue(kDiamondCount, count);
        }

        public int GetWatchUnlockAdCount(int sceneId)
        {
            // One counter per scene, e.g. scene 4 uses "WatchUnlockAd_Count_4".
            var key = string.Format("WatchUnlockAd_Count_{0}", sceneId);
            return GetIntValue(key);
        }
        public void SetWatchUnlockAdCount(int cnt, int sceneId)
        {
            var key = string.Format("WatchUnlockAd_Count_{0}", sceneId);
            SetIntValue(key, cnt);
        }

        /// <summary>
        /// 关卡分数
        /// </summary>
        /// <param name="levelId"></param>
        /// <returns></returns>
        public int GetLevelPoints(int levelId)
        {
            var key = string.Format(kLevelPointsFormat, levelId);
            return GetIntValue(key, 0);
        }

        /// <summary>
        /// 关卡分数
        /// </summary>
        /// <param name="levelId"></param>
        /// <param name="points"></param>
        public void SetLevelPoints(int levelId, int points)
        {
            var key = string.Format(kLevelPointsFormat, levelId);
            SetIntValue(key, points);
        }

        /// <summary>
        /// 获取关卡指定目标的完成状态
        /// 0：未完成
        /// 1：已完成
        /// 2：未完成，并多出的目标
        /// </summary>
        /// <param name="levelId"></param>
        /// <param name="targetId"></param>
        public int GetTargetState(int levelId, int targetId)
        {
            // Reads 0 for any level/target pair that was never stored.
            var key = string.Format(kTargetStateFormat, levelId, targetId);
            return GetIntValue(key, 0);
        }

        /// <summary>
        /// 获取在某关卡中若选择的汉堡块数
        /// </summary>
        /// <param name="level"></param>
        public int GetHamburgCountInLevel(int level)
        {
            var key = string.Format(kHamburgCountInLevelFormat, level);
            return GetIntValue(key);
        }

        public void SetHamburgCountInLevel(int level, int count)
        {
            var key = string.Format(kHamburgCountInLevelFormat, level);
            SetIntValue(key, count);
        }

        public int GetCurrentLevel()
        {
            return GetIntValue(kCurrentLevel, 1);
        }

        public void SetCurrentLevel(int level)
        {
            SetIntValue(kCurrentLevel, level);
        }

        public int GetUsedConveyorId()
        {
            return 10101;
        }

        public void SetUsedConveyorId(int id)
        {
            SetIntValue("Used_ConveyorId", id);
        }

        /// <summary>
        /// 获取装饰锁定状态
        /// </summary>
        /// <param name="decorationId"></param>
        public bool GetDecorationLockState(int decorationId, bool defaultValue = true)
        {
            var key = string.Format(kDecorationFormat, decorationId);
            return GetBoolValue(key, defaultValue);
        }

        /// <summary>
        /// 设置装饰锁定状态
        /// </summary>
        /// <param name="decorationId"></param>
        /// <param name="value"></param>
        public void SetDecorationLockState(int decorationId, bool value)
        {
            var key = string.Format(kDecorationFormat, decorationId);
            SetBoolValue(key, value);
        }

        public void SetLevelHighestScore(int levelId, int score)
        {
            var key = string.Format(kLevelHighestScore, levelId);
            SetIntValue(key, score);
        }

        public int GetLevelHighestScore(int levelId)
        {
            // A levelId of 0 means the current level. The setter has no such mapping and stores
            // under "Level_0_Highest_Score".
            if (levelId == 0)
            {
                levelId = GetCurrentLevel();
            }

            var key = string.Format(kLevelHighestScore, levelId);
            return GetIntValue(key, 0);
        }


        public void SetUsedHamburgTop(int id)
        {
            SetIntValue(kUsedHamburgTop, id);
        }

        /// <summary>
        /// 设置离线收入加成的等级，当更换HamburgTop时重置为0
        /// </summary>
        /// <param name="level"></param>
        public void SetOfflineLevel(int level)
        {
            SetIntValue("Offline_EarningLevel", level);
        }

        public int GetOfflineLevel()
        {
            return GetIntValue("Offline_EarningLevel", 0);
        }

        public void SetPerfectLevel(int level)
        {
            SetIntValue("Perfect_Level", level);
        }
        public int GetPerfectLevel()
        {
            return GetIntValue("Perfect_Level", 0);
        }

        public void SetChallengeTimeLevel(int level)
        {
            SetIntValue("Challenge_TimeLevel", level);
        }
        public int GetChallengeTimeLevel()
        {
            return GetIntValue("Challenge_TimeLevel");
        }

        /// <summary>
        /// 设置当前新手引导的步骤
        /// </summary>
        /// <param name="step"></param>
        public void SetGuideStep(int step)
        {
            SetIntValue("Guide_Step", step);
        }
        public int GetGuideStep()
        {
            return GetIntValue("Guide_Step", 1);
        }

        /// <summary>
        /// 设置5号引导结束类型
        /// 1  直接成功
        /// 2  失败结束
        /// 3  保持到第四关
        /// </summary>
        /// <param name="flag"></param>
        public void SetGuide5FinishedType(int flag)
        {
            SetIntValue("Guide5_Type", flag);
        }
        public int GetGuide5FinishedType()
        {
            return GetIntValue("Guide5_Type");
        }

        /// <summary>
        /// 第一次进入多个目标的关卡时，显示提醒动画
        /// </summary>
        /// <returns></returns>
        public bool ShouldShowTargetTip()
        {
            return GetBoolValue(kShouldShowTargetTip);
        }

        public void SetShouldShowTargetTip(bool value)
        {
            // Memory-only, so the flag resets to the default false on every launch.
            SetBoolValue(kShouldShowTargetTip, value, true);
        }

        /// <summary>
        /// 玩家等级提升
        /// </summary>
        public int GetPlayerLevel()
        {
            return GetIntValue("Player_Level");
        }

        /// <summary>
        /// Saves the level, then reports it to the SDK component on Global.SDKManager. If that
        /// object lacks HBSDKManager, GetComponent returns null and the call throws after the level
        /// is already set.
        /// </summary>
        public void SetPlayerLevel(int level)
        {
            SetIntValue("Player_Level", level);

            HBSDKManager sdk = Global.SDKManager.GetComponent<HBSDKManager>();
            sdk.SendPlayerLevelMessage(level.ToString());
        }

        /// <summary>
        /// 在现有的基础上，再次领取奖励
        /// </summary>
        /// <param name="sceneId"></param>
        /// <returns></returns>
        public bool GotBoxReward(int flag, int sceneId)
        {
            // Example: flag 2 in scene 3 uses key "BoxReward_Flag2_Sid3". Once set true by
            // SetBoxReward, the flag has no reset here.
            string key = string.Format("BoxReward_Flag{0}_Sid{1}", flag, sceneId);
            return GetBoolValue(key, false);
        }
        public void SetBoxReward(int flag, int sceneId)
        {
            string key = string.Format("BoxReward_Flag{0}_Sid{1}", flag, sceneId);
            SetBoolValue(key, true);
        }


        /// <summary>
        /// 大广告汉堡是否已经被影响过
        /// 可以播放表情，出现道具掉落
        /// </summary>
        /// <param name="burgerId"></param>
        public void SetAdvBurgerShown(int burgerId)
        {
            string key = string.Format("AdvBurgerShown_{0}", burgerId);
            SetBoolValue(key, true);
        }
        public bool AdvBurgerShown(int burgerId)
        {
            string key = string.Format("AdvBurgerShown_{0}", burgerId);
            return GetBoolValue(key, false);
        }

        /// <summary>
        /// Vip顾客是否已经被影响过
        /// 可以播放表情，出现道具掉落
        /// </summary>
        /// <param name="customerId"></param>
        public void SetVipShown(int customerId)
        {
            string key = string.Format("VipShown_{0}", customerId);
            SetBoolValue(key, true);
        }
        public bool VipShown(int customerId)
        {
            string key = string.Format("VipShown_{0}", customerId);
            return GetBoolValue(key, false);
        }

        /// <summary>
        /// 是否已经打过BOSS
        /// </summary>
        public void BossDone(int bossId)
        {
            // The setter and IsBossDone must share this exact literal key, spelling included, or
            // saved results are lost.
            string key = string.Format("BossDoen_{0}", bossId);
            SetBoolValue(key, true);
        }
        public bool IsBossDone(int bossId)
        {
            string key = string.Format("BossDoen_{0}", bossId);
            return GetBoolValue(key, false);
        }

        /// <summary>
        /// 获取饮料生产效率
        /// </summary>
        /// <returns></returns>
        public int GetDrinkLevel(int drinkId)
        {
            // Drinks start at level 1 when nothing is stored.
            string key = string.Format("Drink{0}_Level", drinkId);
            return GetIntValue(key, 1);
        }
        public void SetDrinkLevel(int drinkId, int level)
        {
            string key = string.Format("Drink{0}_Level", drinkId);
            SetIntValue(key, level);
        }

        /// <summary>
        /// 获取汉堡价格等级
        /// </summary>
        /// <returns></returns>
        public int GetBurgerPriceLevel(int sceneId = 0)
        {
            // A sceneId of 0 means the current level. Example: with current level 3, the key is
            // "UpgradePriceLevel_3". The speed and customer upgrade methods below map 0 the same
            // way.
            int scene = (sceneId == 0 ? GetCurrentLevel() : sceneId);
            string key = string.Format("UpgradePriceLevel_{0}", scene);
            return GetIntValue(key);
        }

        public void SetBurgerPriceLevel(int level, int sceneId = 0)
        {
            int scene = (sceneId == 0 ? GetCurrentLevel() : sceneId);
            string key = string.Format("UpgradePriceLevel_{0}", scene);
            SetIntValue(key, level);
        }

        /// <summary>
        /// 获取汉堡移动速度等级
        /// </summary>
        /// <returns></returns>
        public int GetSpeedLevel(int sceneId = 0)
        {
            int scene = (sceneId == 0 ? GetCurrentLevel() : sceneId);
            string key = string.Format("UpgradeSpeedLevel_{0}", scene);
            return GetIntValue(key);
        }

        public void SetSpeedLevel(int level, int sceneId = 0)
        {
            int scene = (sceneId == 0 ? GetCurrentLevel() : sceneId);
            string key = string.Format("UpgradeSpeedLevel_{0}", scene);
            SetIntValue(key, level);
        }

        /// <summary>
        /// 获取顾客升级收益等级
        /// </summary>
        /// <returns></returns>
        public int GetCustomerUpgradeLevel(int sceneId = 0)
        {
            int scene = (sceneId == 0 ? GetCurrentLevel() : sceneId);
            string key = string.Format("CustomerUpgradeLevel_{0}", scene);
            return GetIntValue(key);
        }

        public void SetCustomerUpgradeLevel(int level, int sceneId = 0)
        {
            int scene = (sceneId == 0 ? GetCurrentLevel() : sceneId);
            string key = string.Format("CustomerUpgradeLevel_{0}", scene);
            SetIntValue(key, level);
        }

        /// <summary>
        /// 获取工位是否解锁
        /// </summary>
        /// <param name="drinkId"></param>
        /// <returns></returns>
        public bool WorkStationIsUnlock(int drinkId)
        {
            // The first row in the drink table that belongs to the same scene counts as unlocked
            // regardless of stored state. An unknown drinkId returns a null row, and reading its
            // SceneId throws.
            var drink = GameEntry.DataTable.GetDataTable<DRDrink>().GetDataRow(drinkId);
            var list = GameEntry.DataTable.GetDataTable<DRDrink>().GetDataRows(p=>p.SceneId == drink.SceneId);
            if(list[0] == drink)
            {
                return true;
            }

            string key = string.Format("WorkStationStatus_DrinkId{0}", drinkId);
            return GetBoolValue(key);
        }

        /// <summary>
        /// 是否达到了解锁条件
        /// </summary>
        /// <param name="drinkId"></param>
        /// <returns></returns>
        public bool WorkStationCanUnlock(int drinkId)
        {
            // Returns false once the station is unlocked, and true when the player's level meets
            // the drink's PlayerLevel. Example: a requirement of 5 with player level 5 returns
            // true; with player level 4 it returns false.
            if (GameEntry.PersistentData.WorkStationIsUnlock(drinkId))
            {
                return false;
            }

            var drink = GameEntry.DataTable.GetDataTable<DRDrink>().GetDataRow(drinkId);
            int playerLevel = GameEntry.PersistentData.GetPlayerLevel();
            if (drink.PlayerLevel <= playerLevel)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 解锁工位
        /// </summary>
        /// <param name="drinkId"></param>
        /// <returns></returns>
        public bool UnlockWorkStation(int drinkId)
        {
            // Stores the unlock only when WorkStationCanUnlock allows it, so the return value
            // tells the caller whether anything changed.
            if (WorkStationCanUnlock(drinkId))
            {
                string key = string.Format("WorkStationStatus_DrinkId{0}", drinkId);
                SetBoolValue(key, true);
                return true;
            }

            return false;
        }

        /// <summary>
        /// 领取过新手礼物
        /// </summary>
        public bool GetNewPlayerGiftFlag()
        {
            return GetBoolValue("NewPlayerGiftFlag");
        }

        public void SetNewPlayerGiftFlag(bool flag = true)
        {
            SetBoolValue("NewPlayerGiftFlag", flag);
        }

        /// <summary>
        /// 是否购买了去除广告
        /// </summary>
        /// <returns></returns>
        public bool NoAdFlag()
        {
            return GetBoolValue("NoAdFlag");
        }

        public void SetNoAdFlag(bool flag = true)
        {
            SetBoolValue("NoAdFlag", flag);
        }

        /// <summary>
        /// 设置免费钻石领取的时间
        /// </summary>
        public void SetFreeDiamondTime()
        {
            // Stores local time as text. The getter parses it with DateTime.Parse and returns
            // DateTime.MinValue when nothing is stored.
            string time = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            SetStringValue("FreeDiamondTime", time);
        }
        public System.DateTime GetFreeDiamondTime()
        {
            string time = GetStringValue("FreeDiamondTime");
            if(time != null)
            {
                return System.DateTime.Parse(time);
            }

            return System.DateTime.MinValue;
        }

        /// <summary>
        /// 获取领取免费钻石的次数
        /// </summary>
        /// <returns></returns>
        public int GotFreeDiamondTimes()
        {
            return GetIntValue("GotFreeDiamondTimes");
        }

        public void SetGotFreeDiamondTimes(int times)
        {
            SetIntValue("GotFreeDiamondTimes", times);
        }


        /// <summary>
        /// 设置是否购买了遗产
        /// </summary>
        /// <param name="flag"></param>
        public void SetLobbyFlag(bool flag = true)
        {
            SetBoolValue("LobbyBoughtFlag", flag);
        }

        public bool GetLobbyFlag()
        {
            return GetBoolValue("LobbyBoughtFlag");
        }

        /// <summary>
        /// 设置是否购买了优惠券
        /// </summary>
        /// <param name="flag"></param>
        public void SetDutyFlag(bool flag = true)
        {
            SetBoolValue("DutyBoughtFlag", flag);
        }

        public bool GetDutyFlag()
        {
            return GetBoolValue("DutyBoughtFlag");
        }

        /// <summary>
        /// 设置购买的离线收入项目与时间
        /// </summary>
        /// <param name="earningId"></param>
        public void SetEarningData(int earningId)
        {
            string time = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            SetStringValue("EarningSetTime", time);
            SetIntValue("EarningId", earningId);
        }

        public ObjectPair GetEarningData()
        {
            // Returns null when no earning id is set or no set time is stored. SetAdEarning resets
            // EarningId to 0, so buying ad earnings cancels this one.
            int earningId = GetIntValue("EarningId", 0);
            if (earningId == 0)
                return null;

            string time = GetStringValue("EarningSetTime");
            if (time == null)
                return null;

            System.DateTime dt = System.DateTime.Parse(time);

            return new ObjectPair(earningId, dt);
        }

        /// <summary>
        /// If an earlier ad boost is still running, the time it has left is extended and capped.
        /// Example: set 100 s ago with 300 s stored leaves 200; adding 600 gives 800, which is
        /// capped to a maxduration of 500. Otherwise the duration becomes seconds, without the cap.
        /// The timestamp is reset to now in both cases, so the stored duration always counts from
        /// now.
        /// </summary>
        public void SetAdEarning(int seconds, int maxduration)
        {
            string originalTime = GetStringValue("AdEarningSetTime");
            bool covered = false;
            if (originalTime != null)
            {
                System.DateTime originalDt = System.DateTime.Parse(originalTime);
                System.TimeSpan ts = System.DateTime.Now - originalDt;
                int originalduration = GetIntValue("AdEarningDuration");
                if (ts.TotalSeconds < originalduration)
                {
                    int leftTime = originalduration - (int)ts.TotalSeconds;
                    leftTime += seconds;
                    if (leftTime > maxduration)
                    {
                        leftTime = maxduration;
                    }

                    SetIntValue("AdEarningDuration", leftTime);
                    covered = true;
                }
            }

            string time = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            SetStringValue("AdEarningSetTime", time);
            if (covered == false)
            {
                SetIntValue("AdEarningDuration", seconds);
            }
            SetIntValue("EarningId", 0);
        }

        public ObjectPair GetAdEarning()
        {
            // Returns the stored duration and start time without checking expiry. Callers compare
            // these against the current time themselves.
            string time = GetStringValue("AdEarningSetTime");
            if (time == null)
                return null;

            System.DateTime dt = System.DateTime.Parse(time);

            int seconds = GetIntValue("AdEarningDuration", 0);
            return new ObjectPair(seconds, dt);
        }


        /// <summary>
        /// 获取已经解锁的最高的大广告汉堡
        /// </summary>
        /// <returns></returns>
        public int GetSuperBurgerLevel()
        {
            return GetIntValue("SuperBurgerLevel", 1);
        }
        public void SetSuperBurgerLevel(int level)
        {
            SetIntValue("SuperBurgerLevel", level);
        }

        /// <summary>
        /// 获取已经解锁的最高的Vip顾客等级
        /// </summary>
        /// <returns></returns>
        public int GetVipLevel()
        {
            return GetIntValue("VipCustomerLevel", 1);
        }
        public void SetVipLevel(int level)
        {
            SetIntValue("VipCustomerLevel", level);
        }

        /// <summary>
        /// 获取主界面购买游戏币的次数
        /// </summary>
        /// <param name="high"></param>
        /// <returns></returns>
        public int GetBuyCoinsTimes(bool high)
        {
            // The record is "count,date", and the count applies only to today, so purchases reset
            // daily. In "yyyy/MM/dd" the "/" becomes the current culture's date separator. Both
            // the stored and the compared dates are formatted the same way, so the match holds
            // while the culture stays the same.
            string timeAndCount;
            if (high)
            {
                timeAndCount = GetStringValue("BuyCoinsTimes_High");
            }
            else
            {
                timeAndCount = GetStringValue("BuyCoinsTimes_Low");
            }

            if (timeAndCount == null)
            {
                return 0;
            }
            else
            {
                string[] parts = timeAndCount.Split(',');
                string now = System.DateTime.Now.ToString("yyyy/MM/dd");
                if (now == parts[1])
                {
                    return int.Parse(parts[0]);
                }

                return 0;
            }
        }
        /// <summary>
        /// 设置主界面购买游戏币的次数
        /// </summary>
        /// <param name="high"></param>
        public void BuyCoins(bool high)
        {
            // Increments today's count. On the first purchase of a new day, GetBuyCoinsTimes
            // returns 0, so the record starts at 1.
            int times = GetBuyCoinsTimes(high);
            string record = string.Format("{0},{1}", times + 1, System.DateTime.Now.ToString("yyyy/MM/dd"));
            if (high)
            {
                SetStringValue("BuyCoinsTimes_High", record);
            }
            else
            {
                SetStringValue("BuyCoinsTimes_Low", record);
            }
        }


        /// <summary>
        /// 是否知道可以通过钻石解锁大far
        /// </summary>
        /// <param name="sceneId"></param>
        /// <returns></returns>
        public bool CanUnlockByDiamondFlag(int sceneId)
        {
            string key = string.Format("KnowCanUnlockByDiamond_{0}", sceneId);
            return GetBoolValue(key);
        }
        public void SetCanUnlockByDiamondFlag(int sceneId)
        {
            string key = string.Format("KnowCanUnlockByDiamond_{0}", sceneId);
            SetBoolValue(key, true);
        }

        public bool CanUnlockByAdFlag(int sceneId)
        {
            string key = string.Format("KnowCanUnlockByAd_{0}", sceneId);
            return GetBoolValue(key);
        }
        public void SetCanUnlockByAdFlag(int sceneId)
        {
            string key = string.Format("KnowCanUnlockByAd_{0}", sceneId);
            SetBoolValue(key, true);
        }

        /// <summary>
        /// 领取过评价
        /// </summary>
        public bool GetReviewFlag()
        {
            return GetBoolValue("GameReviewed");
        }

        public void SetReviewFlag(bool flag = true)
        {
            SetBoolValue("GameReviewed", flag);
        }


        /// <summary>
        /// 设置购买钻石的次数
        /// </summary>
        /// <param name="number"></param>
        public void SetBuyDiamondTimes(int number, int count)
        {
            // Unlike the coin record, this one is "yyyyMMdd,count" with the date first, and it
            // stores the caller's count as given rather than incrementing it.
            string key = string.Format("BuyDiamondCount_{0}", number);
            string value = string.Format("{0},{1}", System.DateTime.Now.ToString("yyyyMMdd"), count);
            SetStringValue(key, value);
        }
        public int GetBuyDiamondTimes(int number)
        {
            string key = string.Format("BuyDiamondCount_{0}", number);
            string value = GetStringValue(key);
            if(value != null)
            {
                string[] ss = value.Split(',');
                string now = System.DateTime.Now.ToString("yyyyMMdd");
                // A record from an earlier day reads as 0, giving a daily reset.
                if(now != ss[0])
                {
                    return 0;
                }
                
                return int.Parse(ss[1]);
            }

            return 0;
        }


        public int GetCurrentTaskId(TaskType type)
        {
            // The key uses the enum member's name, so renaming a TaskType member changes the key
            // and loses that saved task id.
            var key = string.Format("CurrentTaskId_Type_{0}", type);
            return GetIntValue(key, 0);
        }
        public void SetCurrentTaskId(TaskType type, int taskId)
        {
            var key = string.Format("CurrentTaskId_Type_{0}", type);
            SetIntValue(key, taskId);
        }


        /// <summary>
        /// 获取出现过Vip次数
        /// </summary>
        public int GetVipShownCount()
        {
            return GetIntValue("VipShownCount");
        }
        public void SetVipShownCount(int cnt)
        {
            SetIntValue("VipShownCount", cnt);
        }

        public int GetSuperBurgerShownCnt()
        {
            return GetIntValue("SuperBurgerShownCount");
        }
        public void SetSuperBurgerShownCnt(int cnt)
        {
            SetIntValue("SuperBurgerShownCount", cnt);
        }

        /// <summary>
        /// 获取之前BOSS打过的时间
        /// </summary>
        /// <returns></returns>
        public System.DateTime GetPrevBossTime()
        {
            // Returns DateTime.MinValue when no boss time was recorded, so any elapsed-time check
            // against it passes.
            string time = GetStringValue("BossTime");
            if (time == null)
                return System.DateTime.MinValue;

            return System.DateTime.Parse(time);
        }
        public void SetPrevBossTime()
        {
            string time = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            SetStringValue("BossTime", time);
        }



        /// <summary>
        /// 获取当前关卡出现过的最高boss的等级
        /// </summary>
        /// <param name="sceneId"></param>
        public int GetPrevBossId(int sceneId = 0)
        {
            // A sceneId of 0 means the current level, in both this getter and the setter.
            if (sceneId == 0)
            {
                sceneId = GetCurrentLevel();
            }
            string key = string.Format("Scene_{0}_Boss", sceneId);
            return GetIntValue(key);
        }
        public void SetPrevBossId(int bossId, int sceneId = 0)
        {
            if (sceneId == 0)
            {
                sceneId = GetCurrentLevel();
            }
            string key = string.Format("Scene_{0}_Boss", sceneId);
            SetIntValue(key, bossId);
        }
        #endregion
    }
}
