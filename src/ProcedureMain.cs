/*
 * Runs the main gameplay state of a procedure state machine. On entry it shows the scene
 * background entity and the main game form and subscribes to common and checkout events, and on
 * leaving it unsubscribes them. Most of the work happens in the event handlers. They read and
 * write persisted coin, score, diamond and level data, then refresh the game form through the id
 * kept in uiGameId and the background logic held in mBackground. mBackground is only set once the
 * background reports BackgroundReady, so handlers that call into it rely on that event having come
 * first. Task tips, scene-unlock tips and treasure tips are worked out again on each call from
 * data tables and persistent data.
 */
using System.Collections;
using System.Linq;
using System.Numerics;
using GameFramework;
using GameFramework.DataTable;
using GameFramework.Event;
using GameFramework.Fsm;
using GameFramework.Localization;
using GameFramework.ObjectPool;
using GameFramework.Procedure;
using UnityEngine;

namespace SynoMex {
/// <summary>
/// A procedure the framework runs as a state; OnEnter resets the form id, the background reference
/// and the delay counter, so entering again starts from a clean state.
/// </summary>
public class ProcedureMain : ProcedureBase {
    /// <summary>
    /// Serial id of the background entity last requested by ShowBackground; the BackgroundReady
    /// case looks up the entity by this id.
    /// </summary>
    private int bgEntityId; //摊位背景实体Id
    /// <summary>
    /// Serial id of the GameForm, -1 until ShowMainForm gets a value; GetGameForm casts the form
    /// found under it.
    /// </summary>
    private int uiGameId; //主UI窗口Id
    /// <summary>
    /// Countdown for the new-gift form: -1 means idle, and 0 starts counting in OnUpdate.
    /// </summary>
    private int delayCounter;

    /// <summary>
    /// Background entity logic; it is null from OnEnter until BackgroundReady fills it.
    /// </summary>
    private GameBackground mBackground;

    protected override void OnEnter(IFsm<IProcedureManager> procedureOwner) {
        base.OnEnter(procedureOwner);
        GameEntry.UnloadSplash();
        GameEntry.Sound.PlayMusic(1);
        // Cleared here and then set again by ShowBackground for each background that is shown.
        Global.InChallenge = false;
        // The flag is set before the statistics are sent, so later entries skip them while it
        // stays true.
        if (!Global.PlayDaySent) {
            Global.PlayDaySent = true;
            //玩天
            var sdkComp = Global.SDKManager.GetComponent<HBSDKManager>();
            // Both statistic objects get the current coin count as a string before their events
            // are sent.
            sdkComp.PlayDayObj.coin = GameEntry.PersistentData.GetCoinCount().CustomString();
            sdkComp.PlayTimeObj.coin = GameEntry.PersistentData.GetCoinCount().CustomString();
            sdkComp.SendEvent(SDKStatisticsEventType.PlayTime);
            sdkComp.SendEvent(SDKStatisticsEventType.PlayDay);
        }

        // These are reset before anything is shown, so the handlers do not see a form id,
        // background or countdown left over from an earlier entry.
        mBackground = null;
        uiGameId = -1;
        delayCounter = -1;
        //订阅事件
        GameEntry.Event.Subscribe(CommonEvent.EventId, OnCommonEvent);
        GameEntry.Event.Subscribe(BurgerCheckOutEvent.EventId, OnBurgerCheckOut);
        //显示背景
        ShowBackground();
        //显示主界面
        ShowMainForm();
        //引导
        GuideInstance.Instance.Start(this);
    }

    protected override void OnLeave(IFsm<IProcedureManager> procedureOwner, bool isShutdown) {
        base.OnLeave(procedureOwner, isShutdown);
        //退订
        GameEntry.Event.Unsubscribe(CommonEvent.EventId, OnCommonEvent);
        GameEntry.Event.Unsubscribe(BurgerCheckOutEvent.EventId, OnBurgerCheckOut);
    }

    protected override void OnUpdate(IFsm<IProcedureManager> procedureOwner, float elapseSeconds,
        float realElapseSeconds) {
        base.OnUpdate(procedureOwner, elapseSeconds, realElapseSeconds);
        // Counts OnUpdate calls. Starting from 0, the counter passes 30 on the 31st update, then
        // goes back to -1 and opens NewGiftForm once.
        if (delayCounter >= 0) {
            ++delayCounter;
            if (delayCounter > 30) {
                delayCounter = -1;
                UIExtension.OpenUIForm(GameEntry.UI, UIFormId.NewGiftForm);
            }
        }
    }

