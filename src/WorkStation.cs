/*
 * Runs one drink work station in a Unity scene. It shows a locked, unlockable or unlocked state
 * from persisted data, and it lets the player buy drink levels with coins. It also runs the fill
 * cycle for bottles that arrive on its own conveyor. Customers passed to StartNext wait in
 * personList; while the list is non-empty, Update starts NextBottle, which waits for
 * OnBottleInPlace to supply _bottle, then prepares it in FillBottle and lets Update start
 * StartFillCo. When the bottle's BurgerDoneEvent arrives, OnBottleFilled empties the fluid column
 * and NotifyChangeCo finishes the bottle, and BurgerOut then drops the served customer and
 * releases the bottle.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using System;
using System.Linq;
using GameFramework.Event;
using GameFramework.Resource;
using GameFramework;

namespace SynoMex
{
    /// <summary>
    /// The serialized fields are wired in the scene. DrinkId picks the DRDrink row, the persisted
    /// level and unlock keys, and the conveyor direction.
    /// </summary>
    public class WorkStation : MonoBehaviour
    {
        #region Unity 组件

        [SerializeField ]
        private GameObject PartLeft;

        [SerializeField]
        private Text CurPriceText;

        [SerializeField]
        public LineConveyor Conveyor;

        [SerializeField]
        public Button LevelUpButton;

        /// <summary>
        /// Key into the drink data table and PersistentData. Its parity also sets the conveyor
        /// direction in Reset.
        /// </summary>
        [SerializeField]
        private int DrinkId;

        // UI
        [SerializeField]
        private GameObject LockedPanel;

        [SerializeField]
        private GameObject UnlockedPanel;

        [SerializeField]
        private GameObject UnlockPanel;

        [SerializeField]
        public Button UnlockButton;

        [SerializeField]
        private Image LevelSlider;

        [SerializeField ]
        private Text LevelText;

        [SerializeField]
        private Text CostText;

        [SerializeField]
        private GameObject UpgradeNoCoinPanel;

        [SerializeField]
        private GameObject LevelMaxPanel;

        [SerializeField]
        private GameObject UpgradePanel;

        [SerializeField]
        private Text NoCoinCostText;

        /// <summary>
        /// Indexed by the position of the highest reached bottle material in SetupStar, so it needs
        /// one sprite per entry in Drink.GetBottleMaterials().
        /// </summary>
        [SerializeField]
        private Sprite[] BurgerStarEnableImages;

        [SerializeField]
        private Image ImgStar;

        [SerializeField]
        private Text UnlockLevelText;

        [SerializeField]
        private GameObject ColorPart1;

        [SerializeField]
        private GameObject ColorPart2;

        [SerializeField]
        private GameObject ColorPart3;

        [SerializeField]
        public Button ManualButton;

        [SerializeField]
        private GameObject LeakPort;

        [SerializeField]
        private GameObject ImgDrinkMake;

        [SerializeField]
        private GameObject UnlockPlate;

        [SerializeField]
        private GameObject MachineTop;

        [SerializeField]
        private GameObject MachinePole;

        [SerializeField]
        private GameObject MachineLightDown;

        [SerializeField]
        private GameObject PipeCorner;

        [SerializeField]
        private GameObject Fluid;
        #endregion

        /// <summary>
        /// The bottle currently at this station. It is set only by OnBottleInPlace for this
        /// station's conveyor and cleared by BurgerOut and Reset.
        /// </summary>
        private Bottle _bottle;
        /// <summary>
        /// Queue of (customer index, person) pairs. The head is the customer being served;
        /// StartNext decides where new entries go and BurgerOut removes them.
        /// </summary>
        private List<Pair<int, Person>> personList;

        /// <summary>
        /// True from the first step of NextBottle until BurgerOut. Update uses it to choose between
        /// starting a new cycle and filling the current bottle.
        /// </summary>
        private bool burgerMaking;

        private Coroutine speedCo;
        private DRDrink Drink;
        /// <summary>
        /// Stops Update from restarting the fill while the fluid column animates. It is cleared in
        /// OnBottleFilled.
        /// </summary>
        private bool filling;
        private Coroutine fillCo;
        private Coroutine notifyCo;

        /// <summary>
        /// Counts items served to an index-3 non-boss head. BurgerOut compares it with the VIP
        /// target count.
        /// </summary>
        private int vipBurgerCntFlag;
        private bool playingHurry;

        /// <summary>
        /// When non-zero, this value replaces VipInnerBurgerCnt as the count at which BurgerOut
        /// releases an index-3 customer.
        /// </summary>
        private int VipLevelupBurgerCnt;
        private int VipInnerBurgerCnt;

        #region 特效组件

        [SerializeField]
        private GameObject FunelPort;

        private ParticleSystem _pLevelUp;

        #endregion

        // Use this for initialization
        private void Start()
        {
            // The effect loads asynchronously, so _pLevelUp stays null until this callback runs,
            // and the click handler checks for that.
            GameEntry.Resource.LoadAsset(AssetUtility.GetEffectAssets("P_LevelUp"), typeof(GameObject), new LoadAssetCallbacks(
                (assetName, asset, duration, userData) =>
                {
                    GameObject effectTemplate = asset as GameObject;
                    GameObject levelUpEffect = GameObject.Instantiate(effectTemplate);
                    _pLevelUp = levelUpEffect.GetComponent<ParticleSystem>();
                    // Parented to the level-up button with zero offset and unit scale so the
                    // particles play on the button.
                    _pLevelUp.transform.parent = LevelUpButton.transform;
                    _pLevelUp.transform.localPosition = Vector3.zero;
                    _pLevelUp.transform.localScale = Vector3.one;
                }));

            // Clears listeners added in code before this one is added, so the handler is
            // registered once.
            LevelUpButton.onClick.RemoveAllListeners();
            LevelUpButton.onClick.AddListener(() =>
            {
                SoundExtension.PlaySound(GameEntry.Sound, (int)SoundDefine.UI_Multiclick);
                // Replays the particle effect, once loaded, only when it is emitting or fully
                // stopped.
                if (_pLevelUp != null && (_pLevelUp.isEmitting || _pLevelUp.isStopped))
                {
                    _pLevelUp.Play();
                }

                
                if (!GuideInstance.Instance.HasPassGuide(GuideStepEnum.DrinkLevelUp))
                {
                    GuideInstance.Instance.PassGuide(GuideStepEnum.DrinkLevelUp);
                }

                // The cost for level N sits at UpgradeCost[N - 1]; for example, level 3 pays
                // UpgradeCost[2] to reach level 4.
                var curSavedCoinCount = GameEntry.PersistentData.GetCoinCount();
                int curSavedLevel = GameEntry.PersistentData.GetDrinkLevel(DrinkId);
                BigInteger curDrinkUpgradeCost = Drink.UpgradeCost[curSavedLevel - 1];
                bool gotNewStar = false;

                // With too few coins the click only plays the sound, the effect and the guide
                // step.
                if (curSavedCoinCount >= curDrinkUpgradeCost)
                {
                    DOTweenAnimation levelTween = LevelText.GetComponent<DOTweenAnimation>();
                    levelTween.DORestartById("LevelUp");
                    GameEntry.PersistentData.SetCoinCount(curSavedCoinCount - curDrinkUpgradeCost);

                    // A star is gained when any bottle material's Level equals the new level. For
                    // example, with materials at levels 1, 5 and 10, going from level 4 to 5 gives
                    // a star. This check uses the value before it is clamped below.
                    int lv = curSavedLevel + 1;
                    var bottleMats = Drink.GetBottleMaterials();
                    foreach (var mat in bottleMats)
                    {
                        if (mat.Level == lv)
                        {
                            gotNewStar = true;
                        }
                    }

                    // Clamps the saved level so it never exceeds Drink.MaxLevel.
                    if (lv >= Drink.MaxLevel)
                    {
                        lv = Drink.MaxLevel;
                    }

                    GameEntry.PersistentData.SetDrinkLevel(Drink.Id, lv);

                    // The price text is rebuilt after the new level has been saved.
                    CurPriceText.text = Drink.OrgDrinkPrice().CustomString();

                    if (gotNewStar)
                    {
                        SoundExtension.PlaySound(GameEntry.Sound, (int)SoundDefine.UI_AwardStar);
                        // Only a bottle that is not yet full is set up again; a full one keeps its
                        // current look.
                        if(_bottle != null && !_bottle.IsFull) {
                            _bottle.SetupBottle(false);
                        }
                        Conveyor.UpdateBottles();

                        // Events come from ReferencePool and are handed to the event manager by
                        // Fire.
                        var evt = ReferencePool.Acquire<CommonEvent>();
                        evt.EventType = CommonEventType.GotNewStar;
                        GameEntry.Event.Fire(this, evt);
                        SetupStar();
                        DOTweenAnimation animation = ImgStar.GetComponent<DOTweenAnimation>();
                        animation.DORestartById("StarAdd");
                    }

                    // FluidWidth reads the level just saved, so the fluid stream widens with each
                    // level.
                    FluidWidth();

                    var evt2 = ReferencePool.Acquire<CommonEvent>();
                    evt2.EventType = CommonEventType.CoinsSpent;
                    GameEntry.Event.Fire(this, evt2);

                    // Refreshes the level text, cost, slider and button state for the new level
                    // and coin count.
                    SetupLevelPanel();
                }
            });
            // UnlockButton is optional, so the unlock wiring is skipped when it is not assigned.
            if (UnlockButton != null)
            {
                UnlockPanel.GetComponentInChildren<Text>().text = LocalizeFormatHelper.GetLocalizedString("WorkTable_Open");

                UnlockButton.onClick.RemoveAllListeners();
                UnlockButton.onClick.AddListener(() =>
                {
                    // The unlock rule lives in PersistentData; a click that fails it does nothing,
                    // not even play a sound.
                    bool canUnlock = CanUnlock();

                    if(canUnlock)
                    {
                        SoundExtension.PlaySound(GameEntry.Sound, (int)SoundDefine.UI_Multiclick);

                        if (!GuideInstance.Instance.HasPassGuide(GuideStepEnum.WorkStationOpen))
                        {
                            GuideInstance.Instance.PassGuide(GuideStepEnum.WorkStationOpen);
                        }
                        GameEntry.PersistentData.UnlockWorkStation(DrinkId);

                        // The panels, level and star are refreshed in the MachineTop tween's
                        // completion callback, not straight after the unlock is saved. The
                        // board-out animation is played next.
                        if(UnlockPlate != null)
                        {
                            DOTweenAnimation animation = UnlockPlate.GetComponent<DOTweenAnimation>();
                            DOTweenAnimation upTween = MachineTop.GetComponent<DOTweenAnimation>();
                            upTween.onComplete.AddListener(()=> {
                                UpdateEnableStatus();
                                SetupLevelPanel();
                                SetupStar();
                            });                            
                            animation.DOPlayById("Board_Out");
                        }
                    }
                });
            }

            ManualButton.onClick.RemoveAllListeners();
            ManualButton.onClick.AddListener(() =>
            {
                SoundExtension.PlaySound(GameEntry.Sound, (int)SoundDefine.UI_Multiclick);
                if (!GuideInstance.Instance.HasPassGuide(GuideStepEnum.ClickSpeedUp))
                {
                    GuideInstance.Instance.PassGuide(GuideStepEnum.ClickSpeedUp);
                }
                // A repeated click rewinds the visuals and stops the running coroutine, so the new
                // 3.5 second window starts from this click.
                if(speedCo != null)
                {
                    RewindSpeedupAnimation();
                    StopCoroutine(speedCo);
                }
                speedCo = StartCoroutine(SpeedUpCo());
            });
        }

        /// <summary>
        /// Speeds up the current bottle, if any, and the conveyor for 3.5 seconds, then restores
        /// normal speed and the resting visuals.
        /// </summary>
        IEnumerator SpeedUpCo()
        {
            SpeedupAnimation();

            if(_bottle != null)
            {
                _bottle.SpeedUp();
            }
            Conveyor.SpeedUp();

            yield return new WaitForSeconds(3.5f);

            if(_bottle != null)
            {
                _bottle.SpeedNormal();
            }
            Conveyor.SpeedNormal();

            RewindSpeedupAnimation();
        }

        void SpeedupAnimation()
        {
            // Setting the pole's y scale to -1 flips it vertically as the active look;
            // RewindSpeedupAnimation sets it back to 1.
            Vector3 ls = MachinePole.transform.localScale;
            ls.y = -1;
            MachinePole.transform.localScale = ls;
            MachineLightDown.SetActive(true);
            DOTweenAnimation animation = PipeCorner.GetComponent<DOTweenAnimation>();
            animation.DORestartById("Active");
        }

        void RewindSpeedupAnimation()
        {
            Vector3 ls = MachinePole.transform.localScale;
            ls.y = 1;
            MachinePole.transform.localScale = ls;
            MachineLightDown.SetActive(false);
            DOTweenAnimation animation = PipeCorner.GetComponent<DOTweenAnimation>();
            // Pausing and then rewinding returns the pipe tween to its starting state.
            animation.DOPause();
            animation.DORewind();
        }

        /// <summary>
        /// Reset runs before WorkStationReady is fired, so listeners see a station already set up
        /// for its drink. The two subscriptions are undone in OnDisable.
        /// </summary>
        private void OnEnable()
        {
            Reset();
            var evt = ReferencePool.Acquire<BackgroundCommonEvent>();
            evt.EventType = BackEventType.WorkStationReady;
            GameEntry.Event.Fire(this, evt);
            // BurgerDoneEvent is handled as this station's bottle being filled.
            GameEntry.Event.Subscribe(BottleInPlaceEvent.EventId, OnBottleInPlace);
            GameEntry.Event.Subscribe(BurgerDoneEvent.EventId, OnBottleFilled);
        }

        private void OnDisable()
        {
            GameEntry.Event.Unsubscribe(BottleInPlaceEvent.EventId, OnBottleInPlace);
            GameEntry.Event.Unsubscribe(BurgerDoneEvent.EventId, OnBottleFilled);

            // Rewinds every child tween so the next enable starts from the initial poses.
            var tweens = GetComponentsInChildren<DOTweenAnimation>();
            foreach (var tweener in tweens)
            {
                tweener.DORewind();
            }
            // Hides the bottle entity only while the entity manager still has it.
            if(_bottle != null && GameEntry.Entity.HasEntity(_bottle.Id))
            {
                GameEntry.Entity.HideEntity(_bottle.Id);
            }
            if(fillCo != null) {
                StopCoroutine(fillCo);
            }
            if(notifyCo != null) {
                StopCoroutine(notifyCo);
            }
        }

        /// <summary>
        /// Clears all cycle state and rebuilds the station from its drink row: colours, fluid size,
        /// price, conveyor direction, panels and star. personList is replaced, so any queued
        /// customers are dropped.
        /// </summary>
        public void Reset()
        {
            _bottle = null;
            notifyCo = null;

            vipBurgerCntFlag = 0;

            playingHurry = false;

            burgerMaking = false;


            filling = false;
            fillCo = null;
            personList = new List<Pair<int, Person>>(20);

            Conveyor.DrinkId = DrinkId;
            Drink = GameEntry.DataTable.GetDataTable<DRDrink>().GetDataRow(DrinkId);

            Color c = Drink.GetColor();
            ColorPart1.GetComponent<SpriteRenderer>().color = c;
            ColorPart2.GetComponent<SpriteRenderer>().color = c;
            ColorPart3.GetComponent<SpriteRenderer>().color = c;

            SpriteRenderer sr = Fluid.GetComponent<SpriteRenderer>();
            sr.color = c;

            Vector2 sz = sr.size;
            // The fluid starts with no height and the minimum width; FluidWidth then widens it by
            // level.
            sz.x = 0.07f;
            sz.y = 0;
            sr.size = sz;
            FluidWidth();

            CurPriceText.text = Drink.OrgDrinkPrice().CustomString();

            // Even ids run right to left and odd ids left to right; for example, DrinkId 4 gives
            // RightToLeft.
            if (DrinkId % 2 == 0)
            {
                Conveyor.Direction = ConveyorDirection.RightToLeft;

            }
            else
            {
                Conveyor.Direction = ConveyorDirection.LeftToRight;
            }
            // The conveyor targets the station's horizontal center from GetCenter.
            Conveyor.SetTargetPosX(GetCenter().x);
            UpdateEnableStatus();
            SetupLevelPanel();
            SetupStar();

            // For an unlocked station the intro tweens are not played. Each object is moved
            // straight to its tween's end position so the machine appears already in place.
            if (IsUnlocked())
            {
                DOTween.Kill(UnlockedPanel, false);
                UnlockedPanel.transform.localScale = Vector3.one;

                if (MachineTop != null)
                {
                    MachineTop.gameObject.SetActive(true);
                    DOTweenAnimation animation = MachineTop.GetComponent<DOTweenAnimation>();
                    if (MachineTop != null)
                    {
                        // Reads the tween's public endValue field through reflection and casts it
                        // to Vector3. The field must exist and hold a Vector3 for this to succeed.
                        System.Type type = animation.tween.GetType();
                        System.Reflection.FieldInfo field = type.GetField("endValue");
                        object v = field.GetValue(animation.tween);

                        MachineTop.transform.localPosition = (Vector3)v;
                    }
                    // The Machine_Export object under MachineTop's parent gets the same jump to
                    // its end position.
                    DOTweenAnimation peakAnimation = GameObjectUtility.FindGameObject<DOTweenAnimation>(MachineTop.transform.parent.gameObject, "Machine_Export");
                    if (peakAnimation != null)
                    {
                        System.Type type = peakAnimation.tween.GetType();
                        System.Reflection.FieldInfo field = type.GetField("endValue");
                        object v = field.GetValue(peakAnimation.tween);

                        peakAnimation.transform.localPosition = (Vector3)v;
                    }

                }

                if (Conveyor != null)
                {
                    Conveyor.gameObject.SetActive(true);
                    DOTweenAnimation animation = Conveyor.GetComponent<DOTweenAnimation>();
                    if (animation != null)
                    {
                        System.Type type = animation.tween.GetType();
                        System.Reflection.FieldInfo field = type.GetField("endValue");
                        object v = field.GetValue(animation.tween);

                        Conveyor.transform.localPosition = (Vector3)v;
                    }
                }
            }
        }

        /// <summary>
        /// Scans the materials from last to first and takes the first one whose Level is at most
        /// the saved level. With materials at 1, 5 and 10 and level 7 this gives index 1; if none
        /// match, index 0 is used.
        /// </summary>
        public void SetupStar()
        {
            int lv = GameEntry.PersistentData.GetDrinkLevel(DrinkId);
            int idx = 0;
            var bottleMats = Drink.GetBottleMaterials();
            for (int i = bottleMats.Count - 1; i >= 0; --i)
            {
                if (bottleMats[i].Level <= lv)
                {
                    idx = i;
                    break;
                }
            }
            ImgStar.sprite = BurgerStarEnableImages[idx];
        }

        /// <summary>
        /// Does nothing when UnlockPanel is not assigned. A locked station shows its unlock button
        /// only once the player level reaches the drink's PlayerLevel.
        /// </summary>
        public void UpdateEnableStatus()
        {
            if (UnlockPanel != null)
            {

                bool enable = IsUnlocked();
                UnlockedPanel.SetActive(enable);
                LockedPanel.SetActive(!enable);
                if (!enable)
                {
                    var lv = GameEntry.PersistentData.GetPlayerLevel();
                    UnlockPanel.SetActive(lv >= Drink.PlayerLevel);

                    string lockedFormat = LocalizeFormatHelper.GetLocalizedString("WorkTable_Locked");
                    UnlockLevelText.text = LocalizeFormatHelper.FormatValue(lockedFormat, Drink.PlayerLevel);
                }

            }
        }

        /// <summary>
        /// The no-coin panel shows while the cost is above the coins held. The button state changes
        /// only below MaxLevel; SetupLevelPanel disables it at max after this call.
        /// </summary>
        public void UpdateLevelUpBoard()
        {
            BigInteger curSavedCoinCount = GameEntry.PersistentData.GetCoinCount();
            int curSavedLevel = GameEntry.PersistentData.GetDrinkLevel(DrinkId);
            BigInteger curDrinkUpgradeCost = Drink.UpgradeCost[curSavedLevel - 1];
            UpgradeNoCoinPanel.SetActive(curDrinkUpgradeCost > curSavedCoinCount);
            if (curSavedLevel < Drink.MaxLevel)
            {
                LevelUpButton.interactable = (curSavedCoinCount >= curDrinkUpgradeCost);
            }
        }

        /// <summary>
        /// Rebuilds the localized texts and the level label after a language switch.
        /// </summary>
        public void ChangeLanguage()
        {
            if (UnlockLevelText != null)
            {

                string lockedFormat = LocalizeFormatHelper.GetLocalizedString("WorkTable_Locked");
                UnlockLevelText.text = LocalizeFormatHelper.FormatValue(lockedFormat, Drink.PlayerLevel);
            }


            if (UnlockPanel != null)
            {
                UnlockPanel.GetComponentInChildren<Text>().text = LocalizeFormatHelper.GetLocalizedString("WorkTable_Open");
            }

            int level = GameEntry.PersistentData.GetDrinkLevel(DrinkId);
            LevelText.text = $"LV.{level}";

        }

        /// <summary>
        /// Below max, the slider shows progress between star levels. beginLevel is the last
        /// material with Level at most the current level, and nextLevel is the first one above it
        /// when materials are in ascending order. For example, with 1, 5 and 10 at level 7: begin
        /// 5, next 10, fill (7 - 5) / 5 = 0.4.
        /// </summary>
        public void SetupLevelPanel()
        {
            int level = GameEntry.PersistentData.GetDrinkLevel(DrinkId);
            LevelText.text = $"LV.{level}";
            // Uses the same level-minus-one index into UpgradeCost as the click handler.
            CostText.text = Drink.UpgradeCost[level - 1].CustomString();
            NoCoinCostText.text = CostText.text;
            UpdateLevelUpBoard();
            // At max the upgrade panel is swapped for the max panel, the button is disabled and
            // the slider is shown full.
            if (level >= Drink.MaxLevel)
            {
                LevelMaxPanel.SetActive(true);
                UpgradePanel.SetActive(false);
                LevelMaxPanel.GetComponentInChildren<Text>().text = LocalizeFormatHelper.GetLocalizedString("Level_Max");
                LevelUpButton.interactable = false;
                LevelSlider.fillAmount = 1;
            }
            else
            {
                LevelMaxPanel.SetActive(false);
                UpgradePanel.SetActive(true);
                LevelUpButton.interactable = true;
                //获取当前等级对应的 Level;
                List<DRDrinkLevelup> bottleMats = Drink.GetBottleMaterials();
                int beginLevel = 0;
                int nextLevel = 0;
                for (int i = bottleMats.Count - 1; i >= 0; i--)
                {
                    DRDrinkLevelup mat = bottleMats[i];
                    if (mat.Level > level)
                    {
                        nextLevel = mat.Level;
                    }
                }

                for (int i = 0; i < bottleMats.Count; i++)
                {
                    DRDrinkLevelup mat = bottleMats[i];
                    if (mat.Level <= level)
                    {
                        beginLevel = mat.Level;
                    }
                }

                int delta = nextLevel - beginLevel;
                int gotDelta = level - beginLevel;

                LevelSlider.fillAmount = gotDelta / (float)delta;
            }
        }

        public bool IsUnlocked()
        {
            return GameEntry.PersistentData.WorkStationIsUnlock(DrinkId);
        }

        public bool CanUnlock()
        {
            return GameEntry.PersistentData.WorkStationCanUnlock(DrinkId);
        }

        /// <summary>
        /// Sets the current bottle's CustomerIndex to -1 or 7 with equal chance.
        /// </summary>
        public void UpdateBottleIndex()
        {
            if (_bottle != null)
            {
                var rand = UnityEngine.Random.Range(0f, 1f);
                if (rand > 0.5f)
                {
                    _bottle.CustomerIndex = -1;
                }
                else
                {
                    _bottle.CustomerIndex = 7;
                }
            }
        }

        public void UpdateVipLevelupBurgerCnt(int cnt)
        {
            VipLevelupBurgerCnt = cnt;
        }

        /// <summary>
        /// The customer row's BurgerCount becomes the target for BurgerOut. Only the speed-up
        /// visuals run here; conveyor speed is left unchanged.
        /// </summary>
        public void VipShown(DRCustomer vip)
        {
            VipInnerBurgerCnt = vip.BurgerCount;
            SpeedupAnimation();
            DOTweenAnimation tween = FunelPort.GetComponents<DOTweenAnimation>().FirstOrDefault(p => p.id == "SuperDrink_Out");
            tween.DORestartById("SuperDrink_Out");
        }

        public void VipLeave()
        {
            RewindSpeedupAnimation();
            DOTweenAnimation tween = FunelPort.GetComponents<DOTweenAnimation>().FirstOrDefault(p => p.id == "SuperDrink_In");
            tween.DORestartById("SuperDrink_In");
        }
        /// <summary>
        /// Prepares the current bottle for the customer at the head of personList. It requires a
        /// non-empty list and a non-null _bottle. Index 3 gives a golden bottle unless that person
        /// is a boss, in which case it is never golden. Other indexes roll against
        /// GoldenBurgerRatio; for example, ratio 0.1 and roll 0.05 give golden. Setting IsReady
        /// last lets Update start filling.
        /// </summary>
        void FillBottle()
        {
            bool golden = false;
            var pair = personList[0];
            int customerIndex = pair.First;
            if(customerIndex == 3) {
                if (!pair.Second.IsBoss())
                {
                    golden = true;
                }
            }
            else
            {
                float ratio = BurgerUtility.GoldenBurgerRatio();
                var roll = UnityEngine.Random.Range(0f, 1f);
                if (roll <= ratio)
                {
                    golden = true;
                }
            }
            
            _bottle.IsGolden = golden;

            _bottle.CustomerIndex = customerIndex;

            Customer cust = pair.Second as Customer;
            // A VIP customer changes the bottle's fill speed using its customer row.
            if (cust != null && cust.IsVip)
            {
                _bottle.UpdateFillSpeed(cust.DRCustomer);
            }

            _bottle.IsReady = true;
        }
        /// <summary>
        /// Level 1 returns the name unchanged; level 3 turns "Make" into "Make_3".
        /// </summary>
        string GetAnimationName(string name)
        {
            int gameLevel = GameEntry.PersistentData.GetCurrentLevel();
            if (gameLevel > 1)
            {
                return $"{name}_{gameLevel.ToString()}";
            }
            return name;
        }
        public void StartMakingAnimation(bool isHurry)
        {
            if (playingHurry && isHurry)
            {
                return;
            }
        }

        IEnumerator RewindHurry()
        {
            yield return new WaitForEndOfFrame();
        }
        IEnumerator RewindMakingAnimation()
        {
            yield return new WaitForEndOfFrame();
        }

        public void ChefIdleAnimation()
        {
        }

        /// <summary>
        /// Picks the rewind coroutine by playingHurry; each one waits until the end of the frame.
        /// </summary>
        public void StopMakingAnimation()
        {
            if (playingHurry)
            {
                StartCoroutine(RewindHurry());
            }
            else
            {
                StartCoroutine(RewindMakingAnimation());
            }
        }

        /// <summary>
        /// Index 3 goes to the front, or to second place while an item is being made, so the
        /// current head keeps its place. In a challenge, the entry is inserted at the count of
        /// non-boss entries; [non-boss, boss, non-boss] gives position 2. Otherwise it is appended.
        /// </summary>
        public void StartNext(int index, Person person)
        {
            if(index == 3) {
                if (burgerMaking)
                {
                    personList.Insert(1, new Pair<int, Person>(index, person));
                }
                else
                {
                    personList.Insert(0, new Pair<int, Person>(index, person));
                }
            }
            else if(Global.InChallenge){
                int insertIdx = 0;
                foreach(var pair in personList) {
                    if(!pair.Second.IsBoss()) {
                        insertIdx++;
                    }
                }
                personList.Insert(insertIdx, new Pair<int, Person>(index, person));
            }
            else
            {
                personList.Add(new Pair<int, Person>(index, person));
            }
        }


        /// <summary>
        /// Every station subscribes to this event, so only bottles from this station's own conveyor
        /// are taken.
        /// </summary>
        private void OnBottleInPlace(object sender, GameEventArgs args)
        {
            LineConveyor conveyor = sender as LineConveyor;
            if (conveyor == Conveyor)
            {
                BottleInPlaceEvent evt = args as BottleInPlaceEvent;
                _bottle = evt.Bottle;
            }
        }

        /// <summary>
        /// Matches by entity Id. It clears filling, empties the fluid column and plays the leak-out
        /// and drink-make tweens. Any pending notify is restarted, so only one is ever waiting.
        /// </summary>
        private void OnBottleFilled(object sender, GameEventArgs args)
        {
            Bottle bottle = sender as Bottle;
            if (bottle != null && _bottle != null && bottle.Id == _bottle.Id)
            {
                filling = false;
                SpriteRenderer sr = Fluid.GetComponent<SpriteRenderer>();
                Vector2 sz = sr.size;
                sz.y = 0;
                sr.size = sz;

                var leakTween = LeakPort.GetComponents<DOTweenAnimation>().FirstOrDefault(p => p.id == "Leak_Out");
                leakTween.DORestartById("Leak_Out");

                DOTweenAnimation tween = ImgDrinkMake.GetComponent<DOTweenAnimation>();
                tween.DORestartById("Drink_Make");

                if(notifyCo != null) {
                    StopCoroutine(notifyCo);
                }
                notifyCo = StartCoroutine(NotifyChangeCo());


            }
        }

        /// <summary>
        /// Width is interpolated from 0.07 to 0.15 by level / MaxLevel; for example, level 5 of 10
        /// gives 0.11.
        /// </summary>
        void FluidWidth()
        {
            float maxWidth = 0.15f;
            float minWidth = 0.07f;
            int level = GameEntry.PersistentData.GetDrinkLevel(DrinkId);
            float width = Mathf.Lerp(minWidth, maxWidth, level / (float)Drink.MaxLevel);

            SpriteRenderer sr = Fluid.GetComponent<SpriteRenderer>();
            Vector2 scale = sr.size;
            scale.x = width;
            sr.size = scale;
        }

        /// <summary>
        /// After 0.25 seconds the bottle switches to its finished state and WantQueueEvent is
        /// fired.
        /// </summary>
        IEnumerator NotifyChangeCo()
        {
            yield return new WaitForSeconds(0.25f);
            _bottle.ChangeToFinish();
            WantQueueEvent evt = ReferencePool.Acquire<WantQueueEvent>();
            GameEntry.Event.Fire(this, evt);


        }

        public Bottle GetFillingBottle()
        {
            return _bottle;
        }

        void OnDestroy()
        {
        }

        /// <summary>
        /// An index-3 non-boss head stays until vipBurgerCntFlag reaches VipLevelupBurgerCnt, or
        /// VipInnerBurgerCnt when that is 0. For example, 3 inner items and a level-up count of 0
        /// release it after the third. A boss with index 3 is not removed here. In normal play the
        /// head is always removed; in a challenge it is removed only once GotEnough is true.
        /// </summary>
        public void BurgerOut()
        {
            burgerMaking = false;
            var pair = personList[0];
            if(pair.First == 3) {
                if (!pair.Second.IsBoss())
                {
                    vipBurgerCntFlag++;
                    if (vipBurgerCntFlag == (VipLevelupBurgerCnt == 0 ? VipInnerBurgerCnt : VipLevelupBurgerCnt))
                    {
                        personList.RemoveAt(0);
                        vipBurgerCntFlag = 0;
                    }
                }
                else
                {
                }
            }
            else if(!Global.InChallenge)
            {
                personList.RemoveAt(0);
            }
            else if(personList.Count > 0 && personList[0].Second.GotEnough()) {
                personList.RemoveAt(0);
            }

            // Releasing the bottle and clearing _bottle makes the next NextBottle wait for a new
            // bottle to arrive.
            Conveyor.DequeueBottle(_bottle);
            _bottle = null;
        }

        /// <summary>
        /// burgerMaking is set on the first step, so Update does not start a second cycle. Each
        /// yield of an integer waits one frame: 5 frames with customers queued, 60 otherwise. The
        /// coroutine then waits for a bottle before calling FillBottle.
        /// </summary>
        IEnumerator NextBottle()
        {
            burgerMaking = true;
            int waitFrames = personList.Count > 0 ? 5 : 60;
            for(int i = 0; i < waitFrames; ++i) {
                yield return i;
            }

            while(_bottle == null) {
                yield return new WaitForEndOfFrame();
            }

            FillBottle();

            StopCoroutine(NextBottle());
        }

        /// <summary>
        /// Plays the leak-in tween and grows the fluid height from 0 to 0.7 over the given
        /// duration. With 0.2 seconds, the height is 0.35 at 0.1 seconds. It then sets exactly 0.7
        /// and starts the bottle filling.
        /// </summary>
        IEnumerator StartFillCo(float duration)
        {
             var leakTween = LeakPort.GetComponents<DOTweenAnimation>().FirstOrDefault(p => p.id == "Leak_In");
            leakTween.DORestartById("Leak_In");

            SpriteRenderer sr = Fluid.GetComponent<SpriteRenderer>();
            Vector2 sz = sr.size;

            float time = 0;
            while (time < duration)
            {
                time += Time.deltaTime;
                sz.y = Mathf.Lerp(0, 0.7f, (time / duration));
                sr.size = sz;
                yield return new WaitForEndOfFrame();
            }

            sz.y = 0.7f;
            sr.size = sz;

            _bottle.StartFilling();
        }

        // Update is called once per frame
        void Update()
        {
            // Nothing runs while the queue is empty. Otherwise it either fills the current bottle
            // or starts the next cycle.
            if (personList.Count > 0)
            {
                if(burgerMaking)
                {
                    // Filling starts once per bottle, only when the bottle is present, not full,
                    // marked ready by FillBottle, and no fill is running.
                    if (_bottle != null && !_bottle.IsFull && !filling && _bottle.IsReady)
                    {
                        filling = true;

                        if(fillCo != null) StopCoroutine(fillCo);
                        fillCo = StartCoroutine(StartFillCo(0.2f));
                    }                
                }
                else
                {
                    StartCoroutine(NextBottle());
                }
            }
        }

        /// <summary>
        /// Width is twice PartLeft's sprite width, so the station counts as two halves of that
        /// size.
        /// </summary>
        public Vector2 GetSize()
        {
            SpriteRenderer sr = PartLeft.GetComponent<SpriteRenderer>();
            return new Vector2(sr.size.x*2, sr.size.y);
        }

        /// <summary>
        /// The center is half of PartLeft's sprite width to the right of PartLeft's position, at
        /// the same height.
        /// </summary>
        public Vector3 GetCenter()
        {
            SpriteRenderer sr = PartLeft.GetComponent<SpriteRenderer>();
            return new Vector3(PartLeft.transform.position.x + sr.size.x/2f, PartLeft.transform.position.y);
        }

        /// <summary>
        /// Restarts the tween with id SuperDrink_Out through the FunelPort component found for
        /// SuperDrink_In.
        /// </summary>
        public void StartSuperDrink()
        {
            DOTweenAnimation tween = FunelPort.GetComponents<DOTweenAnimation>().FirstOrDefault(p => p.id == "SuperDrink_In");
            tween.DORestartById("SuperDrink_Out");
        }

        /// <summary>
        /// Restarts the SuperDrink_In tween on FunelPort.
        /// </summary>
        public void StopSuperDrink()
        {
            DOTweenAnimation tween = FunelPort.GetComponents<DOTweenAnimation>().FirstOrDefault(p => p.id == "SuperDrink_In");
            tween.DORestartById("SuperDrink_In");
        }
    }
}
