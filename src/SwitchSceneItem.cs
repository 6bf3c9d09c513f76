/*
 * Renders one scene card in the scene-selection list and drives its unlock offers and treasure
 * boxes. SetData looks up the card's DRScene row and starts loading its background sprite. It then
 * builds either a locked layout or an unlocked one (via SetupUnlockMode); the locked layout offers
 * coins, diamonds and an ad, or shows only the level requirement, depending on player level. Start
 * wires the card and unlock buttons, and their handlers read mScene at click time, so SetData must
 * have run first. Coin, diamond and ad unlocks fire SceneItemEvent through GameEntry.Event for a
 * listener to persist, then redraw the card as unlocked; the ad path finishes in AdEvent.
 */
using System.Linq;
using DG.Tweening;
using GameFramework;
using GameFramework.Event;
using GameFramework.Resource;
using UnityEngine;
using UnityEngine.UI;
using UnityGameFramework.Runtime;

namespace SynoMex
{
    /// <summary>
    /// Implements IAdSource so that ShowRewardVideo can report the outcome back to this card
    /// through AdEvent.
    /// </summary>
    public class SwitchSceneItem : MonoBehaviour,IAdSource
    {


        /// <summary>
        /// Lock badge, shown only while the scene is locked; SetData hides it for scene 1 and for
        /// unlocked scenes.
        /// </summary>
        [SerializeField]
        private Image ImgLeftLocked;

        [SerializeField]
        private Text SceneNameText;


        [SerializeField]
        private Image ImgScene;


        [SerializeField]
        private GameObject CurScenePanel;


        /// <summary>
        /// Shown only in the unlocked layout; SetupUnlockMode activates it and the locked layout
        /// hides it.
        /// </summary>
        [SerializeField]
        private GameObject PanelMenu;

        /// <summary>
        /// Lock overlay; its DOTweenAnimation plays "Panel_Unlock" when any unlock path succeeds.
        /// </summary>
        [SerializeField]
        private GameObject RightLockPanel;

        /// <summary>
        /// TitleLevelText and LevelText receive the same requirement string; TitleLevelText is
        /// revealed when an offer is shown, LevelText when none is.
        /// </summary>
        [SerializeField]
        private Text TitleLevelText;


        [SerializeField]
        private Text LevelText;


        /// <summary>
        /// Each unlock container is expected to hold a Button and a Text, found with
        /// GetComponentInChildren.
        /// </summary>
        [SerializeField]
        private GameObject DiamondUnlockCont;
    
        [SerializeField] 
        private GameObject AdUnlockCont;


        [SerializeField]
        private GameObject CoinUnlockCont;


        [SerializeField]
        private Button ItemButton;



        [SerializeField]
        private Text UnlockWSCountText;

    
        [SerializeField]
        private Text StarCountText;


        /// <summary>
        /// For each box button, the closed box is the button's parent GameObject, toggled against
        /// the matching open object below.
        /// </summary>
        [SerializeField]
        private Button CopperBoxButton;


        [SerializeField]
        private Button SilverBoxButton;


        [SerializeField]
        private Button GoldenBoxButton;


        [SerializeField]
        private GameObject CopperBoxOpen;


        [SerializeField]
        private GameObject SilverBoxOpen;


        [SerializeField]
        private GameObject GoldenBoxOpen;



        private bool imgLoaded;
    




    
        /// <summary>
        /// Row for the scene this card shows; null until SetData runs, and read by every click
        /// handler.
        /// </summary>
        private DRScene mScene;
        private void UnlockItem()
        {

        
        }
    
