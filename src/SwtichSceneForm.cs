/*
 * Hosts the scene-selection list and turns clicks on its cards into game-state changes. OnOpen
 * subscribes OnItemEvent to SceneItemEvent, loads one card prefab per DRScene row into the scroll
 * content and announces the form to other listeners; OnClose unsubscribes and destroys the cards.
 * OnItemEvent persists box claims and unlocks, charges coins or diamonds, plays sounds and reports
 * analytics. On SwitchScene it closes the form, forwarding the chosen id when it differs from the
 * current level.
 */
using System;
using System.Collections;
using DG.Tweening;
using GameFramework;
using GameFramework.Event;
using GameFramework.Resource;
using UnityEngine;
using UnityEngine.UI;
using UnityGameFramework.Runtime;

namespace SynoMex
{
    public class SwtichSceneForm : StatusFormBase
    {

        [SerializeField]
        private ScrollRect ScrollView;



        /// <summary>
        /// Card GameObjects created during the current opening; each OnOpen replaces the list and
        /// OnClose destroys its contents.
        /// </summary>
        private ArrayList Items;


        private int itemLoaded;

        protected override  void OnInit(object userData)
        {
            base.OnInit(userData);
        }

        protected override  void OnOpen(object userData)
        {
            base.OnOpen(userData);

            itemLoaded = 0;
            Items = new ArrayList(10);
            // Subscribing here and unsubscribing in OnClose keeps the handler registered only
            // while the form is open.
            GameEntry.Event.Subscribe(SceneItemEvent.EventId, OnItemEvent);
            var scenes = GameEntry.DataTable.GetDataTable<DRScene>().GetAllDataRows();
            foreach (var scene in scenes)
            {
                
                // Each row loads asynchronously, so rows may be added in completion order rather
                // than table order. A load that completes after this opening was closed makes no
                // row.
                var rows = Items;
                // Every row loads the same card prefab; the scene captured by the lambda decides
                // which DRScene row the new card shows.
                GameEntry.Resource.LoadAsset(AssetUtility.GetUIItemAssets("Item_Button_Scene"),new LoadAssetCallbacks(
                    (assetName, asset, duration, userData) =>
                    {
                        if (!Available || rows != Items)
                            return;
                        GameObject go = Instantiate(asset as GameObject,ScrollView.content);
                        var sceneItem = go.GetComponent<SwitchSceneItem>();
                        // SetData runs right after instantiation, before the card's own Start
                        // wires its buttons.
                        sceneItem.SetData(scene.Id);
                        Items.Add(go);
                        
                        


                    }));
            }
    
            
            

            

            






     

        
            // These events go out right after the loads are started, so they can arrive before any
            // card has been created.
            var eventArg = ReferencePool.Acquire<CommonEvent>();
            eventArg.EventType =CommonEventType.SwitchFormShown;
            GameEntry.Event.Fire(this, eventArg);  
            
            
            var eventOpen = ReferencePool.Acquire<SendToGuideSystemEvent>();
            eventOpen.Type =GuideEventType.MapFormOpen;
            GameEntry.Event.Fire(this, eventOpen);
            

        }

        protected override  void OnPause()
        {
            base.OnPause();

        }

        protected override  void OnResume()
        {
            base.OnResume();





        }
    

        protected override  void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
        
        

      

        }

