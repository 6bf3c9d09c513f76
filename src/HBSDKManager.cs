/*
 * Bridges the game to native Android code through the current Unity activity. Outgoing requests
 * (ads, purchases, scores, push setup and analytics events) become method calls on that activity,
 * and string callbacks coming back become game state changes or framework events. For analytics,
 * callers fill in fields on the payload objects that Init creates, then call SendEvent with an
 * event type; it picks the matching event name, serializes that payload to JSON and sends both
 * strings. A reward video request remembers its source and ad type until the completion or failure
 * callback reports back to it, and purchase and restore results are fired as pooled
 * ProductBoughtArgs and ProductRestoreArgs events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using GameFramework.Event;
using GameFramework.Resource;
using UnityEngine;

namespace SynoMex
{
    public class HBSDKManager : MonoBehaviour
    {
        /// <summary>
        /// Requester and ad type of the latest ShowRewardVideo call, kept so that
        /// OnRewardVideoCompleted and OnVideoFailed can report the result to it.
        /// </summary>
        private IAdSource mAdSource;
        private AdType mAdType;

        /// <summary>
        /// Static cache of the UnityPlayer class handle, shared by every instance of this component
        /// and filled on first use by GetJavaObject.
        /// </summary>
        private static AndroidJavaObject JavaObject;

        /// <summary>
        /// These entry points are resolved from the statically linked native library named
        /// "__Internal" rather than loaded from a separate file.
        /// </summary>
        [DllImport("__Internal")] private static extern void SubmitScoreIOS(string score);

        [DllImport("__Internal")] private static extern void SendCustomEventIOS(string eventName, string jsonString);

        [DllImport("__Internal")] private static extern void ShowIntAdIOS();

        [DllImport("__Internal")] private static extern void ShowRewardIOS();

        [DllImport("__Internal")] private static extern void IOSOnSDKManagerCreated(string args);

        [DllImport("__Internal")] private static extern void SetupFreePushTaskIOS(string interval);

        [DllImport("__Internal")] private static extern void GotPlayerLevelIOS(string level);

        [DllImport("__Internal")] private static extern void RestoreProductsIOS();

        [DllImport("__Internal")] private static extern void BuyProductIOS(string productId);

        [DllImport("__Internal")] private static extern void ConsumePurchaseIOS(string puchaseData);

        /// <summary>
        /// Payload objects for SendEvent. Each is serialized whole, so a field set for one event
        /// keeps its value for the next send of the same type unless it is overwritten.
        /// </summary>
        public WorkComplete WorkCompleteObj { get; set; }

        /// <summary>
        /// 物品解锁
        /// </summary>
        public BurgerUnlock BurgerUnlockObj { get; set; }

        /// <summary>
        /// 物品升级
        /// </summary>
        public BurgerLevelUp BurgerLevelupObj { get; set; }

        public PlayerLevelUp PlayerLevelupObj { get; set; }

        public SceneUpgrade SceneUpgradeObj { get; set; }

        public PlayTime PlayTimeObj { get; set; }

        public PlayDay PlayDayObj { get; set; }

        public RewardAdSource RAdSource { get; set; }

        public InterstAdSource IAdSource { get; set; }

        public OfflineReward OfflineReward { get; set; }

        public SceneUnlock SceneUnlock { get; set; }

        public SuperBurger SuperBurger { get; set; }

        public VipCustomer VipCustomer { get; set; }

        public DiamondTry DiamondTry { get; set; }

        public DiamondSuccess DiamondSuccess { get; set; }

        public IAPTry IAPTry { get; set; }

        public IAPSuccess IAPSuccess { get; set; }

        public Earning_AD EarningAD { get; set; }

        public EnterGame EnterGame { get; set; }

        public TaskUE Task { get; set; }

        public TreasureReward TreasureReward{ get; set; }

        public NewGift NewGift { get; set; }

        /// <summary>
        /// Creates only the payload objects that are still null, so a second call keeps existing
        /// objects, their field values and any object assigned earlier through the setters.
        /// </summary>
        public void Init()
        {
            if (WorkCompleteObj == null)
            {
                WorkCompleteObj = new WorkComplete();
            }

            if (BurgerUnlockObj == null)
            {
                BurgerUnlockObj = new BurgerUnlock();
            }

            if (BurgerLevelupObj == null)
            {
                BurgerLevelupObj = new BurgerLevelUp();
            }

            if (PlayTimeObj == null)
            {
                PlayTimeObj = new PlayTime();
            }

            if (PlayDayObj == null)
            {
                PlayDayObj = new PlayDay();
            }

            if (RAdSource == null)
            {
                RAdSource = new RewardAdSource();
            }

            if (IAdSource == null)
            {
                IAdSource = new InterstAdSource();
            }

            if (PlayerLevelupObj == null)
            {
                PlayerLevelupObj = new PlayerLevelUp();
            }

            if (SceneUpgradeObj == null)
            {
                SceneUpgradeObj = new SceneUpgrade();
            }

            if (OfflineReward == null)
            {
                OfflineReward = new OfflineReward();
            }

            if (SceneUnlock == null)
            {
                SceneUnlock = new SceneUnlock();
            }

            if (SuperBurger == null)
            {
                SuperBurger = new SuperBurger();
            }

            if (VipCustomer == null)
            {
                VipCustomer = new VipCustomer();
            }

            if (IAPTry == null)
            {
                IAPTry = new IAPTry();
            }

            if (IAPSuccess == null)
            {
                IAPSuccess = new IAPSuccess();
            }

            if (DiamondTry == null)
            {
                DiamondTry = new DiamondTry();
            }

            if (DiamondSuccess == null)
            {
                DiamondSuccess = new DiamondSuccess();
            }

            if (EarningAD == null)
            {
                EarningAD = new Earning_AD();
            }

            if (EnterGame == null)
            {
                EnterGame = new EnterGame();
            }

            if (Task == null)
            {
                Task = new TaskUE();
            }

            if (TreasureReward == null)
            {
                TreasureReward = new TreasureReward();
            }

            if (NewGift == null)
            {
                NewGift = new NewGift();
            }

            // The created notice and the push texts reach the native side only while
            // Global.SDKOfflineNotified is false; this method reads that flag but never sets it.
            if (!Global.SDKOfflineNotified)
            {
                AndroidJavaObject jo = GetJavaObject();
                if (jo != null)
                {
                    jo.Call("OnSDKManagerCreated", string.Empty);
                    jo.Call("SetLocalizedPushMessageText", JoinPushMessageText());
                }
            }
        }

        /// <summary>
        /// Looks up the four localized texts again at call time and resends them. Unlike Init, it
        /// does not check Global.SDKOfflineNotified.
        /// </summary>
        public void RefreshPushMessageText()
        {
            AndroidJavaObject jo = GetJavaObject();
            if (jo != null)
            {
                jo.Call("SetLocalizedPushMessageText", JoinPushMessageText());
            }
        }

        /// <summary>
        /// flush game before pause game
        /// </summary>
        public void PauseGame()
        {
            StartCoroutine(innerPause());
        }

        /// <summary>
        /// WaitForEndOfFrame resumes after the current frame has finished rendering, so the pause
        /// takes effect only once this frame's work is done.
        /// </summary>
        private IEnumerator innerPause()
        {
            yield return new WaitForEndOfFrame();
            GameEntry.Base.PauseGame();
        }

        public void ResumeGame()
        {
            GameEntry.Base.ResumeGame();
        }

        /// <summary>
        /// Players at level 3 or below get no free push task. The native side receives the delay
        /// as its decimal string.
        /// </summary>
        public void SetupFreePushTask(long delayMilliseconds)
        {
            var level = GameEntry.PersistentData.GetPlayerLevel();
            if (level <= 3)
                return;
            AndroidJavaObject jo = GetJavaObject();
            if (jo != null)
            {
                // The delay is sent in its decimal form, for example 7200000 ms becomes "7200000".
                jo.Call("SetupFreePushTask", delayMilliseconds.ToString());
            }
        }

        public void SubmitScore(int score)
        {
            AndroidJavaObject jo = GetJavaObject();
            if (jo != null)
            {
                // The score is likewise sent as a decimal string, for example 1500 becomes "1500".
                jo.Call("SubmitScore", score.ToString());
            }
        }

        /// <summary>
        /// Joins the four localized texts in a fixed order with "||" between them; texts A, B, C
        /// and D give "A||B||C||D". The order of the keys fixes where each text sits in the result.
        /// </summary>
        private string JoinPushMessageText()
        {
            string[] pushText = new string[4];
            pushText[0] = LocalizeFormatHelper.GetLocalizedString("Push_FreeGems");
            pushText[1] = LocalizeFormatHelper.GetLocalizedString("Push_2Hours");
            pushText[2] = LocalizeFormatHelper.GetLocalizedString("Push_24Hours");
            pushText[3] = LocalizeFormatHelper.GetLocalizedString("Push_48Hours");
            return string.Format("{0}||{1}||{2}||{3}", pushText[0], pushText[1], pushText[2], pushText[3]);
        }

        /// <summary>
        /// Each Get...Params method pairs a fixed event name with the JSON of its payload.
        /// JsonUtility writes the public fields, so WorkComplete with method "tap" and golden true
        /// gives {"method":"tap","golden":true}.
        /// </summary>
        public Pair<string, string> GetWorkCompleteParams()
        {
            string json = JsonUtility.ToJson(WorkCompleteObj);
            return new Pair<string, string>("work_complete", json);
        }

        public Pair<string, string> GetBurgerUnlockParams()
        {
            return new Pair<string, string>("burger_unlock", JsonUtility.ToJson(BurgerUnlockObj));
        }

        public Pair<string, string> GetBurgerLevelupParams()
        {
            return new Pair<string, string>("burger_levelup", JsonUtility.ToJson(BurgerLevelupObj));
        }

        public Pair<string, string> GetPlayerLevelupParams()
        {
            return new Pair<string, string>("player_levelup", JsonUtility.ToJson(PlayerLevelupObj));
        }

        public Pair<string, string> GetPlayTimeParams()
        {
            return new Pair<string, string>("playtime", JsonUtility.ToJson(PlayTimeObj));
        }

        public Pair<string, string> GetPlayDayParams()
        {
            return new Pair<string, string>("playday", JsonUtility.ToJson(PlayDayObj));
        }

        public Pair<string, string> GetSceneUpgradeParams()
        {
            return new Pair<string, string>("scene_upgrade", JsonUtility.ToJson(SceneUpgradeObj));
        }

        public Pair<string, string> GetInterstitialAdSourceParams()
        {
            // IAdSource here is the InterstAdSource property, not the interface type used by
            // mAdSource and ShowRewardVideo.
            return new Pair<string, string>("active_interstitial", JsonUtility.ToJson(IAdSource));
        }

        public Pair<string, string> GetRewardAdParams()
        {
            return new Pair<string, string>("active_rewardvideo", JsonUtility.ToJson(RAdSource));
        }

        public Pair<string, string> GetOfflineParams()
        {
            return new Pair<string, string>("offline_reward", JsonUtility.ToJson(OfflineReward));
        }

        public Pair<string, string> GetSceneUnlockParams()
        {
            return new Pair<string, string>("scene_unlock", JsonUtility.ToJson(SceneUnlock));
        }

        public Pair<string, string> GetSuperBurgerParams()
        {
            return new Pair<string, string>("superBurger", JsonUtility.ToJson(SuperBurger));
        }

        public Pair<string, string> GetVipCustomerParams()
        {
            return new Pair<string, string>("VipCustomer", JsonUtility.ToJson(VipCustomer));
        }

        public Pair<string, string> GetIAPTryParams()
        {
            return new Pair<string, string>("IAP_try", JsonUtility.ToJson(IAPTry));
        }

        public Pair<string, string> GetIAPSuccessParams()
        {
            return new Pair<string, string>("IAP_success", JsonUtility.ToJson(IAPSuccess));
        }

        public Pair<string, string> GetDiamondTryParams()
        {
            return new Pair<string, string>("diamond_try", JsonUtility.ToJson(DiamondTry));
        }

        public Pair<string, string> GetDiamondSuccessParams()
        {
            return new Pair<string, string>("diamond_success", JsonUtility.ToJson(DiamondSuccess));
        }

        public Pair<string, string> GetEarningADParams()
        {
            return new Pair<string, string>("earning_AD", JsonUtility.ToJson(EarningAD));
        }
        
        public Pair<string, string> GetEnterGameParams()
        {
            return new Pair<string, string>("EnterGame", JsonUtility.ToJson(EnterGame));
        }
        
        public Pair<string, string> GetTaskParams()
        {
            return new Pair<string, string>("Task", JsonUtility.ToJson(Task));
        }
        
        public Pair<string, string> GetTreasureRewardParams()
        {
            return new Pair<string, string>("TreasureReward", JsonUtility.ToJson(TreasureReward));
        }
        
        public Pair<string, string> GetNewGiftParams()
        {
            return new Pair<string, string>("Newgift", JsonUtility.ToJson(NewGift));
        }

        public void Reset()
        {
        }

        /// <summary>
        /// The requester is stored before the native call so the result callback can find it. A
        /// second request made before the first result arrives replaces the stored source and type.
        /// </summary>
        public void ShowRewardVideo(IAdSource adSource, AdType adType)
        {
            mAdSource = adSource;
            mAdType = adType;
            AndroidJavaObject jo = GetJavaObject();
            if (jo != null)
            {
                jo.Call("ShowRewardVideo", string.Empty);
            }
        }

        /// <summary>
        /// Only the class handle is cached; currentActivity is read again on every call. Every
        /// caller treats a null result as having no native side and skips its call.
        /// </summary>
        private AndroidJavaObject GetJavaObject()
        {
            if (JavaObject == null)
            {
                JavaObject = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            }
            return JavaObject.GetStatic<AndroidJavaObject>("currentActivity");
        }

        /// <summary>
        /// Init must have run first so that the payload properties hold objects. Serialization
        /// happens at send time, so the JSON reflects the payload fields as they are at that
        /// moment.
        /// </summary>
        public void SendEvent(SDKStatisticsEventType type)
        {
            AndroidJavaObject jo = GetJavaObject();
            Pair<string, string> param = default;
            switch (type)
            {
                case SDKStatisticsEventType.WorkComplete:
                    param = GetWorkCompleteParams();
                    break;
                case SDKStatisticsEventType.BurgerUnlock:
                    param = GetBurgerUnlockParams();
                    break;
                case SDKStatisticsEventType.PlayTime:
                    param = GetPlayTimeParams();
                    break;
                case SDKStatisticsEventType.PlayDay:
                    param = GetPlayDayParams();
                    break;
                case SDKStatisticsEventType.RewardAd:
                    param = GetRewardAdParams();
                    break;
                case SDKStatisticsEventType.InterstAd:
                    param = GetInterstitialAdSourceParams();
                    break;
                case SDKStatisticsEventType.BurgerLevelUp:
                    param = GetBurgerLevelupParams();
                    break;
                case SDKStatisticsEventType.PlayerLevelUp:
                    param = GetPlayerLevelupParams();
                    break;
                case SDKStatisticsEventType.SceneUpgrade:
                    param = GetSceneUpgradeParams();
                    break;
                case SDKStatisticsEventType.OfflineReward:
                    param = GetOfflineParams();
                    break;
                case SDKStatisticsEventType.SceneUnlock:
                    param = GetSceneUnlockParams();
                    break;
                case SDKStatisticsEventType.SuperBurger:
                    param = GetSuperBurgerParams();
                    break;
                case SDKStatisticsEventType.VipCustomer:
                    param = GetVipCustomerParams();
                    break;
                case SDKStatisticsEventType.IAPTry:
                    param = GetIAPTryParams();
                    break;
                case SDKStatisticsEventType.IAPSuccess:
                    param = GetIAPSuccessParams();
                    break;
                case SDKStatisticsEventType.DiamondTry:
                    param = GetDiamondTryParams();
                    break;
                case SDKStatisticsEventType.DiamondSuccess:
                    param = GetDiamondSuccessParams();
                    break;
                case SDKStatisticsEventType.EarningAD:
                    param = GetEarningADParams();
                    break;
                case SDKStatisticsEventType.EnterGame:
                    param = GetEnterGameParams();
                    break;
                case SDKStatisticsEventType.Task:
                    param = GetTaskParams();
                    break;
                case SDKStatisticsEventType.TreasureReward:
                    param = GetTreasureRewardParams();
                    break;
                case SDKStatisticsEventType.NewGift:
                    param = GetNewGiftParams();
                    break;
                default:
                    // An event type with no case here still reaches the native side, with null for
                    // both the event name and the JSON.
                    param = new Pair<string, string>(null, null);
                    break;
            }
            if (jo != null)
            {
                // The first string is the event name and the second is the payload JSON.
                jo.Call("SendCustomEvent", param.First, param.Second);
            }
        }
        
        public void SendPlayerLevelMessage(string msg)
        {
            AndroidJavaObject jo = GetJavaObject();
            if (jo != null)
            {
                {
                    // The message is forwarded unchanged.
                    jo.Call("GotPlayerLevel", msg);
                }
            }
        }

        public void ShowIntAd()
        {
            AndroidJavaObject jo = GetJavaObject();
            if (jo != null)
            {
                jo.Call("ShowInterstitialAD");
            }
        }

        public void OnVideoReady(string msg)
        {
            // Readiness is only logged; nothing is stored, so ShowRewardVideo does not wait for
            // this callback.
            Debug.Log("reward video loaded");
        }

        /// <summary>
        /// Success path: records the current time in Global.IntAdShowTime, then reports true with
        /// the ad type stored by ShowRewardVideo. mAdSource is not cleared afterwards, so a
        /// repeated callback reports to the same source again.
        /// </summary>
        public void OnRewardVideoCompleted(string msg)
        {
            Global.IntAdShowTime = DateTime.Now;
            if (mAdSource != null)
            {
                mAdSource.AdEvent(true, mAdType);
            }
        }

        /// <summary>
        /// Shows the tip form with the given localization key, then reports false to the stored
        /// source. When no source is stored, only the tip appears.
        /// </summary>
        public void OnVideoFailed(string msg)
        {
            GameEntry.UI.OpenUIForm(UIFormId.TipMessageForm, "Tips_UnAdvertisement");
            if (mAdSource != null)
            {
                mAdSource.AdEvent(false, mAdType);
            }
        }

        public void RestoreProducts()
        {
        }

        /// <summary>
        /// The result comes back through OnProductBought or OnBoughtFailed. Both fire
        /// ProductBoughtArgs and differ only in Success and in what EventData holds.
        /// </summary>
        public void BuyProduct(string productId)
        {
            AndroidJavaObject jo = GetJavaObject();
            if (jo != null)
            {
                jo.Call("BuyProduct", productId);
            }
        }

        public void OnProductBought(string purchaseData)
        {
            // Args come from the reference pool and their Clear does nothing, so every field is
            // assigned on each use; otherwise values from an earlier purchase event would carry
            // over.
            ProductBoughtArgs args = GameFramework.ReferencePool.Acquire<ProductBoughtArgs>();
            args.EventData = purchaseData;
            args.Success = true;
            GameEntry.Event.Fire(this, args);
        }
        
        /// <summary>
        /// Sets persistent flags by product ID. The first ID sets both the new-player gift and
        /// no-ad flags, the second sets only no-ad, and the last two set the lobby and duty flags.
        /// Any other ID changes no flags, but the restore event is fired in every case.
        /// </summary>
        public void OnRestoreProduct(string productId)
        {
            if (productId == "burger.tapper.freshgift.1")
            {
                GameEntry.PersistentData.SetNewPlayerGiftFlag(true);
                GameEntry.PersistentData.SetNoAdFlag(true);
            }
            else if (productId == "burger.tapper.freshgift.3")
            {
                GameEntry.PersistentData.SetNoAdFlag(true);
            }
            else if (productId == "burger.tapper.manager.1")
            {
                GameEntry.PersistentData.SetLobbyFlag(true);
            }
            else if (productId == "burger.tapper.manager.2")
            {
                GameEntry.PersistentData.SetDutyFlag(true);
            }
            ProductRestoreArgs args = GameFramework.ReferencePool.Acquire<ProductRestoreArgs>();
            args.ProductId = productId;
            GameEntry.Event.Fire(this, args);
        }

        public void ConsumePurchase(string puchaseData)
        {
            AndroidJavaObject jo = GetJavaObject();
            if (jo != null)
            {
                // The purchase data string is forwarded to the native side unchanged.
                jo.Call("ConsumePurchase", puchaseData);
            }
        }

        public void OnBoughtFailed(string msg)
        {
            ProductBoughtArgs args = GameFramework.ReferencePool.Acquire<ProductBoughtArgs>();
            args.Success = false;
            // On failure, EventData carries the native message instead of purchase data.
            args.EventData = msg;
            GameEntry.Event.Fire(this, args);
        }

        /// <summary>
        /// int.Parse throws on text that is not an integer or falls outside the int range. Only
        /// positive values reach CheckOfflineReward: "3600" passes 3600, while "0" or "-5" do
        /// nothing.
        /// </summary>
        public void BackgroundBonus(string interval)
        {
            int second = int.Parse(interval);
            if (second > 0)
            {
                Global.CheckOfflineReward(second);
            }
        }
    }

    /// <summary>
    /// 购买动作返回事件
    /// </summary>
    public class ProductBoughtArgs : GameFramework.Event.GameEventArgs
    {
        public ProductBoughtArgs()
        {
        }

        /// <summary>
        /// Holds the purchase data when Success is true and the failure message when it is false.
        /// </summary>
        public string EventData { get; set; }

        public bool Success { get; set; }

        /// <summary>
        /// Subscribers use this value to pick out purchase results. It is the same for every
        /// instance of the type.
        /// </summary>
        public static readonly int EventId = typeof(ProductBoughtArgs).GetHashCode();

        public override int Id
        {
            get { return EventId; }
        }

        /// <summary>
        /// Nothing is reset, so a pooled instance keeps its previous values until the producer
        /// overwrites them.
        /// </summary>
        public override void Clear()
        {
        }
    }

    /// <summary>
    /// 恢复购买返回事件
    /// </summary>
    public class ProductRestoreArgs : GameFramework.Event.GameEventArgs
    {
        public ProductRestoreArgs()
        {
        }
        
        public string ProductId { get; set; }
        
        /// <summary>
        /// Subscribers use this value to pick out restore results. It is the same for every
        /// instance of the type.
        /// </summary>
        public static readonly int EventId = typeof(ProductRestoreArgs).GetHashCode();

        public override int Id
        {
            get { return EventId; }
        }

        /// <summary>
        /// Nothing is reset here; OnRestoreProduct sets ProductId on every use.
        /// </summary>
        public override void Clear()
        {
        }
    }
}
