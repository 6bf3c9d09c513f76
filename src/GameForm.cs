/*
 * Runs the main play-screen HUD: coin, diamond and player-level displays, three upgrade panels
 * (burger price, conveyor speed and customers), a timed reward-ad bonus and a coin-multiplier
 * countdown. OnOpen reads ad settings from the param table, subscribes to events and calls Init,
 * which wires the buttons and fills each panel from persistent data and per-scene data tables.
 * Upgrade clicks check the next level's row for the current scene, spend coins, store the new
 * level and fire CommonEvent notices. OnUpdate drives the ad schedule every frame, while
 * coroutines animate the counters, sliders and countdown. OnClose removes the event handlers that
 * OnOpen added.
 */
using DG.Tweening;
using GameFramework;
using GameFramework.DataTable;
using GameFramework.Event;
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Globalization;

namespace SynoMex
{
    /// <summary>
    /// Implements IAdSource so the SDK manager can report the end of a reward video started from
    /// RightAdButton back through AdEvent.
    /// </summary>
    public class GameForm : IPxLayout,IAdSource
    {
        [SerializeField] private Image ImgTopPanel = null;

        [SerializeField] private Slider levelSlider = null;
        [SerializeField] private Text coinCntText = null;
        [SerializeField] private Text diamondText = null;
        [SerializeField] private Text levelText = null;

        [SerializeField] private Text BurgerPriceFactorText = null;
        [SerializeField] private Text GoldenBurgerFactorText = null;

        [SerializeField] private Slider GoldenFactorSlider;
        [SerializeField] private Text PriceUpgradePriceText;
        [SerializeField] private Button PriceUpgradeButton;
        /// <summary>
        /// Localization key for the golden-burger label. InitBurgerButton sets it and
        /// UpdateBurgerButton formats it, so the Init method has to run before the Update method,
        /// as Init does.
        /// </summary>
        private string upgradeGoldenFormat;

        [SerializeField] private Text SpeedFactorText = null;

        [SerializeField] private Text SpacingFactorText = null;

        [SerializeField] private Text SpeedUpgradePriceText = null;
        [SerializeField] private Button SpeedUpgradeButton = null;
        [SerializeField] private Slider SpacingSlider;
        /// <summary>
        /// Localization key for the spacing label, set in InitSpeedButton before UpdateSpeedButton
        /// first reads it.
        /// </summary>
        private string upgradeSpacingFormat;

        [SerializeField] private Text CustomerFrequencyText = null;
        /// <summary>
        /// Localization key for the customer frequency label, set in InitCustomerButton before
        /// UpdateCustomerButton first reads it.
        /// </summary>
        private string customerFrequencyFormat;

        [SerializeField] private Text MaxCustomerText = null;
        private string maxCustomerFormat;

        [SerializeField] private Text CustomerUpgradePrice = null;
        [SerializeField] private Slider CustomerUpgradeSlider;
        [SerializeField] private Button CustomerButton;

        [SerializeField] private Image RightAdCont = null;
        [SerializeField] private Button RightAdButton = null;
        [SerializeField] private Image RightAdProgress = null;
        [SerializeField] private Image ImgBurgerBonus = null;
        [SerializeField] private Image ImgVipBonus = null;

        [SerializeField] private Button SwitchSceneButton = null;
        [SerializeField] private Button ShopButton = null;
        [SerializeField] private Button BossButton = null;

        [SerializeField] Image ImgLobbyManager = null;
        [SerializeField] Image ImgDutyManager = null;
        [SerializeField] Image ImgEarningCont = null;
        [SerializeField] Slider EarningSlider = null;
        [SerializeField] Text EarningFacText = null;
        [SerializeField] Text EarningText = null;
        [SerializeField] Button SettingButton = null;

        [SerializeField] Text UpgradePriceText = null;
        [SerializeField] Text UpgradeSpeedText = null;
        [SerializeField] Text UpgradeCustomerText = null;
        [SerializeField] Button TaskButton = null;
        [SerializeField] Button AdEarningButton = null;
        [SerializeField] Image TaskTip = null;

        [SerializeField] Image PriceButtonCont = null;
        [SerializeField] Image SpeedButtonCont = null;
        [SerializeField] Image CustomerButtonCont = null;
        [SerializeField] private Text PriceLevelText = null;
        [SerializeField] private Text SpeedLevelText = null;
        [SerializeField] private Text CustomerLevelText = null;

        [SerializeField] Transform TopButtonScene = null;
        [SerializeField] Transform TopButtonTask = null;
        [SerializeField] Transform TopButtonIncome = null;
        [SerializeField] Transform TopButtonShop = null;

        [SerializeField] GameObject TopBonus = null;
        [SerializeField] GameObject PanelTop = null;
        [SerializeField] GameObject PanelBottom = null;
        
        [SerializeField] GameObject Hand1 = null;
        [SerializeField] GameObject Hand2 = null;
        [SerializeField] GameObject Hand3 = null;


        /// <summary>
        /// Seconds counted toward adTime. OnUpdate adds elapsed time only while adTime is non-zero,
        /// and the ad click, the bonus timeout, PrepareRightAd and Clear set it back to 0.
        /// </summary>
        private float adTimeCnt = 0;
        /// <summary>
        /// Delay in whole seconds before the right bonus appears. A value of 0 means nothing is
        /// scheduled, and OnUpdate treats that as the cue to call PrepareRightAd.
        /// </summary>
        private int adTime = 0;
        /// <summary>
        /// Player level that must be exceeded before ads are scheduled. It comes from the
        /// Advertisement_level param and defaults to 3.
        /// </summary>
        private int allowAdLevel;
        /// <summary>
        /// Seconds the bonus stays up while its progress image drains from full to empty. It
        /// defaults to 10.
        /// </summary>
        private int rightAdDuration;
        /// <summary>
        /// Seconds since the bonus-in tween began playing. The OnPlay callback set in DoBonusAd_In
        /// zeroes it.
        /// </summary>
        private float adDisTicker;
        /// <summary>
        /// True while the bonus countdown runs. The bonus-in OnPlay callback sets it, and the click
        /// or the timeout clears it.
        /// </summary>
        private bool rightAdTicking;

        private DateTime counterDownTime;
        /// <summary>
        /// Cached in OnOpen. The Update*Button methods read default values from it, so OnOpen must
        /// have run before any of them is called.
        /// </summary>
        private IDataTable<DRParam> paramTable;

        /// <summary>
        /// Coin count the label last animated toward. UpdateCoinsCo counts from it to the stored
        /// count, and UpdateCoinText then moves it up to the stored count.
        /// </summary>
        private BigInteger startCoinCnt;
        /// <summary>
        /// Which bonus ShowRightAdButton picked. The halfway color animation and AdEvent read it to
        /// choose the image and the reward.
        /// </summary>
        private bool vipBonus;
        /// <summary>
        /// Remaining boost time stored as a fixed base DateTime plus the seconds left.
        /// ToString("HH:mm:ss") then prints the time left, and the countdown stops once the value
        /// drops below the base.
        /// </summary>
        private DateTime EarningCounterDownTime;
        /// <summary>
        /// Keeps the halfway color animation from replaying every frame. DoBonusAd_In resets it for
        /// each new bonus.
        /// </summary>
        private bool BonusImageColorAnimFlag;
        /// <summary>
        /// Handle of the running boost countdown, kept so that a refresh can stop it before
        /// starting a new one.
        /// </summary>
        private Coroutine earningCoroutine;
        private Coroutine coinCoroutine;

        protected override void OnInit(object userData)
        {
            base.OnInit(userData);
        }

        /// <summary>
        /// Reads two ad params and falls back to 3 and 10 when a row is missing. A row whose value
        /// is not a whole number makes int.Parse throw.
        /// </summary>
        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // Cleared so that UpdateEarningPanel, reached through Init below, does not stop a
            // handle left over from an earlier opening.
            earningCoroutine = null;
            rightAdTicking = false;

            paramTable = GameEntry.DataTable.GetDataTable<DRParam>();
            DRParam param = paramTable.GetDataRow(p => p.Name == "Advertisement_level");
            if (param != null)
            {
                allowAdLevel = int.Parse(param.Value);
            }
            else
            {
                allowAdLevel = 3;
            }
            param = paramTable.GetDataRow(p => p.Name == "Advertisement_Time_Disppear");
            if (param != null)
            {
                rightAdDuration = int.Parse(param.Value);
            }
            else
            {
                rightAdDuration = 10;
            }

            // These three subscriptions match the three Unsubscribe calls in OnClose. Adding a
            // handler here needs a matching removal there.
            GameEntry.Event.Subscribe(CommonEvent.EventId, _OnCommonEvent);
            GameEntry.Event.Subscribe(AdEarningEvent.EventId, OnGetAdEarning);
            GameEntry.Event.Subscribe(GiftBoughtEvent.EventId, OnGiftBought);
            adTime = 0;
            