        private void OnItemEvent(object sender, GameEventArgs e)
        {
    
            // pair stays null unless EventData is an ObjectPair; every case except SwitchScene
            // reads it.
            var itemEvent = ( SceneItemEvent)e;


            ObjectPair pair = null;
            if (itemEvent.EventData is ObjectPair)
            {
                pair = (ObjectPair) itemEvent.EventData;
            }

            var  sdkManager = Global.SDKManager.GetComponent<HBSDKManager>();
            switch (itemEvent.EventType)
            {
                case SceneItemEvent.SceneItemEventType.GetReward:
                {

               
         
             
                    // The card sends the scene id and the claimed box's DRTreasure row; recording
                    // the claim makes the card's SetupUnlockMode show that box as open next time.
                    var sceneId =  (int) pair.First;
                    var reward = (DRTreasure) pair.Second;
                
                    GameEntry.PersistentData.SetBoxReward((int)reward.TreasureType, sceneId);

                    var eventArg = ReferencePool.Acquire<CommonEvent>();
                    eventArg.EventType = CommonEventType.GotTreasureReward;
                    GameEntry.Event.Fire(this, eventArg);
                     
                    // Only diamond rewards are credited here: a tip, an effect from the clicked
                    // box (the sender, a GameObject) toward the diamond icon, the balance change
                    // and a label refresh.
                    if (reward.RewardType == RewardType.Diamond)
                    {
                        PlaySound(Constant.Sound.GotDiamond);
                        GameEntry.UI.OpenUIForm(UIFormId.TipMessageForm,new ObjectPair(false,reward.RewardValue));
                     
                     
                     
                        SetDiamondEffectPosition(((GameObject)sender).transform, DiamondText.gameObject.GetComponentInChildren<Image>().rectTransform);

                        AddDiamond(reward.RewardValue);
                     

                     
                        UpdateDiamondText();
                
                     
                    }
                    
                    sdkManager.TreasureReward.sceneId = sceneId;
                    sdkManager.TreasureReward.treasureType = (int)reward.TreasureType;
                    sdkManager.TreasureReward.playerlevel = GameEntry.PersistentData.GetPlayerLevel();
                    sdkManager.SendEvent(SDKStatisticsEventType.TreasureReward);
                    

                    
                    
                }
                    break;
                case SceneItemEvent.SceneItemEventType.UnlockByAd:
                {
                    PlaySound(Constant.Sound.SceneUnlock);
                    // The ad path carries cost 0, so only the lock state changes.
                    GameEntry.PersistentData.SetLevelLockState((int)pair.First, false);
                    
                    sdkManager.SceneUnlock.level = GameEntry.PersistentData.GetPlayerLevel();
                    sdkManager.SceneUnlock.scene = (int)pair.First;
                    sdkManager.SceneUnlock.method = "AD";
                    sdkManager.SendEvent(SDKStatisticsEventType.SceneUnlock);
                    
                }
                    break;
                case SceneItemEvent.SceneItemEventType.UnlockByCoins:
                {
                    PlaySound(Constant.Sound.SceneUnlock); 
                    GameEntry.PersistentData.SetLevelLockState((int)pair.First, false);
                    // The cast requires Second to be a BigInteger; the negated amount deducts the
                    // price the card checked against.
                    AddCoins(-(BigInteger)pair.Second,false);
                    var spent = ReferencePool.Acquire<CommonEvent>();
                    spent.EventType = CommonEventType.CoinsSpent;
                    GameEntry.Event.Fire(this, spent);
                    
                    sdkManager.SceneUnlock.level = GameEntry.PersistentData.GetPlayerLevel();
                    sdkManager.SceneUnlock.scene = (int)pair.First;
                    sdkManager.SceneUnlock.method = "coins";
                    sdkManager.SendEvent(SDKStatisticsEventType.SceneUnlock);
                }
                    break;
                
                case SceneItemEvent.SceneItemEventType.UnlockByDiamond:
                {
                    PlaySound(Constant.Sound.SceneUnlock);
                    GameEntry.PersistentData.SetLevelLockState((int)pair.First, false);
                    // Second is cast to int and subtracted from the diamond balance.
                    AddDiamond(-((int)pair.Second));
                    
                    sdkManager.SceneUnlock.level = GameEntry.PersistentData.GetPlayerLevel();
                    sdkManager.SceneUnlock.scene = (int)pair.First;
                    sdkManager.SceneUnlock.method = "diamonds";
                    sdkManager.SendEvent(SDKStatisticsEventType.SceneUnlock);
                    
                }
                    break;


                case SceneItemEvent.SceneItemEventType.SwitchScene:
                {

                    // SwitchScene carries a bare int, not an ObjectPair, so pair is null in
                    // this case.
                    int id = (int) itemEvent.EventData;

                    // Picking the current scene only closes the form; any other id is forwarded as
                    // ExtraData on a SwitchScene CommonEvent before closing.
                    if (id == GameEntry.PersistentData.GetCurrentLevel())
                    {
                        Close();
                    }
                    else
                    {
                        var eventArg = ReferencePool.Acquire<CommonEvent>();
                        eventArg.EventType =CommonEventType.SwitchScene;

                        eventArg.ExtraData = itemEvent.EventData;
                        GameEntry.Event.Fire(this, eventArg);   
                        Close();
                    }


               

                }
                    break;
                default:
                    break;
            }
        
        
        
        
        
        
        
        
        
        
        
        
        }
        
        
        protected override  void OnClose(object userData)
        {
            base.OnClose(userData);
            
            
            GameEntry.Event.Unsubscribe(SceneItemEvent.EventId, OnItemEvent);
            
       
            
            
            
            // Cards whose loads finish after this point are skipped by the load callback, so only
            // cards from this opening are destroyed.
            foreach (var value in Items)
            {

                Destroy((GameObject) value);
            }
            
        }
        
        
        protected override void AndroidBackButtonClicked()
        {
            base.AndroidBackButtonClicked();
            
            // The back button closes the form after the base handling.
            Close();


        }
    }
}