        /// <summary>
        /// Can run more than once on the same card: it recomputes every visible part from persisted
        /// data and replaces the box listeners.
        /// </summary>
        public void SetData(int sceneId) {
       

        
            imgLoaded = false;
            // Every later line and each click handler dereferences this row, so sceneId must exist
            // in the DRScene table.
            mScene = GameEntry.DataTable.GetDataTable<DRScene>().GetDataRow(sceneId);
        
        
            // The sprite arrives in a later callback; the null check covers an Image destroyed
            // meanwhile, since destroyed Unity objects compare equal to null.
            GameEntry.Resource.LoadAsset(
                AssetUtility.GetUITextureAssets(mScene.BackgroundImage),
                typeof(Sprite),
                new LoadAssetCallbacks(
                    (assetName, asset, duration, userData) =>
                    {
                        if (ImgScene != null)
                        {
                            ImgScene.sprite =  asset as Sprite;
                        }

      

                    }
                ));
        
            SceneNameText.text = LocalizeFormatHelper.GetLocalizedString(mScene.Name);
        
        
        
            var curId =  GameEntry.PersistentData.GetCurrentLevel();

            var playerLevel = GameEntry.PersistentData.GetPlayerLevel();


            // Marks the card whose id equals the persisted current level; scene ids and that level
            // are compared as the same number.
            CurScenePanel.SetActive(curId == sceneId);
            CurScenePanel.GetComponentInChildren<Text>(true).text = LocalizeFormatHelper.GetLocalizedString("Scene_Current");
        
            var locked = true;


            // Scene 1 is always treated as unlocked, whatever the persisted lock state says.
            if (sceneId == 1)
            {
                locked = false;
                ImgLeftLocked.gameObject.SetActive(false);
                RightLockPanel.SetActive(false);
            }
            else
            {
                locked =  GameEntry.PersistentData.GetLevelLockState(sceneId, true);
            }
        
            // Locked layout: both level texts get the same formatted requirement and start hidden,
            // and the branch below reveals exactly one of them.
            if (locked)
            {
                ImgLeftLocked.gameObject.SetActive(true);
                RightLockPanel.SetActive(true);

                PanelMenu.SetActive(false);
                var levelFormat = LocalizeFormatHelper.GetLocalizedString("Level_Level");
                TitleLevelText.text = LocalizeFormatHelper.FormatValue(levelFormat,mScene.Level);
                LevelText.text = LocalizeFormatHelper.FormatValue(levelFormat, mScene.Level);
                TitleLevelText.gameObject.SetActive(false);
                LevelText.gameObject.SetActive(false);
            
            
                // Offers depend on player level against three thresholds, checked in this order.
                // Example with Level 10, DiamondUnlockLevel 5, AdUnlockLevel 7: player level 12
                // shows coins only, 8 shows diamonds plus the ad offer, 6 shows diamonds only, and
                // 3 shows just the requirement text.
                if (playerLevel >= mScene.Level)
                {
                    CoinUnlockCont.SetActive(true);
                    DiamondUnlockCont.SetActive(false);
                    AdUnlockCont.SetActive(false);
                    TitleLevelText.gameObject.SetActive(true);

                    Text buttonText = CoinUnlockCont.GetComponentInChildren<Text>();
                    // The label shows Price through CustomString; the coin button's handler
                    // compares the player's coins to this same Price.
                    buttonText.text = mScene.Price.CustomString();
                
                






                }else if (playerLevel >= mScene.DiamondUnlockLevel)
                {
                    TitleLevelText.gameObject.SetActive(true);


                    CoinUnlockCont.SetActive(false);


                    DiamondUnlockCont.gameObject.SetActive(true);
                    Text buttonText = DiamondUnlockCont.GetComponentInChildren<Text>();
                    // The diamond button's handler recomputes and charges this same
                    // UnlockDiamondCount() value.
                    var value = mScene.UnlockDiamondCount();
                    buttonText.text = $"{value}";


                    if (playerLevel >= mScene.AdUnlockLevel)
                    {
                    
                        AdUnlockCont.SetActive(true);
                        buttonText = AdUnlockCont.GetComponentInChildren<Text>();
                        // Shows watched/required, e.g. 2 of 5 as "2/5"; AdEvent rewrites this
                        // label after each watched video.
                        int current = GameEntry.PersistentData.GetWatchUnlockAdCount(mScene.Id);
                        buttonText.text = $"{current}/{mScene.AdUnlockTimes}";
                    }
                    else
                    {
                        AdUnlockCont.SetActive(false);
                    }
                
                }
                else
                {
                    LevelText.gameObject.SetActive(true);
            
                    CoinUnlockCont.SetActive(false);
                    DiamondUnlockCont.SetActive(false);
                    AdUnlockCont.SetActive(false);

                }
            

            
            
            
            
            
            
            
            
            
            
            
            
            
                // Locked cards use this fixed name color; unlocked cards get theirs in
                // SetupUnlockMode.
                ColorUtility.TryParseHtmlString("#648698",out var lockedColor);
                SceneNameText.color = lockedColor;
            
            }
            else
            {
                ImgLeftLocked.gameObject.SetActive(false);
                RightLockPanel.SetActive(false);

            
                PanelMenu.SetActive(true);
            
                // Passing true makes SetupUnlockMode read the real star and workstation counts and
                // the box claim states.
                SetupUnlockMode(true);
            
            
          
            }

        

            // Clearing first keeps a single handler per box button when SetData runs again on the
            // same card.
            GoldenBoxButton.onClick.RemoveAllListeners();
            SilverBoxButton.onClick.RemoveAllListeners();
            CopperBoxButton.onClick.RemoveAllListeners();
        
            // Claiming a box swaps the closed box (the button's parent) for its open variant, then
            // fires GetReward with the scene id and this scene's golden DRTreasure row. The
            // button's GameObject is the sender; the listener casts it to GameObject to place the
            // reward effect and persists the claim.
            GoldenBoxButton.onClick.AddListener(() =>
            {
                GoldenBoxButton.transform.parent.gameObject.SetActive(false);
                GoldenBoxOpen.SetActive(true);

                GameEntry.Sound.PlaySound(Constant.Sound.ButtonTap);
                var eventArg = ReferencePool.Acquire<SceneItemEvent>();
                eventArg.EventType =SceneItemEvent.SceneItemEventType.GetReward;
                var reward = GameEntry.DataTable.GetDataTable<DRTreasure>()
                    .GetDataRow(p => p.SceneId == mScene.Id && p.TreasureType == TreasureType.Golden);
            
         
                eventArg.EventData = new ObjectPair(mScene.Id, reward);
                GameEntry.Event.Fire( GoldenBoxButton.gameObject, eventArg);



            });
        
            // Same flow for the silver box; only the TreasureType filter differs.
            SilverBoxButton.onClick.AddListener(() =>
            {
                SilverBoxButton.transform.parent.gameObject.SetActive(false);
                SilverBoxOpen.SetActive(true);

                GameEntry.Sound.PlaySound(Constant.Sound.ButtonTap);
                var eventArg = ReferencePool.Acquire<SceneItemEvent>();
                eventArg.EventType =SceneItemEvent.SceneItemEventType.GetReward;
                var reward = GameEntry.DataTable.GetDataTable<DRTreasure>()
                    .GetDataRow(p => p.SceneId == mScene.Id  && p.TreasureType == TreasureType.Silver);
         
                eventArg.EventData = new ObjectPair(mScene.Id, reward);
                GameEntry.Event.Fire( SilverBoxButton.gameObject, eventArg);




            });
        
            // Same flow for the copper box.
            CopperBoxButton.onClick.AddListener(() =>
            {
                CopperBoxButton.transform.parent.gameObject.SetActive(false);
                CopperBoxOpen.SetActive(true);

                GameEntry.Sound.PlaySound(Constant.Sound.ButtonTap);
                var eventArg = ReferencePool.Acquire<SceneItemEvent>();
                eventArg.EventType =SceneItemEvent.SceneItemEventType.GetReward;
                var reward = GameEntry.DataTable.GetDataTable<DRTreasure>()
                    .GetDataRow(p => p.SceneId == mScene.Id && p.TreasureType == TreasureType.Copper);
           
                eventArg.EventData = new ObjectPair(mScene.Id, reward);
                GameEntry.Event.Fire( CopperBoxButton.gameObject, eventArg);





            });
        
        }