            // Init comes after paramTable is cached because the upgrade panels read their level-0
            // defaults from it.
            Init();
            DOTweenAnimation topFrameAnim = ImgTopPanel.gameObject.GetComponent<DOTweenAnimation>();
            topFrameAnim.DOPlayById("TopFrame_In");

            // Fired after Init, so handlers of GameFormShown find the buttons wired and the labels
            // filled.
            CommonEvent ce = ReferencePool.Acquire<CommonEvent>();
            ce.EventType = CommonEventType.GameFormShown;
            GameEntry.Event.Fire(this, ce);
        }

        /// <summary>
        /// Opens the reward tip with an ObjectPair carrying the diamond count. After 1.5 seconds it
        /// opens a second tip using the Shop_Tips_RemoveAD key, both through TipMessageForm.
        /// </summary>
        private IEnumerator TipNewPlayerGiftCo(int diamond)
        {
            UIExtension.OpenUIForm(GameEntry.UI, UIFormId.TipMessageForm, new ObjectPair(false, diamond));
            yield return new WaitForSeconds(1.5f);
            UIExtension.OpenUIForm(GameEntry.UI, UIFormId.TipMessageForm, "Shop_Tips_RemoveAD");
        }

        /// <summary>
        /// Counts the label from orgDiamond to orgDiamond + diff over duration seconds, one step
        /// per frame. Both branches give the fraction time / duration, because Lerp(1, 0, 1 - t)
        /// equals t. For example, orgDiamond 100, diff -40 and time 0.125 of 0.5 give f 0.25 and
        /// show 90. A zero diff skips the zoom effect, waits one frame and then still runs the loop
        /// with an unchanged value.
        /// </summary>
        private IEnumerator AddDiamondCo(float duration, int orgDiamond, int diff)
        {
            float time = 0;

            bool increase = true;
            if (diff < 0)
            {
                increase = false;
            }
            else if (diff == 0)
            {
                yield return null;
            }
            else
            {
                UIExtension.PlayDiamondAnimation(this.diamondText.GetComponentInChildren<Image>(), "Resource_Zoom");
            }


            while (time < duration)
            {
                time += Time.deltaTime;
                float f;
                if (increase)
                {
                    f = Mathf.Lerp(0, 1, time / duration);
                }
                else
                {
                    f = Mathf.Lerp(1, 0, 1 - (time / duration));
                }
                // The int cast truncates toward zero. For example, diff 7 at f 0.5 shows +3 until
                // the final write below sets the exact total.
                int diamondVal = (int)(diff * f);
                diamondText.text = (orgDiamond + diamondVal).ToString();
                yield return new WaitForEndOfFrame();
            }
            diamondText.text = (orgDiamond + diff).ToString();
        }

        /// <summary>
        /// Reads the stored count before saving the new total, so the animation starts from the old
        /// value. The stored count changes at once while the label catches up over 0.5 seconds. The
        /// sound plays only for gains.
        /// </summary>
        private void AddDiamond(int diff)
        {
            int orgDiamond = GameEntry.PersistentData.GetDiamondCount();
            if(diff > 0)
            {
                PlaySound(1);
            }
            StartCoroutine(AddDiamondCo(0.5f, orgDiamond, diff));
            GameEntry.PersistentData.SetDiamondCount(orgDiamond + diff);
        }

        /// <summary>
        /// Gift rewards come from two fixed param rows. Row 25 applies when the gift is not
        /// diamond-only and also starts the two-tip sequence. Row 26 applies to diamond-only gifts,
        /// which show just the reward tip. Both values must parse as int.
        /// </summary>
        private void OnGiftBought(object sender, GameEventArgs e)
        {
            GiftBoughtEvent ev = (GiftBoughtEvent)e;
            int diamond = 0;
            if (!ev.OnlyDiamond)
            {
                DRParam param = GameEntry.DataTable.GetDataTable<DRParam>().GetDataRow(25);
                diamond = int.Parse(param.Value);
                StartCoroutine(TipNewPlayerGiftCo(diamond));
                AddDiamond(diamond);
            }
            else
            {
                DRParam param = GameEntry.DataTable.GetDataTable<DRParam>().GetDataRow(26);
                diamond = int.Parse(param.Value);
                UIExtension.OpenUIForm(GameEntry.UI, UIFormId.TipMessageForm, new ObjectPair(false, int.Parse(param.Value)));
                AddDiamond(diamond);
            }
        }

        public void ShowSwitchTipImage()
        {
            // Find returns null when the button has no Image_Tips child, and the next line would
            // then throw. The same child is required by HideSwitchTipImage.
            Transform switchTips = SwitchSceneButton.gameObject.transform.Find("Image_Tips");
            switchTips.gameObject.SetActive(true);
        }

        public void HideSwitchTipImage()
        {
            Transform switchTips = SwitchSceneButton.gameObject.transform.Find("Image_Tips");
            switchTips.gameObject.SetActive(false);
        }

        /// <summary>
        /// startCoinCnt is set to the stored coins first, so the first coin animation has a
        /// difference of 0. Every AddListener below follows a RemoveAllListeners, so reopening the
        /// form does not stack duplicate handlers on the same button.
        /// </summary>
        private void Init()
        {
            startCoinCnt = GameEntry.PersistentData.GetCoinCount();

            UpdateScoreCoinsUI();
            UpdateDiamondText();
         
            // The level-up button is a sibling of the slider. UpdateScoreCoinsUI swaps one for the
            // other when the score reaches the next level's target.
            Transform button = levelSlider.transform.parent.Find("Image_Button");
            Button levelUpButton = button.gameObject.GetComponentInChildren<Button>();
            levelUpButton.onClick.RemoveAllListeners();
            levelUpButton.onClick.AddListener(() =>
            {
                SoundExtension.PlaySound(GameEntry.Sound, Constant.Sound.ButtonTap);
                int level = GameEntry.PersistentData.GetPlayerLevel();
                // Levels stop at 200. At that level a click only plays the tap sound.
                if(level >= 200)
                {
                    return;
                }
                ++level;
                GameEntry.PersistentData.SetPlayerLevel(level);
                // The score restarts at 0 for the new level, and the button gives way to the
                // slider, animated back to 0. This is the reverse of the swap in
                // UpdateScoreCoinsUI.
                GameEntry.PersistentData.SetScore((BigInteger)0);
                button.gameObject.SetActive(false);
                StartCoroutine(SetLevelSliderValue(0, 0.2f));
                this.levelSlider.gameObject.SetActive(true);

                // This form's own _OnCommonEvent also receives PlayerLevelUpgrade and reruns
                // GuideRefreshUI, so panels and top buttons unlock for the new level.
                CommonEvent ce = ReferencePool.Acquire<CommonEvent>();
                ce.EventType = CommonEventType.PlayerLevelUpgrade;
                GameEntry.Event.Fire(this, ce);
                UpdateLevelText();
            });

            InitBurgerButton();
            UpdateBurgerButton();

            InitSpeedButton();
            UpdateSpeedButton();

            InitCustomerButton();
            UpdateCustomerButton();

            RightAdButton.onClick.RemoveAllListeners();
            // Hides the bonus and zeroes the schedule before the video plays, so OnUpdate picks a
            // fresh delay. The reward is given later in AdEvent, which the SDK manager calls with
            // this form as the source.
            RightAdButton.onClick.AddListener(() =>
            {
                SoundExtension.PlaySound(GameEntry.Sound, Constant.Sound.ButtonTap);
                this.RightAdCont.gameObject.SetActive(false);
                rightAdTicking = false;
                adTimeCnt = 0;
                adTime = 0;
                HBSDKManager sdkm = Global.SDKManager.GetComponent<HBSDKManager>();
                sdkm.ShowRewardVideo(this, AdType.GameFormRightAd);
               
            });

            SwitchSceneButton.onClick.RemoveAllListeners();
            SwitchSceneButton.onClick.AddListener(() =>
            {
                SoundExtension.PlaySound(GameEntry.Sound, Constant.Sound.ButtonTap);
                UIExtension.OpenUIForm(GameEntry.UI, UIFormId.SwitchScene);
            });

            ShopButton.onClick.RemoveAllListeners();
            ShopButton.onClick.AddListener(() =>
            {
                SoundExtension.PlaySound(GameEntry.Sound, Constant.Sound.ButtonTap);
                UIExtension.OpenUIForm(GameEntry.UI, UIFormId.ShopForm);
            });

            // Shown if a challenge is under way or another one is available. A click opens
            // BossForm only when no challenge is running.
            BossButton.gameObject.SetActive(DRChallenge.CurrentChallenge() != null || DRChallenge.NextAvailableChallenge() != null);
            BossButton.onClick.RemoveAllListeners();
            BossButton.onClick.AddListener(() =>
            {
                SoundExtension.PlaySound(GameEntry.Sound, Constant.Sound.ButtonTap);
                if (!Global.InChallenge)
                    UIExtension.OpenUIForm(GameEntry.UI, UIFormId.BossForm, 1);
            });

            

            UpdateLobbyManagerPanel();
            UpdateDutyManagerPanel();
            UpdateEarningPanel();

            SettingButton.onClick.RemoveAllListeners();
            SettingButton.onClick.AddListener(() =>
            {
                SoundExtension.PlaySound(GameEntry.Sound, Constant.Sound.ButtonTap);
                UIExtension.OpenUIForm(GameEntry.UI, UIFormId.SettingForm);
            });

            TaskButton.onClick.RemoveAllListeners();
            TaskButton.onClick.AddListener(() =>
            {
                SoundExtension.PlaySound(GameEntry.Sound, Constant.Sound.ButtonTap);
                UIExtension.OpenUIForm(GameEntry.UI, UIFormId.TaskForm);
            });

            AdEarningButton.onClick.RemoveAllListeners();
            AdEarningButton.onClick.AddListener(() =>
            {
                SoundExtension.PlaySound(GameEntry.Sound, Constant.Sound.ButtonTap);
                UIExtension.OpenUIForm(GameEntry.UI, UIFormId.AdEarningForm);
            });

            // Runs last, after the panels are filled, and decides which panels and top buttons the
            // player's level makes visible.
            GuideRefreshUI();
        }