    /// <summary>
    /// Handles a finished checkout: it picks the coin reward, adds it to both score and coin count,
    /// plays the coin sound, refreshes the UI and fires the amount again as a BurgerOutEvent.
    /// </summary>
    private void OnBurgerCheckOut(object sender, GameEventArgs e) {
        BurgerCheckOutEvent evt = (BurgerCheckOutEvent)e;

        BigInteger addedCoins;
        // A super drink (IsSuperDrink == 1) earns AdvBurgerCoin whatever the golden flag is; any
        // other drink is priced by DrinkCoin from the drink and IsGolden.
        if (evt.Drink.IsSuperDrink == 1) {
            addedCoins = BurgerUtility.AdvBurgerCoin();
        }else {
            addedCoins = BurgerUtility.DrinkCoin(evt.Drink,evt.IsGolden);
        }

        // Score and coins both grow by the same addedCoins. For example, score 100 and coins 40
        // with 25 added become 125 and 65.
        BigInteger score = GameEntry.PersistentData.GetScore();
        BigInteger cashCoin = GameEntry.PersistentData.GetCoinCount();

        cashCoin = cashCoin + addedCoins;
        //处理score
        GameEntry.PersistentData.SetScore(score + addedCoins);
        //音效
        GameEntry.Sound.PlaySound(Constant.Sound.GotCoin);
        //存储
        GameEntry.PersistentData.SetCoinCount(cashCoin);
        // The form is only touched once ShowMainForm has stored an id.
        if (uiGameId >= 0)
            GetGameForm().UpdateScoreAndCoins();
        //更新面板
        UpdateWorkstationBoard();
        // The event object comes from ReferencePool, so listeners receive a pooled instance that
        // carries the added coins.
        BurgerOutEvent output = ReferencePool.Acquire<BurgerOutEvent>();
        output.AddedCoin = addedCoins;
        GameEntry.Event.Fire(this, output);
    }

    /// <summary>
    /// Casts the logic of the form stored under uiGameId; callers assume ShowMainForm has set a
    /// valid id.
    /// </summary>
    public GameForm GetGameForm() {
        return (GameForm)GameEntry.UI.GetUIForm(uiGameId).Logic;
    }

    public GameBackground GetGameBackground() {
        return mBackground;
    }

    /// <summary>
    /// Delegates to the background logic, so it needs mBackground to have been set by
    /// BackgroundReady.
    /// </summary>
    private void UpdateWorkstationBoard() {
        mBackground.UpdateWorkstationBoard();
    }

    /// <summary>
    /// Arms the countdown only when Global.WillShowNewGiftForm is true; calling it again while it
    /// is counting restarts it from 0.
    /// </summary>
    public void DelayShowNewPlayerForm() {
        if (Global.WillShowNewGiftForm())
            delayCounter = 0;
    }