        /// <summary>
        /// Counts this scene's DRDrink rows whose workstation is unlocked and stops at the first
        /// locked one, so the result is the length of the unlocked run at the start of the row
        /// order. Example: unlocked, unlocked, locked, unlocked gives 2.
        /// </summary>
        private int UnlockWorkStationCount()
        {
            var drinks = GameEntry.DataTable.GetDataTable<DRDrink>().GetDataRows(p=> p.SceneId ==mScene.Id);
            var result = 0;
            foreach (var drink in drinks)
            {
                if (GameEntry.PersistentData.WorkStationIsUnlock(drink.Id))
                {
                    result += 1;
                
                
                }
                else
                {
                    break;
                }
            }

            return result;



        }
    
        /// <summary>
        /// Draws the unlocked layout. With init true it reads stars, workstations and box claims
        /// from persisted data. With init false, used right after an unlock click, it writes fixed
        /// starting texts and disables every box.
        /// </summary>
        private void SetupUnlockMode(bool init)
        {
        
            PanelMenu.SetActive(true);

            var cur = GameEntry.PersistentData.GetCurrentLevel();
            // The current scene's name gets a highlight color; every other unlocked card is white.
            if (cur == mScene.Id)
            {
                ColorUtility.TryParseHtmlString("#36CE85",out var color);
                SceneNameText.color = color;
            }
            else
            {
                SceneNameText.color = Color.white;

            }
                    if (init)
                    {
                        // Star tiers decide which boxes are offered: 23 or more stars offers all
                        // three, 15 or more silver and copper, 7 or more copper only, and fewer
                        // none. Example: 16 stars disables golden and sets silver and copper from
                        // their claim records.
                        var starCount = Global.StarCount(mScene.Id);
                        UnlockWSCountText.text = $"{UnlockWorkStationCount()}/6";
                        StarCountText.text = $"{starCount}/23";
                        if (starCount >= 23)
                        {

                            // For each offered box, unclaimed means interactable, rotation tween
                            // playing and closed box visible; claimed means not interactable, open
                            // box visible and closed box hidden.
                            var gotBox = GameEntry.PersistentData.GotBoxReward((int)TreasureType.Golden, mScene.Id);
                            GoldenBoxButton.interactable = !gotBox;
                            if (!gotBox)
                            {
                                // Finds the button's DOTweenAnimation with the matching id and
                                // plays tweens by that id; each box tier uses its own id.
                                var rotate = GoldenBoxButton.gameObject.GetComponents<DOTweenAnimation>().FirstOrDefault(p => p.id == "Treasure_RotateL3");
                                rotate.DOPlayById("Treasure_RotateL3");
                            }

                            
                            GoldenBoxOpen.SetActive(gotBox);
                            GoldenBoxButton.transform.parent.gameObject.SetActive(!gotBox);

                            gotBox = GameEntry.PersistentData.GotBoxReward((int)TreasureType.Silver, mScene.Id);
                            if (!gotBox)
                            {
                                var rotate = SilverBoxButton.gameObject.GetComponents<DOTweenAnimation>().FirstOrDefault(p => p.id == "Treasure_RotateL2");
                                rotate.DOPlayById("Treasure_RotateL2");
                            }
                            SilverBoxButton.interactable = !gotBox;
                            SilverBoxOpen.SetActive(gotBox);
                            SilverBoxButton.transform.parent.gameObject.SetActive(!gotBox);

                            gotBox = GameEntry.PersistentData.GotBoxReward((int)TreasureType.Copper, mScene.Id);
                            if (!gotBox)
                            {
                                var rotate = CopperBoxButton.gameObject.GetComponents<DOTweenAnimation>().FirstOrDefault(p => p.id == "Treasure_RotateL");
                                rotate.DOPlayById("Treasure_RotateL");
                            }
                            CopperBoxButton.interactable = !gotBox;
                            CopperBoxOpen.SetActive(gotBox);
                            CopperBoxButton.transform.parent.gameObject.SetActive(!gotBox);

                        }
                        else if (starCount >= 15)
                        {
                            // The golden box is not offered below 23 stars.
                            GoldenBoxButton.interactable = false;
                            GoldenBoxOpen.SetActive(false);
                            var gotBox = GameEntry.PersistentData.GotBoxReward((int)TreasureType.Silver, mScene.Id);
                            if (!gotBox)
                            {
                                var rotate = SilverBoxButton.gameObject.GetComponents<DOTweenAnimation>().FirstOrDefault(p => p.id == "Treasure_RotateL2");
                                rotate.DOPlayById("Treasure_RotateL2");
                            }
                            SilverBoxButton.interactable = !gotBox;
                            SilverBoxOpen.SetActive(gotBox);
                 
                            SilverBoxButton.transform.parent.gameObject.SetActive(!gotBox);

                            gotBox = GameEntry.PersistentData.GotBoxReward((int)TreasureType.Copper, mScene.Id);
                            if (!gotBox)
                            {
                                var rotate = CopperBoxButton.gameObject.GetComponents<DOTweenAnimation>().FirstOrDefault(p => p.id == "Treasure_RotateL");
                                rotate.DOPlayById("Treasure_RotateL");
                            }
                            
                            CopperBoxButton.interactable = !gotBox;
                            CopperBoxOpen.SetActive(gotBox);
                            CopperBoxButton.transform.parent.gameObject.SetActive(!gotBox);
                        }
                        else if (starCount >= 7)
                        {
                            // Below 15 stars only the copper box can be claimed.
                            GoldenBoxButton.interactable = false;
                            GoldenBoxOpen.SetActive(false);
                            SilverBoxButton.interactable = false;
                            SilverBoxOpen.SetActive(false);
                            var gotBox = GameEntry.PersistentData.GotBoxReward((int)TreasureType.Copper, mScene.Id);
                            if (!gotBox)
                            {
                                var rotate = CopperBoxButton.gameObject.GetComponents<DOTweenAnimation>().FirstOrDefault(p => p.id == "Treasure_RotateL");
                                rotate.DOPlayById("Treasure_RotateL");
                            }
                            
                            CopperBoxButton.interactable = !gotBox;
                            CopperBoxOpen.SetActive(gotBox);
                            CopperBoxButton.transform.parent.gameObject.SetActive(!gotBox);
                        }
                        else
                        {
                            // Below 7 stars the buttons are only made non-interactable; the
                            // visibility of closed and open boxes is not changed here.
                            CopperBoxButton.interactable = false;
                            SilverBoxButton.interactable = false;
                            GoldenBoxButton.interactable = false;
                        }     
                    }
                    else
                    {
                        // After an unlock the card shows these fixed texts instead of counting,
                        // and no box is offered until the next SetData.
                        UnlockWSCountText.text = "1/6";
                        StarCountText.text = $"1/23";
                        CopperBoxButton.interactable = false;
                        CopperBoxOpen.SetActive(false);
                        
                        SilverBoxButton.interactable = false;
                        SilverBoxOpen.SetActive(false);
                        GoldenBoxButton.interactable = false;
                        GoldenBoxOpen.SetActive(false);
                    }
        }