        /// <summary>
        /// Rebuilds the boost panel whenever an AdEarningEvent arrives, which picks up a newly
        /// stored ad boost.
        /// </summary>
        private void OnGetAdEarning(object sender, GameEventArgs e)
        {
            UpdateEarningPanel();
        }

        /// <summary>
        /// Ticks once a second. The slider shows the remaining fraction, 1 - elapsed / seconds. For
        /// example, seconds 1800 with 600 elapsed gives a slider of about 0.667 and a label of
        /// 00:20:00. The label is written before the field is updated, so it shows the previous
        /// tick's value. The loop ends once the remaining time goes negative and the field falls
        /// below the base.
        /// </summary>
        private IEnumerator EarningCounterDown(DateTime setTime, int seconds)
        {
            DateTime baseTime = new DateTime(2001, 1, 1, 0, 0, 0);
            while(EarningCounterDownTime >= baseTime)
            {
                TimeSpan ts = DateTime.Now - setTime;
                EarningSlider.value = 1f - (float)(ts.TotalSeconds / (float)seconds);
                EarningText.text = EarningCounterDownTime.ToString("HH:mm:ss");
                EarningCounterDownTime = baseTime.AddSeconds(seconds - ts.TotalSeconds);
                yield return new WaitForSeconds(1);
            }
            EarningSlider.value = 0;
            EarningText.text = "0:0:0";

            // On expiry both multipliers return to 1, the panel animates out and the ad earning
            // button returns so a new boost can be taken.
            BurgerUtility.CoinTimes = 1;
            BurgerUtility.AdEarning = 1;
            DOTweenAnimation earningContAnim = this.ImgEarningCont.GetComponent<DOTweenAnimation>();
            earningContAnim.DOPlayById("earning2x_Out");
            AdEarningButton.transform.parent.gameObject.SetActive(true);
        }

        /// <summary>
        /// Called after each successful upgrade. The first call marks the PropertyLevelUp step
        /// passed and hides the three guide hands, and GuideRefreshUI then takes its last branch
        /// and stops the panel tweens. Later calls find the step passed and do nothing.
        /// </summary>
        private void HandlePlayerGuide()
        {
            if (!GuideInstance.Instance.HasPassGuide(GuideStepEnum.PropertyLevelUp))
            {
                GuideInstance.Instance.PassGuide(GuideStepEnum.PropertyLevelUp);
                Hand1.SetActive(false);
                Hand2.SetActive(false);
                Hand3.SetActive(false);
                GuideRefreshUI();
            }
        }

        /// <summary>
        /// A stored earning record (row id, start time) takes precedence over an ad boost. It hides
        /// the ad earning button and, while still within the row's Time in minutes, sets CoinTimes
        /// to the row's Multiple. Without a record, an ad boost (seconds, start time) sets
        /// AdEarning to 2 while it lasts. A live boost shows the panel and restarts the countdown,
        /// and otherwise the panel is hidden. An expired record shows the button but does not fall
        /// back to the ad boost.
        /// </summary>
        public void UpdateEarningPanel()
        {
            bool active = false;
            ObjectPair earningData = GameEntry.PersistentData.GetEarningData();
            ObjectPair adEarning = GameEntry.PersistentData.GetAdEarning();
            if(earningData == null)
            {
                AdEarningButton.transform.parent.gameObject.SetActive(true);
                if (adEarning != null)
                {
                    DateTime adEarningTime = (DateTime)adEarning.Second;
                    int sec = (int)adEarning.First;
                    TimeSpan ts = DateTime.Now - adEarningTime;
                    // For example, sec 600 with 150 seconds elapsed sets the slider to 0.75 and
                    // the label to 00:07:30.
                    if (ts.TotalSeconds <= sec)
                    {
                        active = true;
                        BurgerUtility.AdEarning = 2;
                        EarningFacText.text = string.Format("x{0}", 2);
                        this.EarningSlider.value = 1f - (float)(ts.TotalSeconds / (float)sec);

                        // The field must be set before the coroutine starts, because its loop runs
                        // only while the field is at or after the base.
                        EarningCounterDownTime = new DateTime(2001, 1, 1, 0, 0, 0);
                        EarningCounterDownTime = EarningCounterDownTime.AddSeconds(sec - ts.TotalSeconds);
                        EarningText.text = EarningCounterDownTime.ToString("HH:mm:ss");

                        // Stopping the old countdown keeps two coroutines from writing the same
                        // slider and label.
                        if (earningCoroutine != null)
                        {
                            StopCoroutine(earningCoroutine);
                        }
                        earningCoroutine = StartCoroutine(EarningCounterDown(adEarningTime, sec));
                    }
                }
            }
            else
            {
                AdEarningButton.transform.parent.gameObject.SetActive(false);
                DateTime checkTime = (DateTime)earningData.Second;
                int earningId = (int)earningData.First;
                DREarning earningRow = GameEntry.DataTable.GetDataTable<DREarning>().GetDataRow(earningId);
                TimeSpan ts = DateTime.Now - checkTime;
                // The record's Time is in minutes, so the coroutine receives Time * 60 seconds.
                // For example, Time 30 gives 1800.
                if (ts.TotalMinutes <= earningRow.Time)
                {
                    active = true;
                    BurgerUtility.CoinTimes = earningRow.Multiple;
                    EarningFacText.text = string.Format("x{0}", earningRow.Multiple);
                    this.EarningSlider.value = 1f - (float)(ts.TotalMinutes / (float)earningRow.Time);

                    EarningCounterDownTime = new DateTime(2001, 1, 1, 0, 0, 0);
                    EarningCounterDownTime = EarningCounterDownTime.AddMinutes(earningRow.Time - ts.TotalMinutes);
                    EarningText.text = EarningCounterDownTime.ToString("HH:mm:ss");

                    if (earningCoroutine != null)
                    {
                        StopCoroutine(earningCoroutine);
                    }
                    earningCoroutine = StartCoroutine(EarningCounterDown(checkTime, earningRow.Time * 60));
                }
                else
                {
                    AdEarningButton.transform.parent.gameObject.SetActive(true);
                }
            }

            if (active)
            {
                this.ImgEarningCont.gameObject.SetActive(true);
                DOTweenAnimation anim = this.ImgEarningCont.gameObject.GetComponent<DOTweenAnimation>();
                // Rewinds the panel's tweens to their start, after an earlier earning2x_Out play
                // may have moved the panel out.
                anim.DORewind();
            }
            else
            {
                this.ImgEarningCont.gameObject.SetActive(false);
            }
            
        }

        public void UpdateLobbyManagerPanel()
        {
            // When the lobby flag is set, LobbyFactor comes from the Shop_Manager_Lobby_Multiple
            // param, or 2 if that row is missing.
            if(GameEntry.PersistentData.GetLobbyFlag())
            {
                ImgLobbyManager.gameObject.SetActive(true);
                DRParam lobbyMultiParam = GameEntry.DataTable.GetDataTable<DRParam>().GetDataRow(p => p.Name == "Shop_Manager_Lobby_Multiple");
                BurgerUtility.LobbyFactor = lobbyMultiParam != null ? int.Parse(lobbyMultiParam.Value) : 2;
            }
            else
            {
                ImgLobbyManager.gameObject.SetActive(false);
            }
        }

