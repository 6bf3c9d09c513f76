/*
 * Drives the new-player guide: one GuideInstance keeps each step's done flag in persistent data
 * and shows a pointing-hand prefab over the UI element or work station button to press. Start must
 * run first, with the main procedure, because hand placement reads the game form and background
 * from it. Start also seeds the flags on a first run and subscribes to gameplay events. Those
 * events, form messages sent as SendToGuideSystemEvent, and calls to _CheckLevelUp and
 * _CheckSpeedUp show hands or pass steps. PassGuide saves the flag, removes that step's hand and
 * fires GuideSystemToGameEvent.
 */
using System.Collections.Generic;
using System.Reflection.Emit;
using GameFramework;
using GameFramework.DataTable;
using GameFramework.Event;
using GameFramework.Resource;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace SynoMex
{
    #region GuideEvent
    public class GuideSystemToGameEvent : GameEventArgs
    {
        /// <summary>
        /// Each event class uses its type's hash code as its id, and Id returns it, so handlers
        /// subscribed with EventId receive these instances.
        /// </summary>
        public static readonly int EventId = typeof(GuideSystemToGameEvent).GetHashCode();
        public override int Id => EventId;

        public GuideEventType Type;

        public override void Clear()
        {
        }
    }

    public class SendToGuideSystemEvent : GameEventArgs
    {
        public static readonly int EventId = typeof(SendToGuideSystemEvent).GetHashCode();
        /// <summary>
        /// 漏斗加速点击
        /// 火焰伤害值
        /// </summary>
        public BigInteger Count;
        /// <summary>
        /// Data carries the opening form for TaskFormOpen and AdFormOpen, where it is cast to
        /// UGuiForm. The other cases ignore it.
        /// </summary>
        public object Data;
        public GuideEventType Type;
        public override int Id => EventId;


        public override void Clear()
        {
        }
    }
    #endregion

    public class GuideInstance
    {
        /// <summary>
        /// The single shared instance. The private constructor keeps other code from creating a
        /// second one with its own hand table.
        /// </summary>
        public static readonly GuideInstance Instance = new GuideInstance();

        private GuideInstance()
        {
        }
        
        
        /// <summary>
        /// 引导逻辑变量1
        /// </summary>
        private int _CheckOutCount = 0;
        /// <summary>
        /// Holds the live hand for each step. There is at most one hand per step, because a new
        /// hand for the same step replaces the old one.
        /// </summary>
        private readonly Dictionary<GuideStepEnum, GameObject> _GameObjects = new Dictionary<GuideStepEnum, GameObject>();


        /// <summary>
        /// Save key per step, filled with the step's integer value, so step 1 is stored under
        /// Guide_1.
        /// </summary>
        private readonly string _GuideSaveKey = "Guide_{0}";
        private ProcedureMain _procedureMain;

        public void Start(ProcedureMain procedure)
        {
            _procedureMain = procedure;
            // A missing Guide_1 key is taken as a first run. Steps 1 to 9 and PlayerToTask_Done
            // are written as not passed, then an existing player's level may pass some of them at
            // once. Later runs skip this and keep the saved flags.
            if (!GameEntry.PersistentData.HasKey(string.Format(_GuideSaveKey, 1)))
            {
                for (int i = 1; i <= 9; i++)
                {
                    SetGuideState((GuideStepEnum) System.Enum.ToObject(typeof(GuideStepEnum), i), false);
                }
                //这个会和 GuideStepEnum.PlayerToTask 冲突，导致问题
                SetGuideState(GuideStepEnum.PlayerToTask_Done, false);
                _CheckOldPlayerData();
            }
            // From here on, the handlers below react to gameplay events, and each one acts only
            // while its step is not yet passed.
            GameEntry.Event.Subscribe(AdEarningEvent.EventId, _OnAdEarningEvent);
            GameEntry.Event.Subscribe(BurgerCheckOutEvent.EventId, _OnBurgerCheckOutEvent);
            GameEntry.Event.Subscribe(BurgerUpgradeEvent.EventId, _OnBurgerUpgradeEvent);
            GameEntry.Event.Subscribe(TaskItemEvent.EventId, _OnTaskItemEvent);
            GameEntry.Event.Subscribe(SendToGuideSystemEvent.EventId, _OnSendToGuideSystemEvent);
        }

        /// <summary>
        /// 检查并初始引导状态，自从引导上级后新玩家直接进场
        /// 老玩家则按照进度跳过
        /// </summary>
        private void _CheckOldPlayerData()
        {
            int level = GameEntry.PersistentData.GetPlayerLevel();

            // Level zero or below counts as a new player, so every step stays open.
            if (level <= 0)
            {
                return;
            }

            // Example: a level 4 player passes DrinkLevelUp here. The level > 2 checks pass
            // PlayerLevelTo3, PropertyLevelUp, PlayerToAd, PlayerToAd_Done and WorkStationOpen,
            // and the level > 3 check passes PlayerToTask and PlayerToTask_Done. Map and shop stay
            // open until level 6. Each pass also fires a step-done event.
            PassGuide(GuideStepEnum.DrinkLevelUp);
            
            if (level > 2)
            {
                PassGuide(GuideStepEnum.PlayerLevelTo3);
                PassGuide(GuideStepEnum.PropertyLevelUp);
            }
            if (level > 3)
            {
                PassGuide(GuideStepEnum.PlayerToTask);
                PassGuide(GuideStepEnum.PlayerToTask_Done);
            }
            if (level > 2)
            {
                PassGuide(GuideStepEnum.PlayerToAd);
                PassGuide(GuideStepEnum.PlayerToAd_Done);
                PassGuide(GuideStepEnum.WorkStationOpen);
            }
            if (level > 5)
            {
                PassGuide(GuideStepEnum.PlayerToMap);
                PassGuide(GuideStepEnum.PlayerToShop);
            }
        }

        #region 各个引导触发点
        /// <summary>
        /// 检测玩家领取广告触发 -> GuideStepEnum.PlayerToAd 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _OnAdEarningEvent(object sender, GameEventArgs e)
        {
            // Claiming ad earnings passes the ad step and its _Done step together. PassGuide also
            // removes the _Done hand shown inside the ad form.
            if (!HasPassGuide(GuideStepEnum.PlayerToAd))
            {
                PassGuide(GuideStepEnum.PlayerToAd);
                PassGuide(GuideStepEnum.PlayerToAd_Done);
            }
        }
        /// <summary>
        /// 检测玩家领取任务触发 -> GuideStepEnum.PlayerToTask
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _OnTaskItemEvent(object sender, GameEventArgs e)
        {
            // Likewise, taking a task passes both task steps and clears any hand for either of
            // them.
            if (!HasPassGuide(GuideStepEnum.PlayerToTask))
            {
                PassGuide(GuideStepEnum.PlayerToTask);
                PassGuide(GuideStepEnum.PlayerToTask_Done);
            }
        }

        private void _OnSendToGuideSystemEvent(object sender, GameEventArgs e)
        {
            // Handles form and UI messages by type. An event type with no case throws
            // ArgumentOutOfRangeException, so any new GuideEventType sent here needs its own case.
            var @event = e as SendToGuideSystemEvent;
            switch (@event.Type)
            {
                case GuideEventType.PlayerCanLevelUP:
                    if (!HasPassGuide(GuideStepEnum.PlayerLevelTo3))
                    {
                        _CreateGuideHandFormUI(GuideStepEnum.PlayerLevelTo3
                            , _procedureMain.GetGameForm().UIForm.SerialId
                            , "Panel_Top_Data/Panel_Level/Image_Button"
                            , new Vector3(0,0));
                    }
                    break;
                case GuideEventType.TaskFormOpen:
                    if (!HasPassGuide(GuideStepEnum.PlayerToTask))
                    {
                        // Inside the task form the hand is keyed by PlayerToTask_Done but shown
                        // while PlayerToTask is open. It is placed as a sibling of the first task
                        // item's button, so it moves with the list content.
                        var form = (UGuiForm)@event.Data;
                        _CreateGuideHandFormUI(GuideStepEnum.PlayerToTask_Done
                            , form.UIForm.SerialId
                            , "Panel_TaskList/Viewport/Content/Item_Task(Clone)/Image_Button"
                            , new Vector3(0,0)
                            , true);
                    }
                    break;
                case GuideEventType.TaskFormClose:
                    if (!HasPassGuide(GuideStepEnum.PlayerToTask))
                    {
                        // Closing the form before the task is taken destroys that hand, and
                        // reopening the form shows it again.
                        _DestroyGuideHand(GuideStepEnum.PlayerToTask_Done);
                    }
                    break;
                case GuideEventType.AdFormOpen:
                    if (!HasPassGuide(GuideStepEnum.PlayerToAd))
                    {
                        var form = (UGuiForm)@event.Data;
                        // Offset (0,-110) puts the hand 110 local units below the ad button, in
                        // the button parent's space.
                        _CreateGuideHandFormUI(GuideStepEnum.PlayerToAd_Done
                            , form.UIForm.SerialId
                            , "Panel_Frame/Image_Button_AD/Button"
                            , new Vector3(0,-110)
                            , true);
                    }
                    break;
                case GuideEventType.AdFormClose:
                    if (!HasPassGuide(GuideStepEnum.PlayerToAd))
                    {
                        _DestroyGuideHand(GuideStepEnum.PlayerToAd_Done);
                    }
                    break;
                case GuideEventType.OpenWorkStation:
                    if (!HasPassGuide(GuideStepEnum.WorkStationOpen))
                    {
                        // Work station, map and shop steps are passed as soon as the matching
                        // action or form is reported, and PassGuide removes the hand that
                        // _CheckLevelUp showed for them.
                        PassGuide(GuideStepEnum.WorkStationOpen);
                    }
                    break;
                case GuideEventType.MapFormOpen:
                    if (!HasPassGuide(GuideStepEnum.PlayerToMap))
                    {
                        PassGuide(GuideStepEnum.PlayerToMap);
                    }
                    break;
                case GuideEventType.ShopFormOpen:
                    if (!HasPassGuide(GuideStepEnum.PlayerToShop))
                    {
                        PassGuide(GuideStepEnum.PlayerToShop);
                    }
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }


        /// <summary>
        /// 检测玩家饮料升级触发 -> GuideStepEnum.DrinkLevelUp
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _OnBurgerUpgradeEvent(object sender, GameEventArgs e)
        {
            // Any burger upgrade passes DrinkLevelUp and removes its work station hand.
            if (!HasPassGuide(GuideStepEnum.DrinkLevelUp))
            {
                PassGuide(GuideStepEnum.DrinkLevelUp);
            }
        }

        /// <summary>
        /// 检测玩家制作饮料配合触发 -> GuideStepEnum.DrinkLevelUp
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _OnBurgerCheckOutEvent(object sender, GameEventArgs e)
        {
            // Counts checkouts since Start. Both checks use equality, so they fire only when the
            // count is exactly 1 or exactly 3.
            _CheckOutCount ++;
            
            // ClickSpeedUp's hand comes from _CheckSpeedUp. Here the step is only passed, on the
            // third checkout.
            if (!HasPassGuide(GuideStepEnum.ClickSpeedUp)
                && _CheckOutCount == 3)
            {
                PassGuide(GuideStepEnum.ClickSpeedUp);
                
            }
            if (!HasPassGuide(GuideStepEnum.DrinkLevelUp)
                && _CheckOutCount == 1)
            {
                // The DrinkLevelUp hand points at station 0.
                _CreateGuideHandFormWorkStation(GuideStepEnum.DrinkLevelUp
                    , _procedureMain.GetGameForm().UIForm.SerialId
                    , 0
                    , Vector3.zero);
            }
        }

        /// <summary>
        /// 检测玩家升级
        /// 检测各种功能解锁
        /// </summary>
        public void _CheckLevelUp()
        {
            // Each check reads the saved level and shows hands for steps that are unlocked but not
            // yet passed. Calling it again while a step is still open rebuilds that step's hand.
            int level = GameEntry.PersistentData.GetPlayerLevel();
            if (!HasPassGuide(GuideStepEnum.PlayerToTask)
                && level >= 3)
            {
                _CreateGuideHandFormUI(GuideStepEnum.PlayerToTask
                    , _procedureMain.GetGameForm().UIForm.SerialId
                    , "Panel_Top_Data/Panel_ButtonGroup_L/Image_Button_Task"
                    , Vector3.zero);
            }
            if (!HasPassGuide(GuideStepEnum.PlayerToAd))
            {
                // The ad hand appears only at exactly level 2. A player at level 3 or above who
                // has not claimed an ad gets both ad steps passed and any ad hand removed.
                if (level == 2)
                {
                    _CreateGuideHandFormUI(GuideStepEnum.PlayerToAd
                        , _procedureMain.GetGameForm().UIForm.SerialId
                        , "Panel_Top_Data/Panel_ButtonGroup_R/Image_Button_Income"
                        , Vector3.zero);
                } else if (level > 2)
                {
                    if (_GameObjects.ContainsKey(GuideStepEnum.PlayerToAd))
                    {
                        _DestroyGuideHand(GuideStepEnum.PlayerToAd);
                    }
                    PassGuide(GuideStepEnum.PlayerToAd);
                    PassGuide(GuideStepEnum.PlayerToAd_Done);
                }
            }
            if (!HasPassGuide(GuideStepEnum.WorkStationOpen)
                && level >= 4)
            {
                // At level 4 or more the hand points at work station 1's unlock button.
                _CreateGuideHandFormWorkStation(GuideStepEnum.WorkStationOpen
                    , _procedureMain.GetGameForm().UIForm.SerialId
                    , 1
                    , Vector3.zero);
            }
            if (!HasPassGuide(GuideStepEnum.PlayerToMap)
                && level >= 5)
            {
                // Map and shop hands both unlock at level 5 and can be shown at the same time.
                _CreateGuideHandFormUI(GuideStepEnum.PlayerToMap
                    , _procedureMain.GetGameForm().UIForm.SerialId
                    , "Panel_Top_Data/Panel_ButtonGroup_L/Image_Button_Scene"
                    , Vector3.zero);
            }
            if (!HasPassGuide(GuideStepEnum.PlayerToShop)
                && level >= 5)
            {
                _CreateGuideHandFormUI(GuideStepEnum.PlayerToShop
                    , _procedureMain.GetGameForm().UIForm.SerialId
                    , "Panel_Top_Data/Panel_ButtonGroup_R/Image_Button_Shop"
                    , Vector3.zero);
            }
        }

        /// <summary>
        /// 检测精力不足
        /// </summary>
        public void _CheckSpeedUp()
        {
            // Points at work station 0's manual button until ClickSpeedUp is passed, which happens
            // on the third checkout.
            if (!HasPassGuide(GuideStepEnum.ClickSpeedUp))
            {
                _CreateGuideHandFormWorkStation(GuideStepEnum.ClickSpeedUp
                    , _procedureMain.GetGameForm().UIForm.SerialId
                    , 0
                    , Vector3.zero);
            }
        }
        #endregion

        #region 引导手工具, 得等MainForm ready之后调用
        /// <summary>
        /// 创建跟随在UGuiForm下的引导手
        /// </summary>
        /// <param name="uiFormId">uiform序号</param>
        /// <param name="nodeName">注意node不得为中文等字符</param>
        /// <param name="offset"></param>
        /// <param name="toNodeChild">是否作为node子物件引导手</param>
        private void _CreateGuideHandFormUI(GuideStepEnum stepEnum
            , int uiFormId
            , string nodeName
            , Vector3 offset
            , bool toNodeChild = false)
        {
            // The target is found by a path below the form's root transform, so the form must be
            // open and the node present when this runs.
            UIForm form = GameEntry.UI.GetUIForm(uiFormId);
            RectTransform node = form.transform.Find(nodeName).GetComponent<RectTransform>();

            Canvas canvas = GameObject.Find("Canvas").GetComponent<Canvas>();

            // Loading is asynchronous. The step, form and node are captured now and used when the
            // prefab arrives.
            GameEntry.Resource.LoadAsset(AssetUtility.GetEffectAssets("Guide_Hand")
                , new LoadAssetCallbacks((assetName, asset, duration, userData) =>
                {
                    // A step passed while the hand was loading gets no hand.
                    if (HasPassGuide(stepEnum))
                    {
                        return;
                    }
                    GameObject prefab = asset as GameObject;
                    GameObject go = Object.Instantiate(prefab);
                    
                    // With toNodeChild the hand becomes a sibling of the node and takes the node's
                    // local x and y plus the offset, so it moves with the node's parent. Otherwise
                    // it is parented to the form and placed in world space at the node's position
                    // plus the offset.
                    if (toNodeChild)
                    {
                        go.transform.SetParent(node.parent, false);
                        go.transform.SetLocalPositionX(node.localPosition.x + offset.x);
                        go.transform.SetLocalPositionY(node.localPosition.y + offset.y);
                    }
                    else
                    {
                        go.transform.SetParent(form.transform, false);
                        go.transform.position = node.position + offset;
                    }
                    // _DestroyGuideHand already removes the entry, so the Remove after it changes
                    // nothing, and the Add cannot hit a duplicate key.
                    if (_GameObjects.ContainsKey(stepEnum))
                    {
                        _DestroyGuideHand(stepEnum);
                        _GameObjects.Remove(stepEnum);
                    }
                    _GameObjects.Add(stepEnum, go);
                }));
        }
        /// <summary>
        /// 创建跟随在WorkStation下的引导手
        /// </summary>
        /// <param name="uiFormId"></param>
        /// <param name="workStationId"></param>
        /// <param name="offset"></param>
        private void _CreateGuideHandFormWorkStation(GuideStepEnum stepEnum
            , int uiFormId
            , int workStationId 
            , Vector3 offset)
        {
            UIForm form = GameEntry.UI.GetUIForm(uiFormId);
            WorkStation station = _procedureMain.GetGameBackground().GetWorkStation(workStationId);
            Canvas canvas = GameObject.Find("Canvas").GetComponent<Canvas>();
            // An offset given in canvas units is multiplied by the canvas scale factor to match
            // the pixel positions computed below.
            offset *= canvas.scaleFactor;
            
            //得到对应的点在world上的position
            Vector3 pos = Vector3.zero;
            // Only ClickSpeedUp, DrinkLevelUp and WorkStationOpen pick a button. Any other step
            // leaves pos at the world origin.
            if (stepEnum == GuideStepEnum.ClickSpeedUp)
            {
                pos = station.ManualButton.transform.position;
            } else if (stepEnum == GuideStepEnum.DrinkLevelUp)
            {
                pos = station.LevelUpButton.transform.position;
            }else if (stepEnum == GuideStepEnum.WorkStationOpen)
            {
                pos = station.UnlockButton.transform.position;
            }
            //将new world position 转化到 viewport
            Vector3 screenPos = Camera.main.WorldToViewportPoint(pos);
            // Viewport coordinates run from 0 to 1, so scaling by the canvas pixel size gives
            // pixels. For example, viewport (0.5, 0.25) on a 1080 by 1920 canvas gives (540, 480),
            // and z keeps the viewport depth.
            screenPos.x *= canvas.pixelRect.width;
            screenPos.y *= canvas.pixelRect.height;

            GameEntry.Resource.LoadAsset(AssetUtility.GetEffectAssets("Guide_Hand")
                , new LoadAssetCallbacks((assetName, asset, duration, userData) =>
                {
                    if (HasPassGuide(stepEnum))
                    {
                        return;
                    }
                    GameObject prefab = asset as GameObject;
                    GameObject go = Object.Instantiate(prefab);
                    

                go.transform.SetParent(form.transform, false);
                    // screenPos is taken before the load starts, so the hand does not follow a
                    // station that moves during loading.
                    go.transform.position = screenPos + offset;
                    
                    // Same replacement as the UI version: any older hand for this step is
                    // destroyed before the new one is stored.
                    if (_GameObjects.ContainsKey(stepEnum))
                    {
                        _DestroyGuideHand(stepEnum);
                        _GameObjects.Remove(stepEnum);
                    }
                    _GameObjects.Add(stepEnum, go);
                }));
        }
        /// <summary>
        /// 销毁引导手
        /// </summary>
        /// <param name="stepEnum"></param>
        public void _DestroyGuideHand(GuideStepEnum stepEnum)
        {
            // Does nothing when the step has no hand. Otherwise it destroys the object and drops
            // it from the table.
            GameObject go = null;
            _GameObjects.TryGetValue(stepEnum, out go);

            if (go != null)
            {
                Object.Destroy(go);
                _GameObjects.Remove(stepEnum);
            }
        }
        #endregion

        #region HasPass / SetGuideState
        
        /// <summary>
        /// 检查是否通过此引导
        /// </summary>
        /// <param name="stepEnum"></param>
        /// <returns></returns>
        public bool HasPassGuide(GuideStepEnum stepEnum)
        {
            // Reads the step's saved flag and returns false when no key exists.
            return GameEntry.PersistentData.GetBoolValue(string.Format(_GuideSaveKey, (int)stepEnum), false);
        }
    


        private void SetGuideState(GuideStepEnum stepEnum, bool hasPass)
        {
            // All flag writes go through here, using the same key format that HasPassGuide reads.
            GameEntry.PersistentData.SetBoolValue(string.Format(_GuideSaveKey, (int)stepEnum), hasPass, false);
        }

        public void PassGuide(GuideStepEnum stepEnum)
        {
            // The flag is saved first, so a hand whose load finishes later sees the step as passed
            // and discards itself.
            SetGuideState(stepEnum, true);
            _DestroyGuideHand(stepEnum);

            // The event is taken from the framework's reference pool and its Type is set before
            // firing. The same StepDone type is sent for every step, with no step attached.
            var @event = ReferencePool.Acquire<GuideSystemToGameEvent>();
            @event.Type = GuideEventType.SystemToGame_StepDone;
            GameEntry.Event.Fire(this, @event);
        }
        #endregion
    }
}