        /// <summary>
        /// With true, the card is enabled only when the persisted lock state for mScene.Id is
        /// unlocked; with false it is disabled. mScene must already be set by SetData.
        /// </summary>
        public void SetItemButtonClickable(bool clickable)
        {
            if (clickable)
            {
                ItemButton.interactable =  !GameEntry.PersistentData.GetLevelLockState(mScene.Id, true);
            }
            else
            {
                ItemButton.interactable = clickable;
            
            }
        }
        void Start()
        {
        
 
            // For a card created by the form, Start runs after the SetData call made right after
            // instantiation, and each handler reads mScene when clicked, not when added.
            ItemButton.onClick.RemoveAllListeners();


            ItemButton.onClick.AddListener(() =>
            {
                GameEntry.Sound.PlaySound(Constant.Sound.ButtonTap);
            
                // Clicks before SetData are ignored, and a locked card's click only plays the
                // sound; an unlocked card fires SwitchScene with the bare scene id as data.
                if (mScene != null)
                {
                    if (!GameEntry.PersistentData.GetLevelLockState(mScene.Id, true) )
                    {

                        var eventArg = ReferencePool.Acquire<SceneItemEvent>();
                        eventArg.EventType = SceneItemEvent.SceneItemEventType.SwitchScene;
                        eventArg.EventData = mScene.Id;
                        GameEntry.Event.Fire(this, eventArg);   
                    
                    
                    }
                }

            
            });

        
        
            {

                // Coin unlock checks coins against Price at click time. If there are enough, it
                // fires UnlockByCoins carrying (scene id, price) for the listener to deduct and
                // persist. It then enables the card, plays the lock panel's "Panel_Unlock" tween
                // and redraws as unlocked; otherwise it opens the not-enough-coins tip.
                Button button = CoinUnlockCont.GetComponentInChildren<Button>();


                button.onClick.RemoveAllListeners();

                button.onClick.AddListener(() =>
                {
                    GameEntry.Sound.PlaySound(Constant.Sound.ButtonTap);
                    var count = GameEntry.PersistentData.GetCoinCount();

                    if (count >= mScene.Price)
                    {

                        var eventArg = ReferencePool.Acquire<SceneItemEvent>();
                        eventArg.EventType = SceneItemEvent.SceneItemEventType.UnlockByCoins;
                        eventArg.EventData = new ObjectPair(mScene.Id, mScene.Price);
                        GameEntry.Event.Fire(this, eventArg);
      
                        ItemButton.interactable = true;
                        var animate = RightLockPanel.GetComponent<DOTweenAnimation>();
                        animate.DOPlayById("Panel_Unlock");
                        SetupUnlockMode(false);

                    }
                    else
                    {
                        GameEntry.UI.OpenUIForm(UIFormId.TipMessageForm,"Tips_NotEnoughCoins");
                    
                    }
                });


            }

        
        
        
            {

                // Diamond unlock follows the coin flow, with the cost from UnlockDiamondCount()
                // carried as the pair's second value.
                Button button = DiamondUnlockCont.GetComponentInChildren<Button>();


                button.onClick.RemoveAllListeners();

                button.onClick.AddListener(() =>
                {
                
                    GameEntry.Sound.PlaySound(Constant.Sound.ButtonTap);
                    int count = GameEntry.PersistentData.GetDiamondCount();
                    var unlockValue = mScene.UnlockDiamondCount();
                    if (count >= unlockValue)
                    {

                        var eventArg = ReferencePool.Acquire<SceneItemEvent>();
                        eventArg.EventType = SceneItemEvent.SceneItemEventType.UnlockByDiamond;
                        eventArg.EventData = new ObjectPair(mScene.Id, unlockValue);
                        GameEntry.Event.Fire(this, eventArg);
      
                        ItemButton.interactable = true;
                        var animate = RightLockPanel.GetComponent<DOTweenAnimation>();
                        animate.DOPlayById("Panel_Unlock");

                    
                        SetupUnlockMode(false);
                    }
                    else
                    {
                        GameEntry.UI.OpenUIForm(UIFormId.TipMessageForm,"Tips_NotEnoughDiamonds");
                    
                    }
                
                
                });


            }
        
        
        
            {

                // Once the watched count has reached AdUnlockTimes the click does nothing more;
                // otherwise it requests a reward video with this card as the IAdSource, and
                // progress continues in AdEvent.
                var button = AdUnlockCont.GetComponentInChildren<Button>();


                button.onClick.RemoveAllListeners();

                button.onClick.AddListener(() =>
                {
                    GameEntry.Sound.PlaySound(Constant.Sound.ButtonTap);

                    var current = GameEntry.PersistentData.GetWatchUnlockAdCount(mScene.Id);
                    if (current >= mScene.AdUnlockTimes )
                    {

                        return;
                    } 
                    else
                    {
                        var sdkManager = Global.SDKManager.GetComponent<HBSDKManager>();
                        sdkManager.ShowRewardVideo(this,AdType.UnlockScene);    
                
                    }
                });
    
            }

        
        
        }

    
        private void Update()
        {
      
        }