        public void UpdateDutyManagerPanel()
        {
            if (GameEntry.PersistentData.GetDutyFlag())
            {
                ImgDutyManager.gameObject.SetActive(true);
            }
            else
            {
                ImgDutyManager.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Fired by each successful upgrade purchase, after the coins have been deducted and the
        /// labels refreshed.
        /// </summary>
        private void FireSpendEvent()
        {
            CommonEvent ce = ReferencePool.Acquire<CommonEvent>();
            ce.EventType = CommonEventType.CoinsSpent;
            GameEntry.Event.Fire(this, ce);
        }

        /// <summary>
        /// A click looks up the row one level above the stored level for the current scene. If no
        /// row exists, the top level is reached and the click has no effect. Without enough coins
        /// the click only disables the button. Otherwise it raises the level, deducts the price,
        /// refreshes the panel, the coin label and all three buttons, and then fires the spend
        /// event, the guide step and the stats event.
        /// </summary>
        private void InitCustomerButton()
        {
            customerFrequencyFormat = "Upgrade_Customer_Min";
            maxCustomerFormat = "Upgrade_Seat";

            CustomerButton.onClick.RemoveAllListeners();
            CustomerButton.onClick.AddListener(() =>
            {
                SoundExtension.PlaySound(GameEntry.Sound, Constant.Sound.ButtonTap);
                int customerLevel = GameEntry.PersistentData.GetCustomerUpgradeLevel(0);
                int sceneId = GameEntry.PersistentData.GetCurrentLevel();
                DRCustomerUpgrade upgradeRow = GameEntry.DataTable.GetDataTable<DRCustomerUpgrade>().GetDataRow(p =>
                p.SceneId == sceneId && p.Level == customerLevel + 1);
                if (upgradeRow != null)
                {
                    BigInteger coins = GameEntry.PersistentData.GetCoinCount();
                    if (coins < upgradeRow.Price)
                    {
                        CustomerButton.interactable = false;
                    }
                    else
                    {
                        CustomerButton.interactable = true;
                        // The prefix increment leaves customerLevel holding the new level, which
                        // the stats event reports below.
                        GameEntry.PersistentData.SetCustomerUpgradeLevel(++customerLevel, 0);
                        GameEntry.PersistentData.SetCoinCount(coins - upgradeRow.Price);
                        UpdateCustomerButton(true);
                        UpdateCoinText();
                        UpdateButtonsStatus();
                        FireSpendEvent();
                        HandlePlayerGuide();
                        HBSDKManager sdkm = Global.SDKManager.GetComponent<HBSDKManager>();
                        sdkm.SceneUpgradeObj.level = customerLevel;
                        sdkm.SceneUpgradeObj.content = "customer";
                        sdkm.SendEvent(SDKStatisticsEventType.SceneUpgrade);
                    }
                }
            });
        }

        /// <summary>
        /// Three cases by stored level. At level 0 it shows level 1's price plus the default
        /// frequency and seat count from params. Below 100 percent it shows the next level's price,
        /// this row's figures and the slider at the row's UpgradePercentage. Otherwise it shows the
        /// scene's highest row, hides the price and shows Panel_Max. clickedButton only adds the
        /// flash and sound after a purchase.
        /// </summary>
        private void UpdateCustomerButton(bool clickedButton = false)
        {
            int customerLevel = GameEntry.PersistentData.GetCustomerUpgradeLevel(0);
            CustomerLevelText.text = customerLevel.ToString();
            int sceneNum = GameEntry.PersistentData.GetCurrentLevel();
            // At level 0 this lookup is replaced by the level 1 row in the first branch.
            DRCustomerUpgrade upgradeRow = GameEntry.DataTable.GetDataTable<DRCustomerUpgrade>().GetDataRow(p =>
            p.SceneId == sceneNum && p.Level == customerLevel);
            if (customerLevel == 0)
            {
                upgradeRow = GameEntry.DataTable.GetDataTable<DRCustomerUpgrade>().GetDataRow(p =>
                p.SceneId == sceneNum && p.Level == 1);
                CustomerUpgradePrice.text = upgradeRow.Price.CustomString();
                CustomerUpgradeSlider.value = 0f;

                DRParam param = paramTable.GetDataRow(p => p.Name == "Defalut_Customer_Frequency");
                // InvariantCulture makes a decimal point in the table parse the same under every
                // system locale.
                decimal customerFrequency = decimal.Parse(param.Value, CultureInfo.InvariantCulture);
                string originalStr = LocalizeFormatHelper.GetLocalizedString(customerFrequencyFormat);
                CustomerFrequencyText.text = LocalizeFormatHelper.FormatValue(originalStr, customerFrequency, "#,###.##");

                param = paramTable.GetDataRow(p => p.Name == "Defalut_Customer_Number");
                int maxCustomerCount = int.Parse(param.Value);
                originalStr = LocalizeFormatHelper.GetLocalizedString(maxCustomerFormat);
                MaxCustomerText.text = LocalizeFormatHelper.FormatValue(originalStr, maxCustomerCount);
            }
            else if (upgradeRow.UpgradePercentage < 1f)
            {
                var nextRow = GameEntry.DataTable.GetDataTable<DRCustomerUpgrade>().GetDataRow(p =>
                p.SceneId == sceneNum && p.Level == customerLevel + 1);
                CustomerUpgradePrice.text = nextRow.Price.CustomString();
                CustomerUpgradeSlider.value = upgradeRow.UpgradePercentage;
                // A row at exactly 0 right after a click means the slider has just dropped back to
                // empty. The bar then flashes Color_In and the upgrade sound plays, for example
                // when moving from a 0.8 row to a 0 row.
                if (upgradeRow.UpgradePercentage == 0 && clickedButton)
                {
                    GameObject upgradeBar = this.CustomerUpgradeSlider.transform.Find("Fill Area/Image_Upgrade").gameObject;
                    DOTweenAnimation anim = upgradeBar.GetComponent<DOTweenAnimation>();
                    anim.DORestartById("Color_In");
                    SoundExtension.PlaySound(GameEntry.Sound, Constant.Sound.PSCUpgrade);
                }

                string originalStr = LocalizeFormatHelper.GetLocalizedString(customerFrequencyFormat);
                CustomerFrequencyText.text = LocalizeFormatHelper.FormatValue(originalStr, (decimal)upgradeRow.IdleCustomerFactor, "#,###.##");

                originalStr = LocalizeFormatHelper.GetLocalizedString(maxCustomerFormat);
                MaxCustomerText.text = LocalizeFormatHelper.FormatValue(originalStr, upgradeRow.CustomerSpace);
            }
            else
            {
                // Takes the highest Level row for the scene by sorting on Level. The stored
                // level's row already has a percentage of 1 or more.
                var maxLevelRow = GameEntry.DataTable.GetDataTable<DRCustomerUpgrade>().GetDataRows(p =>
                    p.SceneId == sceneNum).OrderBy(p => p.Level).LastOrDefault();

                CustomerUpgradeSlider.value = 1f;

                string originalStr = LocalizeFormatHelper.GetLocalizedString(maxCustomerFormat);
                MaxCustomerText.text = LocalizeFormatHelper.FormatValue(originalStr, maxLevelRow.CustomerSpace);

                originalStr = LocalizeFormatHelper.GetLocalizedString(customerFrequencyFormat);
                CustomerFrequencyText.text = LocalizeFormatHelper.FormatValue(originalStr, (decimal)maxLevelRow.IdleCustomerFactor, "#,###.##");

                // The hidden price and visible Panel_Max stay that way until Clear reverses them,
                // because none of the Update methods shows the price again.
                CustomerUpgradePrice.gameObject.SetActive(false);
                Transform maxTip = this.CustomerButtonCont.transform.parent.Find("Panel_Max");
                maxTip.gameObject.SetActive(true);
                if (clickedButton)
                {
                    SoundExtension.PlaySound(GameEntry.Sound, Constant.Sound.PSCUpgrade);
                }
            }
        }

        /// <summary>
        /// Follows the same purchase flow as the customer button. It also fires
        /// ConveyorSpeedChanged once the new level is stored and the panel redrawn, before the coin
        /// refresh.
        /// </summary>
        private void InitSpeedButton()
        {
            upgradeSpacingFormat = "Upgrade_Spacing";
            
            SpeedUpgradeButton.onClick.RemoveAllListeners();
            SpeedUpgradeButton.onClick.AddListener(() =>
            {
                SoundExtension.PlaySound(GameEntry.Sound, Constant.Sound.ButtonTap);
                int speedLevel = GameEntry.PersistentData.GetSpeedLevel(0);
                int sceneId = GameEntry.PersistentData.GetCurrentLevel();
                DRSpeedUpgrade upgradeRow = GameEntry.DataTable.GetDataTable<DRSpeedUpgrade>().GetDataRow(p =>
                p.SceneId == sceneId && p.Level == speedLevel + 1);
                if (upgradeRow != null)
                {
                    BigInteger coins = GameEntry.PersistentData.GetCoinCount();
                    if (coins < upgradeRow.Price)
                    {
                        SpeedUpgradeButton.interactable = false;
                    }
                    else
                    {
                        SpeedUpgradeButton.interactable = true;
                        // After the prefix increment, speedLevel holds the new level, which the
                        // stats event reports.
                        GameEntry.PersistentData.SetSpeedLevel(++speedLevel, 0);
                        GameEntry.PersistentData.SetCoinCount(coins - upgradeRow.Price);
                        UpdateSpeedButton(true);
                        CommonEvent ce = ReferencePool.Acquire<CommonEvent>();
                        ce.EventType = CommonEventType.ConveyorSpeedChanged;
                        GameEntry.Event.Fire(this, ce);
                        UpdateCoinText();
                        UpdateButtonsStatus();
                        FireSpendEvent();
                        HandlePlayerGuide();
                        HBSDKManager sdkm = Global.SDKManager.GetComponent<HBSDKManager>();
                        sdkm.SceneUpgradeObj.level = speedLevel;
                        sdkm.SceneUpgradeObj.content = "speed";
                        sdkm.SendEvent(SDKStatisticsEventType.SceneUpgrade);
                    }
                }
            });
        }

        /// <summary>
        /// Picks the delay before the next right bonus from the "min,max" param, defaulting to 45
        /// and 60. The value must hold two comma-separated integers. Random.Range with ints
        /// excludes its upper bound, so max + 1 lets max be drawn: 45 to 60 gives one of 16 values.
        /// </summary>
        private void PrepareRightAd()
        {
            adTimeCnt = 0;
            int minTime = 45;
            int maxTime = 60;
            DRParam param = GameEntry.DataTable.GetDataTable<DRParam>().GetDataRow(p => p.Name == "Advertisement_Time_Interval");
            if(param != null)
            {
                string[] parts = param.Value.Split(new char[] { ',' });
                minTime = int.Parse(parts[0]);
                maxTime = int.Parse(parts[1]);
            }
            adTime = UnityEngine.Random.Range(minTime, maxTime + 1);
        }

        /// <summary>
        /// Uses the same three-case layout as the customer panel: defaults from params at level 0,
        /// the current row's figures with the next row's price below 100 percent, and the scene's
        /// top row with Panel_Max at the end. The speed factor is shown with one decimal, so 2
        /// reads as x2.0.
        /// </summary>
        private void UpdateSpeedButton(bool buttonClicked = false)
        {
            int speedLevel = GameEntry.PersistentData.GetSpeedLevel(0);
            SpeedLevelText.text = speedLevel.ToString();
            int sceneId = GameEntry.PersistentData.GetCurrentLevel();
            if (speedLevel == 0)
            {
                DRSpeedUpgrade firstRow = GameEntry.DataTable.GetDataTable<DRSpeedUpgrade>().GetDataRow(p =>
                p.SceneId == sceneId && p.Level == 1);
                SpeedUpgradePriceText.text = firstRow.Price.CustomString();
                SpacingSlider.value = 0f;
                DRParam param = paramTable.GetDataRow(p => p.Name == "Defalut_Speed_Conveyer");
                float speedFactor = float.Parse(param.Value, CultureInfo.InvariantCulture);
                SpeedFactorText.text = string.Format("x{0:F1}", speedFactor);
                param = paramTable.GetDataRow(p => p.Name == "Defalut_Speed_Spacing");
                int spacing = int.Parse(param.Value);
                string originalStr = LocalizeFormatHelper.GetLocalizedString(upgradeSpacingFormat);
                SpacingFactorText.text = LocalizeFormatHelper.FormatValue(originalStr, spacing);
            }
            else
            {
                DRSpeedUpgrade currentRow = GameEntry.DataTable.GetDataTable<DRSpeedUpgrade>().GetDataRow(p =>
                p.SceneId == sceneId && p.Level == speedLevel);
                if (currentRow.UpgradePercentage < 1f)
                {
                    var nextRow = GameEntry.DataTable.GetDataTable<DRSpeedUpgrade>().GetDataRow(p =>
                    p.SceneId == sceneId && p.Level == speedLevel + 1);
                    SpeedUpgradePriceText.text = nextRow.Price.CustomString();
                    SpacingSlider.value = currentRow.UpgradePercentage;
                    if (currentRow.UpgradePercentage == 0 && buttonClicked)
                    {
                        GameObject upgradeBar = this.SpacingSlider.transform.Find("Fill Area/Image_Upgrade").gameObject;
                        DOTweenAnimation anim = upgradeBar.GetComponent<DOTweenAnimation>();
                        anim.DORestartById("Color_In");
                        SoundExtension.PlaySound(GameEntry.Sound, Constant.Sound.PSCUpgrade);
                    }

                    // The slider and figures come from the stored level's row, and only the price
                    // comes from the next row.
                    SpeedFactorText.text = string.Format("x{0:F1}", currentRow.ConveyorSpeedFactor);

                    string originalStr = LocalizeFormatHelper.GetLocalizedString(upgradeSpacingFormat);
                    SpacingFactorText.text = LocalizeFormatHelper.FormatValue(originalStr, currentRow.BurgerSpaceFactor);
                }
                else
                {
                    var maxLevelRow = GameEntry.DataTable.GetDataTable<DRSpeedUpgrade>().GetDataRows(p =>
                    p.SceneId == sceneId).OrderBy(p => p.Level).LastOrDefault();

                    SpeedFactorText.text = string.Format("x{0:F1}", maxLevelRow.ConveyorSpeedFactor);
                    string originalStr = LocalizeFormatHelper.GetLocalizedString(upgradeSpacingFormat);
                    SpacingFactorText.text = LocalizeFormatHelper.FormatValue(originalStr, maxLevelRow.BurgerSpaceFactor);
                    SpacingSlider.value = 1f;

                    SpeedUpgradePriceText.gameObject.SetActive(false);
                    Transform maxTip = this.SpeedButtonCont.transform.parent.Find("Panel_Max");
                    maxTip.gameObject.SetActive(true);
                    if (buttonClicked)
                    {
                        SoundExtension.PlaySound(GameEntry.Sound, Constant.Sound.PSCUpgrade);
                    }
                }
            }

        }

        /// <summary>
        /// Follows the same purchase flow as the other two upgrades, and reports content "price" to
        /// the stats event with the new level.
        /// </summary>
        private void InitBurgerButton()
        {
            upgradeGoldenFormat = "Upgrade_Golden";

            PriceUpgradeButton.onClick.RemoveAllListeners();
            PriceUpgradeButton.onClick.AddListener(() =>
            {
                SoundExtension.PlaySound(GameEntry.Sound, Constant.Sound.ButtonTap);
                int burgerPriceLevel = GameEntry.PersistentData.GetBurgerPriceLevel(0);
                int sceneId = GameEntry.PersistentData.GetCurrentLevel();
                DRPriceUpgrade upgradeRow = GameEntry.DataTable.GetDataTable<DRPriceUpgrade>().GetDataRow(p =>
                p.SceneId == sceneId && p.Level == burgerPriceLevel + 1);
                if (upgradeRow != null)
                {
                    BigInteger coins = GameEntry.PersistentData.GetCoinCount();
                    if (coins < upgradeRow.Price)
                    {
                        PriceUpgradeButton.interactable = false;
                    }
                    else
                    {
                        PriceUpgradeButton.interactable = true;
                        GameEntry.PersistentData.SetBurgerPriceLevel(++burgerPriceLevel, 0);
                        GameEntry.PersistentData.SetCoinCount(coins - upgradeRow.Price);
                        UpdateBurgerButton(true);
                        UpdateCoinText();
                        UpdateButtonsStatus();
                        FireSpendEvent();
                        HandlePlayerGuide();
                        HBSDKManager sdkm = Global.SDKManager.GetComponent<HBSDKManager>();
                        sdkm.SceneUpgradeObj.level = burgerPriceLevel;
                        sdkm.SceneUpgradeObj.content = "price";
                        sdkm.SendEvent(SDKStatisticsEventType.SceneUpgrade);
                    }
                }
            });
        }

        private void HandleUpgradeAchieve()
        {
            int sceneId = GameEntry.PersistentData.GetCurrentLevel();
            int level = GameEntry.PersistentData.GetSpeedLevel(0);
            DRSpeedUpgrade upgradeRow = GameEntry.DataTable.GetDataTable<DRSpeedUpgrade>().GetDataRow
                (p => p.SceneId == sceneId && p.Level == level + 1);
            if (upgradeRow != null)
                return;

            level = GameEntry.PersistentData.GetBurgerPriceLevel(0);
            DRPriceUpgrade priceRow = GameEntry.DataTable.GetDataTable<DRPriceUpgrade>().GetDataRow
                (p => p.SceneId == sceneId && p.Level == level + 1);
            if (priceRow != null)
                return;

            level = GameEntry.PersistentData.GetCustomerUpgradeLevel(0);
            DRCustomerUpgrade customerRow = GameEntry.DataTable.GetDataTable<DRCustomerUpgrade>().GetDataRow
                (p => p.SceneId == sceneId && p.Level == level + 1);
            if (customerRow != null)
                return;
        }

        /// <summary>
        /// For each upgrade, enables the button when the coins cover the next level's price for the
        /// current scene and disables it otherwise. For example, 500 coins against a 600 price
        /// disables it. At the top level no next row exists, so that button's state is left as it
        /// was.
        /// </summary>
        private void UpdateButtonsStatus()
        {
            int sceneId = GameEntry.PersistentData.GetCurrentLevel();
            int level = GameEntry.PersistentData.GetBurgerPriceLevel(0);
            
            DRPriceUpgrade priceRow = GameEntry.DataTable.GetDataTable<DRPriceUpgrade>().GetDataRow(p =>
            p.SceneId == sceneId && p.Level == level + 1);

            BigInteger coins = GameEntry.PersistentData.GetCoinCount();
            if (priceRow != null)
            {
                if (coins < priceRow.Price)
                {
                    PriceUpgradeButton.interactable = false;
                }
                else
                {
                    PriceUpgradeButton.interactable = true;
                }
            }

            level = GameEntry.PersistentData.GetSpeedLevel(0);
            DRSpeedUpgrade speedRow = GameEntry.DataTable.GetDataTable<DRSpeedUpgrade>().GetDataRow(p =>
            p.SceneId == sceneId && p.Level == level + 1);
            if (speedRow != null)
            {
                if (coins < speedRow.Price)
                {
                    SpeedUpgradeButton.interactable = false;
                }
                else
                {
                    SpeedUpgradeButton.interactable = true;
                }
            }   

            level = GameEntry.PersistentData.GetCustomerUpgradeLevel(0);
            DRCustomerUpgrade customerRow = GameEntry.DataTable.GetDataTable<DRCustomerUpgrade>().GetDataRow(p =>
            p.SceneId == sceneId && p.Level == level + 1);
            if (customerRow != null)
            {
                if (coins < customerRow.Price)
                {
                    CustomerButton.interactable = false;
                }
                else
                {
                    CustomerButton.interactable = true;
                }
            }
        }

        /// <summary>
        /// Uses the same layout as the other panels, with two differences: the golden ratio is
        /// shown as a whole percent, and the top-level branch shows the stored level's own row
        /// rather than a sorted maximum.
        /// </summary>
        private void UpdateBurgerButton(bool buttonClicked = false)
        {
            int burgerPriceLevel = GameEntry.PersistentData.GetBurgerPriceLevel(0);
            PriceLevelText.text = burgerPriceLevel.ToString();
            int sceneId = GameEntry.PersistentData.GetCurrentLevel();
            if (burgerPriceLevel == 0)
            {
                DRPriceUpgrade firstRow = GameEntry.DataTable.GetDataTable<DRPriceUpgrade>().GetDataRow(p =>
                p.SceneId == sceneId && p.Level == 1);

                DRParam param = paramTable.GetDataRow(p => p.Name == "Defalut_Price_Multiple");
                float priceFactor = float.Parse(param.Value, CultureInfo.InvariantCulture);
                BurgerPriceFactorText.text = string.Format("x{0:F1}", priceFactor);

                param = paramTable.GetDataRow(p => p.Name == "Defalut_Price_GoldenRatio");
                priceFactor = float.Parse(param.Value, CultureInfo.InvariantCulture);
                string originalStr = LocalizeFormatHelper.GetLocalizedString(upgradeGoldenFormat);
                // The int cast truncates, so a ratio of 0.256 shows 25.
                GoldenBurgerFactorText.text = LocalizeFormatHelper.FormatValue(originalStr, (int)(priceFactor * 100f));
                GoldenFactorSlider.value = 0;
                PriceUpgradePriceText.text = firstRow.Price.CustomString();
            }
            else
            {
                var currentRow = GameEntry.DataTable.GetDataTable<DRPriceUpgrade>().GetDataRow(p =>
                p.SceneId == sceneId && p.Level == burgerPriceLevel);
                var nextRow = GameEntry.DataTable.GetDataTable<DRPriceUpgrade>().GetDataRow(p =>
                p.SceneId == sceneId && p.Level == burgerPriceLevel + 1);
                
                // nextRow is used only while the current row is below 100 percent; at the
                // maximum it can be null and is not read.
                if (currentRow.UpgradePercentage < 1f)
                {
                    PriceUpgradePriceText.text = nextRow.Price.CustomString();
                    GoldenFactorSlider.value = currentRow.UpgradePercentage;
                    if(currentRow.UpgradePercentage == 0 && buttonClicked)
                    {
                        GameObject upgradeBar = this.GoldenFactorSlider.transform.Find("Fill Area/Image_Upgrade").gameObject;
                        DOTweenAnimation anim = upgradeBar.GetComponent<DOTweenAnimation>();
                        anim.DORestartById("Color_In");
                        SoundExtension.PlaySound(GameEntry.Sound, Constant.Sound.PSCUpgrade);
                    }
                    BurgerPriceFactorText.text = string.Format("x{0:F1}", currentRow.PriceFactor);

                    string originalStr = LocalizeFormatHelper.GetLocalizedString(upgradeGoldenFormat);
                    GoldenBurgerFactorText.text = LocalizeFormatHelper.FormatValue(originalStr, (int)(currentRow.GoldenBurger * 100f));
                }
                else
                {
                    BurgerPriceFactorText.text = string.Format("x{0:F1}", currentRow.PriceFactor);
                    string originalStr = LocalizeFormatHelper.GetLocalizedString(upgradeGoldenFormat);
                    GoldenBurgerFactorText.text = LocalizeFormatHelper.FormatValue(originalStr, (int)(currentRow.GoldenBurger * 100f));
                    GoldenFactorSlider.value = 1f;

                    PriceUpgradePriceText.gameObject.SetActive(false);
                    Transform maxTip = this.PriceButtonCont.transform.parent.Find("Panel_Max");
                    maxTip.gameObject.SetActive(true);
                    if (buttonClicked)
                    {
                        SoundExtension.PlaySound(GameEntry.Sound, Constant.Sound.PSCUpgrade);
                    }
                }
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
        }

        /// <summary>
        /// Public refresh for callers that change the score or coins, updating both the labels and
        /// which upgrade buttons can be afforded.
        /// </summary>
        public void UpdateScoreAndCoins()
        {
            UpdateScoreCoinsUI();
            UpdateButtonsStatus();
        }

        /// <summary>
        /// Labels are built from localized format strings when drawn, so a language change rereads
        /// the three headings and redraws every panel and level label.
        /// </summary>
        public void ChangeLanguage()
        {
            UpgradePriceText.text = LocalizeFormatHelper.GetLocalizedString("Upgrade_Price");
            UpgradeSpeedText.text = LocalizeFormatHelper.GetLocalizedString("Upgrade_Speed");
            UpgradeCustomerText.text = LocalizeFormatHelper.GetLocalizedString("Upgrade_Customer");

            UpdateBurgerButton();
            UpdateSpeedButton();
            UpdateCustomerButton();
            UpdateLockLevelText();
            UpdateLevelText();
        }

        /// <summary>
        /// Formats the Level_Level localized string with the stored player level.
        /// </summary>
        private void UpdateLevelText()
        {
            string originStr = LocalizeFormatHelper.GetLocalizedString("Level_Level");
            int level = GameEntry.PersistentData.GetPlayerLevel();
            levelText.text = LocalizeFormatHelper.FormatValue(originStr, level);
        }

        /// <summary>
        /// Lock labels are refreshed only below level 1, with the level that unlocks the panels,
        /// as GuideRefreshUI sets them.
        /// </summary>
        private void UpdateLockLevelText()
        {
            int level = GameEntry.PersistentData.GetPlayerLevel();
            if (level >= 1)
                return;
            Text text1 = PriceButtonCont.transform.parent.Find("Close_Image/Image_lock/Text").GetComponent<Text>();
            Text text2 = SpeedButtonCont.transform.parent.Find("Close_Image/Image_lock/Text").GetComponent<Text>();
            Text text3 = CustomerButtonCont.transform.parent.Find("Close_Image/Image_lock/Text").GetComponent<Text>();
            string originalStr = LocalizeFormatHelper.GetLocalizedString("Level_LV");
            text1.text = LocalizeFormatHelper.FormatValue(originalStr, 1);
            text2.text = LocalizeFormatHelper.FormatValue(originalStr, 1);
            text3.text = LocalizeFormatHelper.FormatValue(originalStr, 1);
        }

        /// <summary>
        /// Reads the target at its first step, then counts from startCoinCnt in whole-percent
        /// steps. For example, start 1000 and target 1500 at 0.1 seconds of 0.5 give 20 percent and
        /// show 1100. The decrease branch gives the same percentage, since Lerp(1, 0, 1 - t) equals
        /// t.
        /// </summary>
        private IEnumerator UpdateCoinsCo(float duration)
        {
            float time = 0;

            bool increase = true;
            BigInteger targetCoin = GameEntry.PersistentData.GetCoinCount();
            BigInteger orgCoin = startCoinCnt;
            BigInteger diff = targetCoin - startCoinCnt;
            if(diff < 0)
            {
                increase = false;
            }
            else if(diff == 0)
            {
                StopCoroutine(UpdateCoinsCo(0.5f));
                yield return null;
            }
            else
            {
                UIExtension.PlayCoinAnimation(this.coinCntText.GetComponentInChildren<Image>(), "Resource_Zoom");
            }
            

            while (time < duration)
            {
                time += Time.deltaTime;
                int percentage;
                if (increase)
                {
                    percentage = (int)(Mathf.Lerp(0, 1, time / duration) * 100);
                }
                else
                {
                    percentage = (int)(Mathf.Lerp(1, 0, 1 - (time / duration)) * 100);
                }
                // Multiplying before dividing keeps BigInteger precision. Dividing diff by 100
                // first would drop the low digits, so a diff of 50 would show no movement until
                // the final write.
                BigInteger coinDiff = diff * percentage / 100;
                coinCntText.text = (orgCoin + coinDiff).CustomString();
                yield return new WaitForEndOfFrame();
            }
            coinCntText.text = (orgCoin + diff).CustomString();
        }

        /// <summary>
        /// StartCoroutine runs the coroutine up to its first yield at once, so it reads the old
        /// startCoinCnt before the next line moves it forward. Reversing these two lines would make
        /// every animation start at the target.
        /// </summary>
        private void UpdateCoinText()
        {
            // An animation still running is stopped, so two coroutines never write the coin label.
            if (coinCoroutine != null)
            {
                StopCoroutine(coinCoroutine);
            }
            coinCoroutine = StartCoroutine(UpdateCoinsCo(0.5f));
            startCoinCnt = GameEntry.PersistentData.GetCoinCount();
        }

        public void UpdateDiamondText()
        {
            // Writes the stored count straight away, without the counting animation that
            // AddDiamond uses.
            diamondText.text = string.Format("{0}", GameEntry.PersistentData.GetDiamondCount());
        }

        /// <summary>
        /// Moves the level slider from its current value to value over duration seconds, one step
        /// per frame, then sets value exactly.
        /// </summary>
        private IEnumerator SetLevelSliderValue(float value, float duration)
        {
            float time = 0;
            float orgValue = levelSlider.value;
            while (time < duration)
            {
                time += Time.deltaTime;
                levelSlider.value = Mathf.Lerp(orgValue, value, time / duration);
                yield return new WaitForEndOfFrame();
            }
            levelSlider.value = value;
        }

        private void UpdateScoreCoinsUI()
        {
            BigInteger score = GameEntry.PersistentData.GetScore();
            
            UpdateCoinText();

            UpdateLevelText();
            // 当前等级
            int level = GameEntry.PersistentData.GetPlayerLevel();
            // Row id level + 1 holds the next level's target. When no such row exists the slider
            // and button are left as they are.
            DRPlayerLevel levelRow = GameEntry.DataTable.GetDataTable<DRPlayerLevel>().GetDataRow(level + 1);
            if (levelRow != null)
            {
                // At or past the target, the slider fills and hides, the level-up button appears
                // and the guide system receives PlayerCanLevelUP.
                if (score >= levelRow.Target)
                {
                    StartCoroutine(SetLevelSliderValue(1f, 0.2f));
                    
                    Transform button = levelSlider.transform.parent.Find("Image_Button");
                    levelSlider.gameObject.SetActive(false);
                    button.gameObject.SetActive(true);

                    SendToGuideSystemEvent ev = ReferencePool.Acquire<SendToGuideSystemEvent>();
                    ev.Type = GuideEventType.PlayerCanLevelUP;
                    GameEntry.Event.Fire(this, ev);
                }
                else if(score == (BigInteger)0)
                {
                    levelSlider.value = 0f;
                }
                else
                {
                    // A decimal holds only about 28 significant digits, so targets longer than 26
                    // digits are compared by leading digits instead of parsed whole.
                    int targetLength = levelRow.Target.Length();
                    float sliderValue = 0f;
                    if (targetLength > 26)
                    {
                        int scoreLength = score.Length();
                        // A score more than 3 digits shorter than the target is under 0.001 of it,
                        // so the slider stays at 0.
                        if (targetLength - scoreLength > 3)
                        {
                            sliderValue = 0f;
                        }
                        else
                        {
                            string targetStr = levelRow.Target.ToString();
                            string scoreStr = score.ToString();
                            // Both strings are cut to the same power of ten. For example, a target
                            // of 5 followed by 29 zeros (30 digits) and a score of 12 followed by
                            // 27 zeros (29 digits) give "500" and "12", so 12 / 500 = 0.024, the
                            // true ratio.
                            targetStr = targetStr.Substring(0, 2 + (targetLength - scoreLength));
                            scoreStr = scoreStr.Substring(0, 2);
                            sliderValue = float.Parse(scoreStr) / float.Parse(targetStr);
                        }
                    }
                    else
                    {
                        // Below that size the ratio is exact through decimal. For example, 250 and
                        // 1000 give 0.25.
                        decimal targetValue = decimal.Parse(levelRow.Target.ToString());
                        decimal scoreValue = decimal.Parse(score.ToString());
                        sliderValue = (float)(scoreValue / targetValue);
                    }
                    StartCoroutine(SetLevelSliderValue(sliderValue, 0.2f));
                }
            }
        }

        /// <summary>
        /// Shows the price labels again and hides Panel_Max before redrawing, because the Update
        /// methods only ever set the maxed-out state. It then replays the top frame and cancels any
        /// scheduled or visible right bonus.
        /// </summary>
        public void Clear()
        {
            this.CustomerUpgradePrice.gameObject.SetActive(true);
            Transform maxTip = this.CustomerButtonCont.transform.parent.Find("Panel_Max");
            maxTip.gameObject.SetActive(false);

            SpeedUpgradePriceText.gameObject.SetActive(true);
            maxTip = this.SpeedButtonCont.transform.parent.Find("Panel_Max");
            maxTip.gameObject.SetActive(false);
            
            PriceUpgradePriceText.gameObject.SetActive(true);
            maxTip = this.PriceButtonCont.transform.parent.Find("Panel_Max");
            maxTip.gameObject.SetActive(false);

            UpdateBurgerButton();
            UpdateSpeedButton();
            UpdateCustomerButton();
            UpdateButtonsStatus();

            DOTweenAnimation anim = ImgTopPanel.gameObject.GetComponent<DOTweenAnimation>();
            anim.DORewind();
            anim.DOPlayById("TopFrame_In");

            adTime = 0;
            this.RightAdCont.gameObject.SetActive(false);
            adTimeCnt = 0;
        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        /// <summary>
        /// Schedules, shows and times out the right bonus each frame, based on the player level and
        /// the current scene.
        /// </summary>
        protected override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
            int level = GameEntry.PersistentData.GetPlayerLevel();
            int maxUnlockLevel = GameEntry.PersistentData.GetMaxUnlockLevelId();
            // For example, allowAdLevel 3 means bonuses start at player level 4. They also need
            // the current scene id to be at most the highest unlocked one.
            if(level > allowAdLevel && adTime == 0 && GameEntry.PersistentData.GetCurrentLevel() <= maxUnlockLevel)
            {
                PrepareRightAd();
            }
            if(adTime != 0)
            {
                adTimeCnt += elapseSeconds;
            }
            // While nothing is scheduled both fields are 0, and 0 > 0 is false, so nothing
            // appears. The active check keeps a bonus that is already shown from being rebuilt
            // each frame.
            if(adTimeCnt > adTime && !RightAdCont.IsActive())
            {
                ShowRightAdButton();
            }
            // The fill drains linearly over rightAdDuration. With 10 seconds, the fill reaches 0.5
            // after 5 seconds and triggers the color change once, and reaches 0 after 10 seconds.
            if(RightAdProgress.fillAmount > 0 && rightAdTicking)
            {
                adDisTicker += elapseSeconds;
                RightAdProgress.fillAmount = Mathf.Lerp(1f, 0f, adDisTicker / rightAdDuration);
                if (RightAdProgress.fillAmount <= 0.5f && !BonusImageColorAnimFlag)
                {
                    BonusImageColorAnimFlag = true;
                    ShowBonusAdColorAnimation();
                }
                if (RightAdProgress.fillAmount <= 0f)
                {
                    // On timeout the bonus slides out, its button stops responding and the
                    // schedule resets, so OnUpdate picks a new delay next frame.
                    DoBonusOut();
                    rightAdTicking = false;
                    RightAdButton.interactable = false;
                    adTimeCnt = 0;
                    adTime = 0;
                }
            }
        }

        private void DoBonusOut()
        {
            DOTweenAnimation[] anims = this.RightAdCont.gameObject.GetComponentsInChildren<DOTweenAnimation>();
            DOTweenAnimation bonusOut = anims.FirstOrDefault(p => p.id == "BonusAD_Out");
            // The container is deactivated only when the out tween completes, so the slide-out
            // stays visible while it plays.
            bonusOut.tween.OnComplete(() => { this.RightAdCont.gameObject.SetActive(false); });
            bonusOut.DOPlayById("BonusAD_Out");
        }

        private void ShowRightAdButton()
        {
            int vipWeight = 10;
            int burgerWeight = 10;
            DRParam param = GameEntry.DataTable.GetDataTable<DRParam>().GetDataRow(p => p.Name == "Advertisement_Type");
            if (param != null)
            {
                string[] parts = param.Value.Split(new char[] { ',' });
                vipWeight = int.Parse(parts[0]);
                burgerWeight = int.Parse(parts[1]);
            }
            // Chooses VIP or burger with weights from "Advertisement_Type" as "vip,burger".
            // Range(0, a + b) gives a + b values, so VIP wins a of them. With the default 10,10
            // that is 10 in 20. During a challenge the boss holds the VIP's seat, so the burger is
            // chosen.
            int r = UnityEngine.Random.Range(0, vipWeight + burgerWeight);
            if(r < vipWeight && !Global.InChallenge)
            {
                vipBonus = true;
                ImgVipBonus.gameObject.SetActive(true);
                ImgBurgerBonus.gameObject.SetActive(false);
            }
            else
            {
                vipBonus = false;
                ImgVipBonus.gameObject.SetActive(false);
                ImgBurgerBonus.gameObject.SetActive(true);
            }
            // The countdown in OnUpdate begins only when the in tween starts playing, through the
            // OnPlay callback set in DoBonusAd_In.
            this.RightAdCont.gameObject.SetActive(true);
            RightAdButton.interactable = true;
            DoBonusAd_In();
        }

        /// <summary>
        /// Plays Color_Change on whichever bonus image ShowRightAdButton made visible.
        /// </summary>
        private void ShowBonusAdColorAnimation()
        {
            if (vipBonus)
            {
                DOTweenAnimation imgVipAnim = this.ImgVipBonus.gameObject.GetComponent<DOTweenAnimation>();
                imgVipAnim.DOPlayById("Color_Change");
            }
            else
            {
                DOTweenAnimation imgBurgerAnim = this.ImgBurgerBonus.gameObject.GetComponent<DOTweenAnimation>();
                imgBurgerAnim.DOPlayById("Color_Change");
            }
        }

        private void DoBonusAd_In()
        {
            // Resetting the flag and the fill lets the halfway color change and the drain run
            // again for this bonus.
            BonusImageColorAnimFlag = false;
            RightAdProgress.fillAmount = 1f;
            DOTweenAnimation[] anims = this.RightAdCont.gameObject.GetComponentsInChildren<DOTweenAnimation>();
            // Rewinding every tween, including a BonusAD_Out from the last bonus, returns the
            // container to its start pose before the in tween plays.
            foreach(var anim in anims)
            {
                anim.DORewind();
            }
            DOTweenAnimation bonusIn = anims.FirstOrDefault(p => p.id == "BonusAD_In");
            bonusIn.tween.OnPlay(() => { rightAdTicking = true; adDisTicker = 0; });
            bonusIn.DOPlayById("BonusAD_In");
        }

        /// <summary>
        /// Removes the three handlers added in OnOpen.
        /// </summary>
        protected override void OnClose(object userData)
        {
            base.OnClose(userData);
            GameEntry.Event.Unsubscribe(AdEarningEvent.EventId, OnGetAdEarning);
            GameEntry.Event.Unsubscribe(GiftBoughtEvent.EventId, OnGiftBought);
            GameEntry.Event.Unsubscribe(CommonEvent.EventId, _OnCommonEvent);
        }

        /// <summary>
        /// The task tip counts as shown when its object is active itself, whatever the state of its
        /// parents.
        /// </summary>
        public bool TaskTipShown()
        {
            return TaskTip.gameObject.activeSelf;
        }

        public void SwitchTaskTip(bool show)
        {
            TaskTip.gameObject.SetActive(show);
        }

        

        /// <summary>
        /// Sets visibility by player level and steers the upgrade guide. Below level 1 the upgrade
        /// panels are locked. After that, the three guide hands show until the first upgrade passes
        /// the guide step, and from then on the panel tweens are stopped.
        /// </summary>
        public void GuideRefreshUI()
        {
            int level = GameEntry.PersistentData.GetPlayerLevel();
            // The income button unlocks at level 2, the task button at 3, and the scene and shop
            // buttons at 5.
            TopButtonScene.gameObject.SetActive(level >= 5);
            TopButtonTask.gameObject.SetActive(level >= 3);
            TopButtonIncome.gameObject.SetActive(level >= 2);
            TopButtonShop.gameObject.SetActive(level >= 5);

            Text text1 = PriceButtonCont.transform.parent.Find("Close_Image/Image_lock/Text").GetComponent<Text>();
            Text text2 = SpeedButtonCont.transform.parent.Find("Close_Image/Image_lock/Text").GetComponent<Text>();
            Text text3 = CustomerButtonCont.transform.parent.Find("Close_Image/Image_lock/Text").GetComponent<Text>();

            PriceButtonCont.gameObject.SetActive(level >= 1);
            SpeedButtonCont.gameObject.SetActive(level >= 1);
            CustomerButtonCont.gameObject.SetActive(level >= 1);
            // The lock overlay is the Close_Image object, two parents above the label text, and is
            // shown only while the panels are hidden.
            text1.transform.parent.parent.gameObject.SetActive(level < 1);
            text2.transform.parent.parent.gameObject.SetActive(level < 1);
            text3.transform.parent.parent.gameObject.SetActive(level < 1);
            if(level < 1)
            {
                string originalStr = LocalizeFormatHelper.GetLocalizedString("Level_LV");
                text1.text = LocalizeFormatHelper.FormatValue(originalStr, 1);
                text2.text = LocalizeFormatHelper.FormatValue(originalStr, 1);
                text3.text = LocalizeFormatHelper.FormatValue(originalStr, 1);
            }
            else if(!GuideInstance.Instance.HasPassGuide(GuideStepEnum.PropertyLevelUp))
            {
                Hand1.gameObject.SetActive(true);
                Hand1.GetComponents<DOTweenAnimation>().FirstOrDefault(p => p.id == "Guide_In").DORestartById("Guide_In");
                Hand2.gameObject.SetActive(true);
                Hand2.GetComponents<DOTweenAnimation>().FirstOrDefault(p => p.id == "Guide_In").DORestartById("Guide_In");
                Hand3.gameObject.SetActive(true);
                Hand3.GetComponents<DOTweenAnimation>().FirstOrDefault(p => p.id == "Guide_In").DORestartById("Guide_In");
            }
            else
            {
                // Index 0 is a placeholder, and the loop reads indices 1 to 3.
                Transform[] transforms = new Transform[] { null, PriceButtonCont.transform,
                    SpeedButtonCont.transform, CustomerButtonCont.transform };
                for(int i = 1; i <= 3; i++)
                {
                    var anims = transforms[i].GetComponents<DOTweenAnimation>();
                    foreach(var anim in anims)
                    {   
                        // Each handler captures its own tween through a. Kill(true) first
                        // completes the tween, then onKill rewinds it, leaving each panel at its
                        // start pose.
                        DOTweenAnimation a = anim;
                        anim.tween.onKill = () =>
                        {
                            a.tween.Rewind(true);
                        };
                        anim.tween.Kill(true);
                    }
                }
            }
        }

        /// <summary>
        /// Only PlayerLevelUpgrade is handled, including the one this form fires from its own
        /// level-up button.
        /// </summary>
        private void _OnCommonEvent(object sender, GameEventArgs e)
        {
            CommonEvent ce = (CommonEvent)e;
            CommonEventType type = ce.EventType;
            switch (type)
            {
                case CommonEventType.PlayerLevelUpgrade:
                    GuideRefreshUI();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Acts only on a played GameFormRightAd video; a skipped or failed video grants nothing.
        /// vipBonus, set when the bonus was shown, chooses between ShowVipCustomer and
        /// ShowAdvBurger. The matching shown count is increased by one, and the stats event reports
        /// the source and the player level.
        /// </summary>
        void IAdSource.AdEvent(bool played, AdType adType)
        {
            switch (adType)
            {
                case AdType.GameFormRightAd:
                    if (played)
                    {
                        HBSDKManager sdkm = Global.SDKManager.GetComponent<HBSDKManager>();
                        CommonEvent ce = ReferencePool.Acquire<CommonEvent>();
                        if (vipBonus)
                        {
                            ce.EventType = CommonEventType.ShowVipCustomer;
                            int vipShownCount = GameEntry.PersistentData.GetVipShownCount();
                            GameEntry.PersistentData.SetVipShownCount(vipShownCount + 1);
                        }
                        else
                        {
                            ce.EventType = CommonEventType.ShowAdvBurger;
                            int superBurgerShownCount = GameEntry.PersistentData.GetSuperBurgerShownCnt();
                            GameEntry.PersistentData.SetSuperBurgerShownCnt(superBurgerShownCount + 1);
                        }
                        GameEntry.Event.Fire(this, ce);
                        if (vipBonus)
                        {
                            sdkm.RAdSource.source = "vip";
                        }
                        else
                        {
                            sdkm.RAdSource.source = "superBurger";
                        }
                        sdkm.RAdSource.level = GameEntry.PersistentData.GetPlayerLevel();
                        sdkm.SendEvent(SDKStatisticsEventType.RewardAd);
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