    /// <summary>
    /// Dispatches each CommonEventType to background and form updates; cases that set needCheckTask
    /// also get the full task-tip scan at the end.
    /// </summary>
    private void OnCommonEvent(object sender, GameEventArgs e) {
        CommonEvent evt = (CommonEvent)e;
        bool needCheckTask = false;
        switch (evt.EventType) {
            case CommonEventType.BackgroundReady: {
                //背景准备完成,通知背景表演逐个上场
                mBackground = (GameBackground)GameEntry.Entity.GetEntity(bgEntityId).Logic;
                mBackground.StartGame();
                // The shown background starts at a coin factor of 1, so a bought boost is applied again.
                GetGameForm().UpdateEarningPanel();
                GuideInstance.Instance._CheckLevelUp();
                break;
            }
            case CommonEventType.TaskFormClosing:
                needCheckTask = true;
                GetGameForm().UpdateScoreAndCoins();
                break;
            // On level-up the scene switch tip shows if any scene newly qualifies for diamond
            // unlock; the ad check runs only when none does.
            case CommonEventType.PlayerLevelUpgrade: {
                mBackground.UpgradePlayerLevel();
                GameForm gameForm = GetGameForm();
                UIExtension.OpenUIForm(GameEntry.UI, UIFormId.LevelUpForm);
                //场景解锁提示更新
                var unlockLevels = CanUnlockSceneByDiamond();
                if (unlockLevels.Count > 0) {
                    gameForm.ShowSwitchTipImage();
                }else {
                    unlockLevels = CanUnlockSceneByAd();
                    if (unlockLevels.Count > 0) {
                        gameForm.ShowSwitchTipImage();
                    }
                }

                // The task tip is only switched when it is not already shown, and then from the
                // player-level task alone.
                if (!gameForm.TaskTipShown()) {
                    var hasTask = CheckTask(TaskType.PlayerLevelTask);
                    gameForm.SwitchTaskTip(hasTask);
                }

                // Guide step PlayerLevelTo3 passes once the persisted level exceeds 2; at level 2
                // or below only its guide hand is removed.
                if (!GuideInstance.Instance.HasPassGuide(GuideStepEnum.PlayerLevelTo3)) {
                    var level = GameEntry.PersistentData.GetPlayerLevel();
                    if (level > 2)
                        GuideInstance.Instance.PassGuide(GuideStepEnum.PlayerLevelTo3);
                    else
                        GuideInstance.Instance._DestroyGuideHand(GuideStepEnum.PlayerLevelTo3);
                }

                GuideInstance.Instance._CheckLevelUp();
                break;
            }
            case CommonEventType.ConveyorSpeedChanged: {
                mBackground.UpdateMainConveyorSpeed();
                break;
            }
            case CommonEventType.BurgerFormClosed:
                mBackground.ShowInterstitialAd(false, 1);
                break;
            // When GameForm sent the event, the function-level task is checked and an interstitial
            // is requested with 2. For any other sender, the coins are refreshed and the
            // drink-level task is checked.
            case CommonEventType.CoinsSpent: {
                GameForm gameForm = GetGameForm();
                var paramValue = 1;
                if (sender is GameForm) {                
                    paramValue = 2;
                    if (!gameForm.TaskTipShown()) {
                    var hasTask = CheckTask(TaskType.FunctionLevelTask);
                    gameForm.SwitchTaskTip(hasTask);
                    }
                    mBackground.ShowInterstitialAd(false, paramValue);
                }else {
                    gameForm.UpdateScoreAndCoins();
                    if (!gameForm.TaskTipShown()) {
                        var hasTask = CheckTask(TaskType.DrinkLevelTask);
                        gameForm.SwitchTaskTip(hasTask);
                    }
                }

                UpdateWorkstationBoard();
                break;
            }
            case CommonEventType.GotLevelBonus: {
                UpdateWorkstationBoard();
                GetGameForm().UpdateScoreAndCoins();
                //是否已经领取过等级奖励,该奖励可以领取多次
                bool sceneHadClaimedCash = (bool)evt.ExtraData;
                if (!sceneHadClaimedCash) {
                    mBackground.ShowInterstitialAd(true, 0);
                }

                break;
            }
            case CommonEventType.ShowFreshGift:
                DelayShowNewPlayerForm();
                break;
            case CommonEventType.GotOfflineBonus: {
                // After an offline bonus, the board and the coin display are refreshed and the
                // new-gift countdown may be armed.
                UpdateWorkstationBoard();
                GetGameForm().UpdateScoreAndCoins();
                DelayShowNewPlayerForm();
                break;
            }
            case CommonEventType.ShowAdvBurger: {
                mBackground.ShowSuperDrinkBottle();
                if (!GetGameForm().TaskTipShown()) {
                    var hasTask = CheckTask(TaskType.SpecialTask);
                    GetGameForm().SwitchTaskTip(hasTask);
                }

                break;
            }
            case CommonEventType.ShowVipCustomer: {
                mBackground.ShowVipCustomer();
                if (!GetGameForm().TaskTipShown()) {
                    var hasTask = CheckTask(TaskType.SpecialTask);
                    GetGameForm().SwitchTaskTip(hasTask);
                }

                break;
            }
            case CommonEventType.SwitchScene: {
                // The old background entity is hidden and the chosen scene id, an int in
                // ExtraData, is persisted. ShowBackground then loads that scene's background
                // because it reads the current level.
                GameEntry.Entity.HideEntity(mBackground.Id);
                int sceneId = (int)evt.ExtraData;
                GameEntry.PersistentData.SetCurrentLevel(sceneId);
                GetGameForm().Clear();
                //显示背景
                ShowBackground();
                break;
            }
            case CommonEventType.LobbyManagerBought:
                GetGameForm().UpdateLobbyManagerPanel();
                break;
            case CommonEventType.DutyManagerBought:
                GetGameForm().UpdateDutyManagerPanel();
                break;
            case CommonEventType.TmpEarningBought:
                GetGameForm().UpdateEarningPanel();
                break;
            case CommonEventType.SuperBurgerLevelUp:
                mBackground.UpdateSuperDrinkCount();
                break;
            case CommonEventType.VipLevelUp:
                mBackground.UpdateVipBurgerCnt();
                break;
            case CommonEventType.ChangeLanguage: {
                // Unused objects in the first pool whose full name contains UI are released before
                // the background, the form and the push texts are refreshed for the new language.
                var objectPool=GameEntry.ObjectPool.GetObjectPool(p => p.FullName.Contains("UI"));
                objectPool.ReleaseAllUnused();
                mBackground.ChangeLanguage();
                GetGameForm().ChangeLanguage();
                var sdkComp = Global.SDKManager.GetComponent<HBSDKManager>();
                sdkComp.RefreshPushMessageText();
                break;
            }
            case CommonEventType.DiamondChanged:
                GetGameForm().UpdateDiamondText();
                GetGameForm().UpdateScoreAndCoins();
                break;
            case CommonEventType.GotNewStar: {
                if (HasAnyTreasureReward()) {
                    GetGameForm().ShowSwitchTipImage();
                }
                break;
            }
            case CommonEventType.GameFormShown: {
                needCheckTask = true;
                if (HasAnyTreasureReward()) {
                    GetGameForm().ShowSwitchTipImage();
                }
                break;
            }
            case CommonEventType.GotTreasureReward: {
                if (!HasAnyTreasureReward()) {
                    GetGameForm().HideSwitchTipImage();
                }else {
                    GetGameForm().ShowSwitchTipImage();
                }
                break;
            }
            case CommonEventType.SwitchFormShown: {
                // Stores the current diamond and ad unlock candidates as flags, so
                // CanUnlockSceneByDiamond and CanUnlockSceneByAd skip those scenes afterwards; the
                // tip is hidden when no treasure reward is left.
                var unlockLevels = CanUnlockSceneByDiamond();
                foreach (var level in unlockLevels) {
                    GameEntry.PersistentData.SetCanUnlockByDiamondFlag((int)level);
                }
                unlockLevels = CanUnlockSceneByAd();
                foreach (var level in unlockLevels) {
                    GameEntry.PersistentData.SetCanUnlockByAdFlag((int)level); 
                }
                if (!HasAnyTreasureReward()) {
                    GetGameForm().HideSwitchTipImage();
                }
                break;
            }
            case CommonEventType.StartChallenge:
                // The common user counter is reset before the challenge background replaces the
                // current one.
                Global.ChallengeCommonUserCnt = 0;
                ReplaceBackground(true);
                break;
            case CommonEventType.ChallengeFinished:
                mBackground.EndChallenge();
                UIExtension.OpenUIForm(GameEntry.UI, UIFormId.BossForm, 2);
                break;
            case CommonEventType.ChallengeClaimed: {
                DRChallenge challenge = DRChallenge.CurrentChallenge();
                // Coin rewards are added as big integers; any other reward type is added to
                // diamonds by parsing its value as an int.
                foreach (var reward in challenge.GetRewards()) {
                    if (reward.First == RewardType.Coin) {
                        GameEntry.PersistentData.SetCoinCount(GameEntry.PersistentData.GetCoinCount() + reward.Second);
                    }else {
                        GameEntry.PersistentData.SetDiamondCount(GameEntry.PersistentData.GetDiamondCount() + int.Parse(reward.Second.ToString()));
                    }
                }
                // Records the claimed challenge and its scene before the UI refresh and the return
                // to a normal background.
                GameEntry.PersistentData.SetPrevBossId(challenge.Id, challenge.SceneId);
                GetGameForm().UpdateScoreAndCoins();
                GetGameForm().UpdateDiamondText();
                ReplaceBackground(false);
                break;
            }
            case CommonEventType.ChallengeOver:
                // Returns to the normal background and opens BossForm with 3, while
                // ChallengeFinished keeps the challenge background and passes 2.
                ReplaceBackground(false);
                UIExtension.OpenUIForm(GameEntry.UI, UIFormId.BossForm, 3);
                break;
            case CommonEventType.ManualSpeedUp: {
                if (!GuideInstance.Instance.HasPassGuide(GuideStepEnum.ClickSpeedUp)) {
                    GuideInstance.Instance.PassGuide(GuideStepEnum.ClickSpeedUp);
                }
                break;
            }
        }

        //任务提示更新.
        if (needCheckTask) {
            // Checks task types in a fixed order: drink level, function level, player level, then
            // special. The tip is switched on for the first one that is done, and only when none
            // is done is it switched with false from the special check.
            bool hasTask = CheckTask(TaskType.DrinkLevelTask);
            GameForm gameForm = GetGameForm();
            if (hasTask) {
                gameForm.SwitchTaskTip(hasTask);
            }else {
                hasTask = CheckTask(TaskType.FunctionLevelTask);
                if (hasTask) {
                    gameForm.SwitchTaskTip(hasTask);
                }else {
                    hasTask = CheckTask(TaskType.PlayerLevelTask);
                    if (hasTask) {
                        gameForm.SwitchTaskTip(hasTask);
                    }else {
                        hasTask = CheckTask(TaskType.SpecialTask);
                        gameForm.SwitchTaskTip(hasTask);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Lists locked scenes other than scene 1 whose AdUnlockLevel the player has reached and whose
    /// ad-unlock flag is not set yet.
    /// </summary>
    private ArrayList CanUnlockSceneByAd() {
        ArrayList res = new ArrayList(6);
        var allLevels = GameEntry.DataTable.GetDataTable<DRScene>()
            .GetDataRows(p => p.Id!=1);
        var unlockedLevels = GameEntry.PersistentData.GetUnlockLevels();
        var playerLevel = GameEntry.PersistentData.GetPlayerLevel();
        // When every candidate is unlocked (the unlocked list also holds scene 1), the list comes
        // back empty.
        if (allLevels.Length + 1 == unlockedLevels.Length) {
            return res;
        }
        //检查是否可以观看视频解锁
        foreach (var level in allLevels) {
            if (unlockedLevels.Contains(level.Id))continue;
            // Example: at player level 5, a locked scene with AdUnlockLevel 4 and no flag is
            // added, while one with AdUnlockLevel 6 is not.
            if (playerLevel>=level.AdUnlockLevel
                && !GameEntry.PersistentData.CanUnlockByAdFlag(level.Id)) {
                res.Add(level.Id);
            }
        }

        return res;
    }

    /// <summary>
    /// Same scan as CanUnlockSceneByAd, but against DiamondUnlockLevel and the diamond flag; the
    /// flags are kept apart, so a scene can appear in both lists.
    /// </summary>
    private ArrayList CanUnlockSceneByDiamond() {
        ArrayList res = new ArrayList(6);
        var allLevels = GameEntry.DataTable.GetDataTable<DRScene>()
            .GetDataRows(p => p.Id!=1);
        var unlockedLevels = GameEntry.PersistentData.GetUnlockLevels();
        var playerLevel = GameEntry.PersistentData.GetPlayerLevel();
        if (allLevels.Length + 1 == unlockedLevels.Length) {
            return res;
        }
        //检查是否钻石达到解锁要求
        foreach (var level in allLevels) {
            if (unlockedLevels.Contains(level.Id))continue;
            if (playerLevel>=level.DiamondUnlockLevel&&
                !GameEntry.PersistentData.CanUnlockByDiamondFlag(level.Id)) {
                res.Add(level.Id);
            }
        }

        return res;
    }

    /// <summary>
    /// Returns true as soon as an unlocked scene has reached a star tier whose box is not yet
    /// taken. Boxes are checked in order, and a later box only when the earlier ones are taken.
    /// </summary>
    private bool HasAnyTreasureReward() {
        bool hasTreasureReward = false;
        var unlockedScenes = GameEntry.PersistentData.GetUnlockLevels();
        foreach (var sceneId in unlockedScenes) {
            var starCount = Global.StarCount(sceneId);
            var hasTaken = false;
            if (starCount < 7)continue;
            // Tiers: 7 to 14 stars check box 1, 15 to 22 stars boxes 1 and 2, and 23 or more boxes
            // 1 to 3. For example, 16 stars with box 1 taken and box 2 not taken gives true.
            if (starCount >= 7 && starCount < 15) {
                hasTaken = GameEntry.PersistentData.GotBoxReward(1,sceneId);
            }else if (starCount >= 15 && starCount < 23) {
                hasTaken = GameEntry.PersistentData.GotBoxReward(1,sceneId);
                if (hasTaken) {
                    hasTaken = GameEntry.PersistentData.GotBoxReward(2,sceneId);
                }
            }else {
                hasTaken = GameEntry.PersistentData.GotBoxReward(1,sceneId);
                if (hasTaken) {
                    hasTaken = GameEntry.PersistentData.GotBoxReward(2,sceneId);
                }
                if (hasTaken) {
                    hasTaken = GameEntry.PersistentData.GotBoxReward(3,sceneId);
                }
            }

            if (!hasTaken) {
                return true;
            }
        }

        return hasTreasureReward;
    }

    /// <summary>
    /// If OpenUIForm returns no id, uiGameId stays -1 and the checkout handler skips the form
    /// update.
    /// </summary>
    private void ShowMainForm() {
        int? serialId = UIExtension.OpenUIForm(GameEntry.UI, UIFormId.GameForm);
        if (serialId.HasValue) {
            uiGameId = serialId.Value;
        }
    }

    /// <summary>
    /// Hides the current background before the next one is shown, so it needs mBackground to be
    /// set.
    /// </summary>
    private void ReplaceBackground(bool startChallenge) {
        GameEntry.Entity.HideEntity(mBackground.Id);
        ShowBackground(startChallenge);
    }

    private void ShowBackground(bool startChallenge=false) {
        // A new serial id is generated on every call, so after a scene switch bgEntityId refers to
        // the new entity. The challenge flag follows the background that is shown.
        Global.InChallenge = startChallenge;
        bgEntityId = GameEntry.Entity.GenerateSerialId();
        var scenes = GameEntry.DataTable.GetDataTable<DRScene>();
        // The background comes from the DRScene row of the persisted current level, so
        // SetCurrentLevel must run before this call when switching scenes.
        var row = scenes.GetDataRow(GameEntry.PersistentData.GetCurrentLevel());
        GameBackgroundData gameBackgroundData = new GameBackgroundData(bgEntityId, row.BackgroundId, 2f)
        {
            Position=new UnityEngine.Vector3(0,0,3)
        };
        gameBackgroundData.StartChallenge = startChallenge;
        GameEntry.Entity.ShowGameBackground(gameBackgroundData);
    }

    /// <summary>
    /// Looks up the current task of a type and compares its TaskTagValue target with the matching
    /// persisted progress; when there is no current task it returns false.
    /// </summary>
    private bool CheckTask(TaskType type) {
        DRTask task = Global.GetCurrentTask(type);
        if (task != null) {
            int playerLevel = GameEntry.PersistentData.GetPlayerLevel();
            if (type == TaskType.PlayerLevelTask) {
                if (task!=null&&playerLevel >= task.TaskTagValue) {
                    return true;
                }
    
                return false;
            }

            if (type == TaskType.FunctionLevelTask) {
                int level = 0;
                var sceneId = task.SceneId();
                // FunctionType 1 reads the burger price level, 2 the speed level, and any other
                // value the customer upgrade level, each for the task's scene.
                if (task.FunctionType() == 1) {
                    level = GameEntry.PersistentData.GetBurgerPriceLevel(sceneId);
                }else if (task.FunctionType() == 2) {
                    level = GameEntry.PersistentData.GetSpeedLevel(sceneId);
                }else {
                    level = GameEntry.PersistentData.GetCustomerUpgradeLevel(sceneId);
                }

                if (level >= task.TaskTagValue) {
                    return true;
                }

                return false;
            }

            if (type == TaskType.DrinkLevelTask) {
                // TaskTagType selects which drink's level is compared with the target.
                int level = GameEntry.PersistentData.GetDrinkLevel(task.TaskTagType);
                if (level >= task.TaskTagValue) {
                    return true;
                }
                return false;
            }
            //special task
            int done = 0;
            // For special tasks, TaskTagType 1 counts VIP appearances and any other value counts
            // super burger appearances. For example, a target of 3 with 3 shown returns true.
            if (task.TaskTagType == 1) {
                done = GameEntry.PersistentData.GetVipShownCount();
            }else {
                done = GameEntry.PersistentData.GetSuperBurgerShownCnt();
            }

            if (done >= task.TaskTagValue) {
                return true;
            }
            return false;
        }
        return false;
    }
}
}