        void ClearDynamicGameObjects()
        {
        
        }
   
        void OnDestroy()
        {
        
        
        
            if (gameObject.activeSelf)
            {
                ClearDynamicGameObjects();
            }

        }

        /// <summary>
        /// Acts only for a played UnlockScene video: it adds one to the persisted watch count,
        /// updates the label and sends a RewardAd analytics event tagged with source and player
        /// level. Reaching AdUnlockTimes fires UnlockByAd with cost 0 and redraws as unlocked.
        /// Example: with 3 required, 2 watched gives "3/3", saves 3 and unlocks; 1 watched gives
        /// "2/3" only.
        /// </summary>
        public void AdEvent(bool played, AdType adType)
        {
            if(played && adType == AdType.UnlockScene)
            {
                var current = GameEntry.PersistentData.GetWatchUnlockAdCount(mScene.Id);

                Text buttonText = AdUnlockCont.GetComponentInChildren<Text>();
            

                buttonText.text = $"{current+1}/{mScene.AdUnlockTimes}";
            
                GameEntry.PersistentData.SetWatchUnlockAdCount(current+1,mScene.Id)  ;
            
                var sdkManager = Global.SDKManager.GetComponent<HBSDKManager>();

                sdkManager.RAdSource.source = "sceneUnlock";
                sdkManager.RAdSource.level = GameEntry.PersistentData.GetPlayerLevel();
                sdkManager.SendEvent(SDKStatisticsEventType.RewardAd);
                if (current+1 >= mScene.AdUnlockTimes)
                {

                    var eventArg = ReferencePool.Acquire<SceneItemEvent>();
                    eventArg.EventType = SceneItemEvent.SceneItemEventType.UnlockByAd;
                    eventArg.EventData = new ObjectPair(mScene.Id,0);
                    GameEntry.Event.Fire(this, eventArg);
   
                    ItemButton.interactable = true;
                    var animate = RightLockPanel.GetComponent<DOTweenAnimation>();
                    animate.DOPlayById("Panel_Unlock");

                
                    SetupUnlockMode(false);

                }
            

            }
        }
    }
}
