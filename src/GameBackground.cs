/*
 * Runs the play scene for one level: it owns the vertical belt and the two horizontal belts,
 * registers work stations and line belts as they report ready, spawns common customers, VIPs and a
 * challenge boss, and routes finished bottles to whoever sits in the matching seat. A station's
 * bottle is queued by OnWantQueue and handed to the vertical belt each frame by AttachToTray. When
 * a tray hides, the bottle's CustomerIndex sends it to the left belt (below 3) or the right belt
 * (above 3), or serves it directly at seat 3. Customers are held in m_Persons by seat and are
 * removed once Person.GotEnough reports them satisfied. A super-drink round switches every
 * unlocked station and every belt to one cached drink until enough super drinks are served. OnShow
 * rebuilds the per-show collections and subscribes the event handlers that OnHide later removes.
 */
using DG;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using DG.Tweening.CustomPlugins;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Core;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;
using GameFramework;
using GameFramework.Event;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Schema;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityGameFramework.Runtime;

namespace SynoMex
{
    public class GameBackground : Entity
    {
        /// <summary>
        /// Line belts registered through OnCommonEvent. This list is never cleared in OnHide, so
        /// belts from an earlier show stay listed, and the Contains check on registration keeps
        /// each belt in it only once.
        /// </summary>
        private readonly List<LineConveyor> m_LineConveyors = new List<LineConveyor>(6);
        /// <summary>
        /// Work stations in the order their WorkStationReady events arrive. GetWorkStation and
        /// UpgradePlayerLevel rely on these positions. The list is cleared in OnHide, so stations
        /// must register again on the next show.
        /// </summary>
        private readonly List<WorkStation> m_WorkStations = new List<WorkStation>();
        private string WorkTableLockedFormat = "WorkTable_Locked";
        private string WorkTableOpenFormat = "WorkTable_Open";

        /// <summary>
        /// These three belts are null until InitConveyor first runs. That is why InitConveyor
        /// null-checks them before calling Show, and after a hide the same components are found
        /// again and reused.
        /// </summary>
        private VerticalConveyor m_VerticalConveyor;
        private HorizontalConveyor m_HorLeftConveyor;
        private HorizontalConveyor m_HorRightConveyor;

        /// <summary>
        /// Bottles that stations have asked to send, paired with their station. Each pair stays
        /// here until the vertical belt accepts it in AttachToTray.
        /// </summary>
        private List<Pair<WorkStation, Bottle>> _bottleList;

        /// <summary>
        /// Pool of bottle-out effects, reused by ShowBurgerOutEffect and grown whenever no pooled
        /// effect is free. OnHide destroys every entry.
        /// </summary>
        List<GameObject> particleList;
        List<GameObject> touchParticleList;
        private List<GameObject> touchSceneParticleList;
        /// <summary>
        /// Starts at -1 after ResetData, which makes the first spawn wait zero seconds. The normal
        /// spawn loop runs while it is below 4. The first batch therefore runs five times (-1
        /// through 3) and each later batch, restarted at 0, runs four times.
        /// </summary>
        private int customerFlag;
        /// <summary>
        /// Maps a seat to the person in it. Common customers use seats 0, 1, 2, 4, 5 and 6, and
        /// seat 3 holds either a boss or a VIP.
        /// </summary>
        private Dictionary<int, Person> m_Persons;
        private List<UnityEngine.UI.Button> buttonList;
        /// <summary>
        /// Its Second GameObject is destroyed both by DestroyDynamicBurger and, for every entry, by
        /// OnHide.
        /// </summary>
        private Dictionary<int, Pair<int, GameObject>> boardBurgerList;

        private Dictionary<int, int> MakingFlags;
        /// <summary>
        /// Minimum number of seconds between interstitial ads that are not triggered by a level-up.
        /// OnShow sets it to 60 unless the parameter table overrides it.
        /// </summary>
        private int IntAdInterval;
        /// <summary>
        /// A value of 0 means a VIP's wanted count comes from its own customer row. Any other value
        /// replaces that row's value per station, as computed in OnCustomerReady.
        /// </summary>
        private int VipLevelupBurgerCnt = 0;
        private Dictionary<int, string> LevelStarImageNames;

        /// <summary>
        /// Table row for the player's current level, reloaded in ResetData. Its Id filters the
        /// super drinks, VIPs and board drinks that can appear.
        /// </summary>
        private DRScene mScene;
        private Coroutine challengeCor;
        private Coroutine customerCor;

        /// <summary>
        /// The super drink chosen for the current round. It stays set until the round-end check in
        /// OnPlateGotTarget clears it, so a second ShowSuperDrinkBottle call during a round keeps
        /// the same drink.
        /// </summary>
        private DRDrink _cachedSuperDrink;
        /// <summary>
        /// Super drinks served in the current round. It is incremented both by plates reaching a
        /// seat and by trays served at seat 3.
        /// </summary>
        private int _superDrinkCounter;
        /// <summary>
        /// How many super drinks each unlocked station must deliver. The round ends when the served
        /// count reaches this value times _unlockedWorkStationCount.
        /// </summary>
        private int _superDrinkCount = 0;
        /// <summary>
        /// Unlocked stations counted when the round started. It is not recounted if more stations
        /// unlock during the round.
        /// </summary>
        private int _unlockedWorkStationCount;

        /// <summary>
        /// Builds the star-image name table once for the entity's lifetime. Per-show state is
        /// rebuilt separately in ResetData.
        /// </summary>
        protected override void OnInit(object userData)
        {
            base.OnInit(userData);
            LevelStarImageNames = new Dictionary<int, string>();
            LevelStarImageNames.Add(0, "S_image_one_star");
            LevelStarImageNames.Add(1, "S_image_two_star");
            LevelStarImageNames.Add(2, "S_image_three_star");
            LevelStarImageNames.Add(3, "S_image_four_star");
            LevelStarImageNames.Add(4, "S_image_five_star");
        }

        /// <summary>
        /// The order of steps matters. ResetData must come first because the coroutines and
        /// handlers started below use the fresh collections, and the belts must exist
        /// (InitConveyor) before the customer coroutine and per-frame AttachToTray reach them.
        /// </summary>
        protected override void OnShow(object userData)
        {
            base.OnShow(userData);
            ResetData();
            GameBackgroundData data = (GameBackgroundData)userData;
            // The challenge timer runs only when the show data asks for it. EndChallenge can stop
            // it early.
            if (data.StartChallenge)
                challengeCor = StartCoroutine(ChallengeCo());

            CommonEvent bgreadyEvent = ReferencePool.Acquire<CommonEvent>();
            bgreadyEvent.EventType = CommonEventType.BackgroundReady;
            GameEntry.Event.Fire(this, bgreadyEvent);

            // Every subscription here has a matching Unsubscribe in OnHide. Adding a handler in
            // one place requires adding it in the other.
            GameEntry.Event.Subscribe(WantQueueEvent.EventId, OnWantQueue);
            GameEntry.Event.Subscribe(CustomerReadyEvent.EventId, OnCustomerReady);
            GameEntry.Event.Subscribe(PlateGotTargetEvent.EventId, OnPlateGotTarget);
            GameEntry.Event.Subscribe(BackgroundCommonEvent.EventId, OnCommonEvent);
            GameEntry.Event.Subscribe(BurgerUpgradeEvent.EventId, OnBoardBurgerChanged);
            GameEntry.Event.Subscribe(TrayHideEvent.EventId, OnTrayHide);

            // InitConveyor shows only the line belts already listed. Stations and new line belts
            // join later, through their ready events handled in OnCommonEvent.
            InitWorkStation();
            InitConveyor();

            // The coin multiplier is reset to 1 on every show.
            BurgerUtility.CoinTimes = 1;
            customerCor = StartCoroutine(StartProductCustomer());
            StartCoroutine(StartPlayTimeSend());
            UpdateSuperDrinkCount();

            // Starting the ad clock here means a non-level-up interstitial cannot appear until
            // IntAdInterval seconds after the scene is shown.
            Global.IntAdShowTime = DateTime.Now;
            DRParam dRParam = GameEntry.DataTable.GetDataTable<DRParam>().GetDataRow(p => p.Name == "Advertisement_Interstitial");
            IntAdInterval = 60;
            if (dRParam != null)
            {
                // int.Parse throws if the table value is not a whole number.
                IntAdInterval = int.Parse(dRParam.Value);
            }
        }

        /// <summary>
        /// Stopping the timer means ChallengeOver is never fired for this run. If no challenge was
        /// started, the call does nothing.
        /// </summary>
        public void EndChallenge()
        {
            if (challengeCor != null)
            {
                StopCoroutine(challengeCor);
            }
        }


        /// <summary>
        /// Fires ChallengeOver after the configured number of seconds, 60 by default. For example,
        /// a Challenge_Time of "90" yields ninety one-second waits before the event is fired.
        /// </summary>
        private IEnumerator ChallengeCo()
        {
            int seconds = 60;
            DRParam param = GameEntry.DataTable.GetDataTable<DRParam>().GetDataRow(p => p.Name == "Challenge_Time");
            if (param != null)
            {
                seconds = int.Parse(param.Value);
            }
            // The wait is split into one-second steps rather than one long wait. The total delay
            // is the same.
            for (int i = 0; i < seconds; i++)
            {
                yield return new WaitForSeconds(1f);
            }
            CommonEvent challengeOverEvent = ReferencePool.Acquire<CommonEvent>();
            challengeOverEvent.EventType = CommonEventType.ChallengeOver;
            GameEntry.Event.Fire(this, challengeOverEvent);
        }

        /// <summary>
        /// Computes the VIP bonus count from the saved VIP level and pushes it to every registered
        /// station.
        /// </summary>
        public void UpdateVipBurgerCnt()
        {
            int vipLevel = GameEntry.PersistentData.GetVipLevel();
            // VIP levels 0 and 1 give no bonus. Higher levels read Quantity from the DRVipLevel
            // row keyed by that level.
            if (vipLevel > 1)
            {
                DRVipLevel dRVipLevel = GameEntry.DataTable.GetDataTable<DRVipLevel>().GetDataRow(vipLevel);
                VipLevelupBurgerCnt = dRVipLevel.Quantity;
            }
            else
            {
                VipLevelupBurgerCnt = 0;
            }
            // Only stations already registered receive the value. OnCommonEvent calls this method
            // again whenever a new station registers.
            foreach (var item in m_WorkStations)
            {
                item.UpdateVipLevelupBurgerCnt(VipLevelupBurgerCnt);
            }
        }

        /// <summary>
        /// Reads the per-station super-drink quota that the round-end check in OnPlateGotTarget
        /// uses.
        /// </summary>
        public void UpdateSuperDrinkCount()
        {
            _superDrinkCount = Global.SuperDrinkWanted();
        }

        /// <summary>
        /// Replaces the per-show collections with new ones, so nothing carries over from a previous
        /// show except the line belt and main belt references.
        /// </summary>
        void ResetData()
        {
            // A value of -1 makes the first customer appear with no delay (see
            // StartProductCustomer).
            customerFlag = -1;
            int sceneId = GameEntry.PersistentData.GetCurrentLevel();
            mScene = GameEntry.DataTable.GetDataTable<DRScene>().GetDataRow(sceneId);
            buttonList = new List<UnityEngine.UI.Button>(6);
            particleList = new List<GameObject>(10);
            touchParticleList = new List<GameObject>(5);
            touchSceneParticleList = new List<GameObject>(5);
            boardBurgerList = new Dictionary<int, Pair<int, GameObject>>(6);
            MakingFlags = new Dictionary<int, int>(6);
            m_Persons = new Dictionary<int, Person>();
            _bottleList = new List<Pair<WorkStation, Bottle>>(20);
        }

        /// <summary>
        /// Plays a bottle-out effect above the bottle, at a fixed height of y 4.9.
        /// </summary>
        private void ShowBurgerOutEffect(Bottle bottle)
        {
            GameObject effect = null;
            foreach (var obj in particleList)
            {
                var ps = obj.GetComponent<ParticleSystem>();
                // A pooled effect is reused when its particle system is either still emitting or
                // fully stopped.
                if (ps.isEmitting || ps.isStopped)
                {
                    effect = obj;
                    Vector3 pos = bottle.transform.position;
                    pos.y = 4.9f;
                    obj.transform.position = pos;
                    ps.Play();
                    break;
                }
            }
            // The asset loads asynchronously. If several calls arrive before a load finishes, each
            // one instantiates its own effect, and every instance is added to the pool.
            if (effect == null)
            {
                GameEntry.Resource.LoadAsset(AssetUtility.GetEffectAssets("P_BurgerClear"), new GameFramework.Resource.LoadAssetCallbacks((string assetName, object asset, float duration, object userData) =>
                {
                    GameObject prefab = asset as GameObject;
                    GameObject effect2 = Instantiate(prefab);
                    particleList.Add(effect2);
                    Vector3 pos2 = bottle.transform.position;
                    pos2.y = 4.9f;
                    effect2.transform.position = pos2;
                    var ps = effect2.GetComponent<ParticleSystem>();
                    ps.Play();
                }));
            }
        }

        /// <summary>
        /// Returns the nearest ancestor of go that carries a UGuiForm, or null if the walk reaches
        /// a root without finding one.
        /// </summary>
        GameObject GetRootUIForm(GameObject go)
        {
            GameObject rootUI = null;
            GameObject temp;
            // The loop checks each object's parent, never go itself. If go is already a root, the
            // loop does not run and the method returns null.
            for (temp = go; temp.transform.parent != null; temp = temp.transform.parent.gameObject)
            {
                var formLogic = temp.transform.parent.GetComponent<UGuiForm>();
                if (formLogic != null)
                {
                    rootUI = temp.transform.parent.gameObject;
                    break;
                }
            }
            return rootUI;
        }

        /// <summary>
        /// Plays a touch effect at a click. Clicks on a UI form get a UI effect parented to that
        /// form at the screen position, and every other click gets a scene effect at the matching
        /// world point.
        /// </summary>
        void ShowTouchEffect(Vector2 pos, GameObject uiParent)
        {
            GameObject effect = null;
            bool isInSceneClick = false;
            // A hit object that is not under a UGuiForm counts as a scene click, the same as
            // clicking on nothing.
            if (uiParent != null)
            {
                GameObject rootUIObj = GetRootUIForm(uiParent);
                if (rootUIObj != null)
                {
                    foreach (var obj in touchParticleList)
                    {
                        if (obj == null)
                            continue;
                        ParticleSystem ps = obj.GetComponent<ParticleSystem>();
                        if (ps == null)
                            continue;
                        if (ps.isEmitting || ps.isStopped)
                        {
                            effect = obj;
                            effect.transform.SetParent(rootUIObj.transform);
                            obj.transform.position = pos;
                            ps.Play();
                            break;
                        }
                    }

                    touchParticleList.Remove(null);
                    if (effect == null)
                    {
                        GameEntry.Resource.LoadAsset(AssetUtility.GetEffectAssets("P_Touch"), new GameFramework.Resource.LoadAssetCallbacks((string assetName, object asset, float duration, object userData) =>
                        {
                            GameObject prefab = asset as GameObject;
                            GameObject effect2 = Instantiate(prefab);
                            touchParticleList.Add(effect2);
                            effect2.transform.SetParent(rootUIObj.transform);
                            effect2.transform.position = pos;
                            ParticleSystem ps = effect2.GetComponent<ParticleSystem>();
                            ps.Play();
                        }));
                    }
                }
                else
                {
                    isInSceneClick = true;
                }
            }
            else
            {
                isInSceneClick = true;
            }
            // The scene pool is separate from the UI pool, so a UI effect is never moved out of
            // its form into world space.
            if (isInSceneClick)
            {
                // The Vector2 position converts with z set to 0, and the effect's z is then set to
                // 0 as well.
                Vector3 sceneV = Camera.main.ScreenToWorldPoint(pos);
                foreach (var obj in touchSceneParticleList)
                {
                    ParticleSystem ps = obj.GetComponent<ParticleSystem>();
                    if (ps.isEmitting || ps.isStopped)
                    {
                        effect = obj;
                        obj.transform.position = new Vector3(sceneV.x, sceneV.y, 0f);
                        ps.Play();
                        break;
                    }
                }

                if (effect == null)
                {
                    GameEntry.Resource.LoadAsset(AssetUtility.GetEffectAssets("P_Touch_Scene"), new GameFramework.Resource.LoadAssetCallbacks((string assetName, object asset, float duration, object userData) =>
                    {
                        GameObject prefab = asset as GameObject;
                        GameObject effect2 = Instantiate(prefab);
                        touchSceneParticleList.Add(effect2);
                        effect2.transform.position = new Vector3(sceneV.x, sceneV.y, 0f);
                        ParticleSystem ps = effect2.GetComponent<ParticleSystem>();
                        ps.Play();
                    }));
                }
            }

           
        }

        /// <summary>
        /// Starts a super-drink round. It picks or reuses a super drink, switches every unlocked
        /// station and its belt to that drink, and puts every belt into its special mode.
        /// </summary>
        public void ShowSuperDrinkBottle()
        {
            _superDrinkCounter = 0;
            // The eligible drinks are all super drinks whose SceneId is not above the current
            // scene's Id.
            if (_cachedSuperDrink == null)
            {
                DRDrink[] superDrinks = GameEntry.DataTable.GetDataTable<DRDrink>().GetDataRows(p => p.IsSuperDrink == 1 && p.SceneId <= mScene.Id);
                // Random.Range with floats can return exactly 1. With four eligible drinks, v = 1
                // gives i = 4, which the check below clamps to 3.
                float v = UnityEngine.Random.Range(0f, 1f);
                int i = (int)(v * superDrinks.Length);
                if (i == superDrinks.Length)
                {
                    i--;
                }
                _cachedSuperDrink = superDrinks[i];
            }
            // The unlocked stations are counted here so the round-end threshold matches the number
            // of stations that actually switched to the super drink.
            _unlockedWorkStationCount = 0;
            foreach (var item in m_WorkStations)
            {
                if (item.IsUnlocked())
                {
                    item.StartSuperDrink();
                    item.Conveyor.SwitchToSuperDrinkBottle(_cachedSuperDrink, _superDrinkCount);
                    _unlockedWorkStationCount++;
                }
            }
            foreach (var item in m_LineConveyors)
            {
                item.StartAdvBurger();
            }
            m_VerticalConveyor.StartAdvBurger();
            m_HorLeftConveyor.StartAdvBurger();
            m_HorRightConveyor.StartAdvBurger();
        }

        /// <summary>
        /// Handles a bottle reaching a seat's plate: the customer is served, may leave, and the
        /// bottle entity is hidden.
        /// </summary>
        private void OnPlateGotTarget(object sender, GameEventArgs e)
        {
            PlateGotTargetEvent plateTargetEvent = (PlateGotTargetEvent)e;
            int index = plateTargetEvent.Bottle.CustomerIndex;
            // Only seats 0 through 6 are served here. A bottle with any other index skips straight
            // to the round-end check.
            if (index >= 0 && index < 7)
            {
                ShowBurgerOutEffect(plateTargetEvent.Bottle);
                int customerIndex = plateTargetEvent.Bottle.CustomerIndex;
                // An empty seat means the customer left before the bottle arrived.
                if (!m_Persons.ContainsKey(customerIndex))
                {
                    // The bottle's index is rewritten instead: 7 for seats above 3 and -1 for the
                    // others.
                    plateTargetEvent.Bottle.CustomerIndex = customerIndex > 3 ? 7 : -1;
                }
                else
                {
                    Person customer = m_Persons[plateTargetEvent.Bottle.CustomerIndex];
                    BurgerCheckOutEvent burgerCheckoutEvent = ReferencePool.Acquire<BurgerCheckOutEvent>();
                    burgerCheckoutEvent.IsGolden = plateTargetEvent.Bottle.IsGolden;
                    burgerCheckoutEvent.Drink = plateTargetEvent.Bottle.Drink;
                    GameEntry.Event.Fire(this, burgerCheckoutEvent);
                    customer.GotABottle(plateTargetEvent.Bottle.Drink, plateTargetEvent.Bottle.IsGolden);
                    if (plateTargetEvent.Bottle.Drink.IsSuperDrink == 1)
                    {
                        _superDrinkCounter++;
                    }
                    if (customer.GotEnough())
                    {
                        CustomerLeave(m_Persons[plateTargetEvent.Bottle.CustomerIndex]);
                        if (Global.InChallenge)
                        {
                            UpdatePlatesTarget();
                        }
                        m_Persons.Remove(plateTargetEvent.Bottle.CustomerIndex);
                    }
                }

                // The bottle entity is hidden for every seat from 0 to 6, whether or not a
                // customer received it.
                GameEntry.Entity.HideEntity(plateTargetEvent.Bottle.Id);
            }

            // Ends the super-drink round. For example, with a quota of 2 and 3 unlocked stations,
            // the round ends when the sixth super drink is served. The counter being above 0 keeps
            // the round from ending when no round is running.
            if (_superDrinkCounter > 0 && _superDrinkCounter >= _superDrinkCount * _unlockedWorkStationCount)
            {
                _superDrinkCounter = 0;
                _unlockedWorkStationCount = 0;
                _cachedSuperDrink = null;
                foreach (var item in m_LineConveyors)
                {
                    item.AdvBurgerEnd();
                }

                foreach (var item in m_WorkStations)
                {
                    item.StopSuperDrink();
                }

                m_HorLeftConveyor.AdvBurgerEnd();
                m_HorRightConveyor.AdvBurgerEnd();
                m_VerticalConveyor.AdvBurgerEnd();
            }
        }

        /// <summary>
        /// Asks each station to refresh its bottle targets after a seat changes during a challenge.
        /// Outside a challenge the method does nothing.
        /// </summary>
        private void UpdatePlatesTarget()
        {
            if (!Global.InChallenge)
            {
                return;
            }
            foreach (WorkStation workStation in m_WorkStations)
            {
                workStation.UpdateBottleIndex();
            }
        }

        /// <summary>
        /// Counts the stations whose IsUnlocked returns true. This is the per-station multiplier
        /// for customer demand.
        /// </summary>
        int UnlockedWorkStationCount()
        {
            int cnt = 0;
            for (int i = 0; i < m_WorkStations.Count; i++)
            {
                if (m_WorkStations[i].IsUnlocked())
                {
                    cnt++;
                }
            }
            return cnt;
        }

        public void UpdateMainConveyorSpeed()
        {
            m_VerticalConveyor.UpdateSpeedAndGap();
            m_HorLeftConveyor.UpdateSpeedAndGap();
            m_HorRightConveyor.UpdateSpeedAndGap();
        }

        public void UpgradePlayerLevel()
        {
            // Station 0 is skipped. Every station that the level reaches is enabled, as on a
            // restart.
            for (int i = 1; i < m_WorkStations.Count; i++)
            {
                if (m_WorkStations[i].CanUnlock())
                {
                    m_WorkStations[i].UpdateEnableStatus();
                }
            }
        }

        /// <summary>
        /// Only a Customer gets the leaving flag; a Boss passed here is left alone. The departure
        /// completes when that customer fires CustomerReady again with the flag set, and
        /// OnCustomerReady then hides it.
        /// </summary>
        void CustomerLeave(Person person)
        {
            if (person is Customer)
            {
                Customer customer = (Customer)person;
                customer.SetLeavingFlag();
            }
        }

        /// <summary>
        /// Registers child entities attached to this background: bosses and VIPs take seat 3, trays
        /// go to the vertical belt, and common customers take their own seat.
        /// </summary>
        protected override void OnAttached(EntityLogic childEntity, UnityEngine.Transform parentTransform, object userData)
        {
            base.OnAttached(childEntity, parentTransform, userData);
            // Dictionary.Add throws if the seat is already taken, so seat 3 must be free when a
            // boss or VIP attaches.
            if (childEntity is Boss)
            {
                Boss boss = (Boss)childEntity;
                // Slot 3 is shared by the challenge boss and the VIP. No VIP is offered during a
                // challenge, so both are never present at once.
                m_Persons.Add(3, boss);
            }
            else if (childEntity is Tray)
            {
                m_VerticalConveyor.AttachTray(childEntity as Tray);
            }
            else
            {
                // Any child that is neither a Boss nor a Tray is cast to Customer, and the cast
                // throws for any other type.
                Customer customer = (Customer)childEntity;
                if (customer.IsVip)
                {
                    // The VIP gets target position 4.5 before it is sent to its seat.
                    customer.SetTargetPosition(4.5f);
                    m_Persons.Add(3, customer);
                }
                else
                {
                    // The seat index was chosen in ShowCustomer from the free common seats, so it
                    // should not already be in use.
                    m_Persons.Add(customer.CustomerIndex, customer);
                }
                // A customer is sent to its seat only after it has been registered in m_Persons.
                customer.GoSeat();
            }
        }

        /// <summary>
        /// Spawns one common customer in a random free common seat. For a challenge, the customer
        /// also gets a task picked from that challenge.
        /// </summary>
        void ShowCustomer(DRChallenge challenge)
        {
            // Seat 3 is left out because it belongs to the boss or VIP.
            int[] indices = new int[6] { 0, 1, 2, 4, 5, 6 };
            List<int> totalIndices = new List<int>(indices);
            for (int i = 0; i < m_Persons.Count; i++)
            {
                totalIndices.Remove(m_Persons.Keys.ElementAt(i));
            }
            // The integer overload of Random.Range excludes its upper bound. For example, with
            // seats 1 and 4 taken, the free list is {0, 2, 5, 6} and v ranges from 0 to 3.
            int v = UnityEngine.Random.Range(0, totalIndices.Count);
            int index = totalIndices[v];
            // Always the first non-VIP customer row. A challenge's customer gets one of its tasks.
            var customer = GameEntry.DataTable.GetDataTable<DRCustomer>().GetDataRows(p => !p.IsVip).FirstOrDefault();
            // The chosen seat index is passed as the last argument.
            CustomerData data = new CustomerData(GameEntry.Entity.GenerateSerialId(), 5, Id, false, customer.Id, index);
            data.ChallengeTask = challenge != null ? DRChallengeTask.Pick(challenge.Id) : null;
            GameEntry.Entity.ShowCustomer(data);
        }

        /// <summary>
        /// Spawns a random VIP among the VIP rows whose ShowFlag is not above the current scene Id,
        /// always in seat 3, and records the first time each VIP is shown.
        /// </summary>
        public void ShowVipCustomer()
        {
            int sceneId = mScene.Id;
            float v = UnityEngine.Random.Range(0f, 1f);
            DRCustomer[] vips = GameEntry.DataTable.GetDataTable<DRCustomer>().GetDataRows(p => p.IsVip && p.ShowFlag <= sceneId);
            // Uses the same clamp as ShowSuperDrinkBottle, for the case where v is exactly 1.
            int i = (int)(v * vips.Length);
            if (i == vips.Length)
            {
                i--;
            }
            int resTypeId = vips[i].EntityId; 
            DRCustomer dRCustomer = GameEntry.DataTable.GetDataTable<DRCustomer>().GetDataRow(p => p.EntityId == resTypeId);

            GameEntry.Entity.ShowCustomer(new CustomerData(GameEntry.Entity.GenerateSerialId(), resTypeId, Id, true, dRCustomer.Id, 3));
            // The shown flag is written only the first time this VIP appears.
            if (!GameEntry.PersistentData.VipShown(dRCustomer.Id))
            {
                GameEntry.PersistentData.SetVipShown(dRCustomer.Id);
            }
        }

        /// <summary>
        /// Reports whether the common seats are full.
        /// </summary>
        private bool NoRoomForCommonCustomer()
        {
            // Worked example with a maximum of 4: four persons with nobody in seat 3 means full;
            // four persons including a seat-3 boss or VIP means there is still room, because seat
            // 3 does not use a common slot; five persons is always full.
            int totalCnt = BurgerUtility.MaxCustomerNumber();
            if (m_Persons.Count > totalCnt)
                return true;
            else if(m_Persons.Count == totalCnt)
            {
                if (!m_Persons.Keys.Contains(3))
                    return true;                
            }

            return false;
        }

        /// <summary>
        /// Reports play time once every 60 seconds for as long as the coroutine runs.
        /// </summary>
        IEnumerator StartPlayTimeSend()
        {
            while (true)
            {
                yield return new WaitForSeconds(60f);
                Global.SendPlayTimeEvent();
            }
        }

        /// <summary>
        /// Produces arrivals. In a challenge it shows the boss and then the challenge's
        /// sub-customers at random intervals. Otherwise it spawns customers in batches at a rate
        /// derived from BurgerUtility.CustomerRatio.
        /// </summary>
        IEnumerator StartProductCustomer()
        {
            if (Global.InChallenge)
            {
                // Waits one frame before reading the current challenge and showing the boss.
                yield return new WaitForEndOfFrame();
                DRChallenge challenge = DRChallenge.CurrentChallenge();
                if (challenge != null)
                {
                    BossData bossData = new BossData(GameEntry.Entity.GenerateSerialId(), challenge.PrefabId, Id, challenge);
                    GameEntry.Entity.ShowBoss(bossData);
                    yield return new WaitForEndOfFrame();
                }
                // This path ends when the challenge has no sub-customers or when all of them have
                // been shown.
                if (challenge != null && challenge.SubRoleCount > 0)
                {
                    DRParam param = GameEntry.DataTable.GetDataTable<DRParam>().GetDataRow(p => p.Name == "Challenge_CustomeShow");
                    string[] values = param.Value.Split(',');
                    // The parameter holds "min,max" in seconds. For example, "10,20" gives a first
                    // delay of 10 to 19 seconds, because the upper bound is excluded.
                    int seconds = UnityEngine.Random.Range(int.Parse(values[0]), int.Parse(values[1]));
                    yield return new WaitForSeconds(seconds);
                    // The loop ends once the shared Global count reaches SubRoleCount.
                    while (challenge.SubRoleCount > Global.ChallengeCommonUserCnt)
                    {
                        // If the seats are full, this interval passes without a spawn and nothing
                        // is counted, so the customer is retried after the next wait.
                        if (!NoRoomForCommonCustomer())
                        {
                            ShowCustomer(challenge);
                            Global.ChallengeCommonUserCnt++;
                        }
                        // SubTargetDuration is also a "min,max" pair in seconds, read anew on each
                        // pass.
                        values = challenge.SubTargetDuration.Split(',');

                        seconds = UnityEngine.Random.Range(int.Parse(values[0]), int.Parse(values[1]));
                        yield return new WaitForSeconds(seconds);
                    }
                }
            }
            else
            {
                // Each pass waits 60 / ratio seconds, except the very first pass after ResetData.
                // For example, a ratio of 2 means a customer is tried every 30 seconds.
                while (customerFlag < 4)
                {
                    float ratio = BurgerUtility.CustomerRatio();
                    float second = 60f / ratio;
                    // The check for customerFlag == -1 gives the first customer after a show no
                    // delay.
                    yield return new WaitForSeconds(customerFlag == -1 ? 0f : second);
                    if (!NoRoomForCommonCustomer())
                    {
                        ShowCustomer(null);
                    }

                    customerFlag++;
                }
                // Resets the counter to 0 so each later batch has four tries, each after a full
                // interval.
                customerFlag = 0;
                if (customerCor != null)
                {
                    StopCoroutine(customerCor);
                }
                // The loop continues as a new coroutine, and customerCor is replaced so OnHide
                // stops the newest one.
                customerCor = StartCoroutine(StartProductCustomer());
            }
        }

        /// <summary>
        /// Each frame, queued bottles are offered to the vertical belt, and then a new touch or
        /// left click plays a touch effect.
        /// </summary>
        protected override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
            // AttachToTray runs before input handling, once per frame while the entity updates.
            AttachToTray();

            // On touch devices only the first touch, and only its Began phase, triggers an effect;
            // otherwise a left mouse press does.
            if (UnityEngine.Input.touchSupported)
            {
                if (UnityEngine.Input.touches.Length > 0)
                {
                    if (UnityEngine.Input.touches[0].phase == TouchPhase.Began)
                    {
                        GameObject go = Global.ClickObject(UnityEngine.Input.GetTouch(0).position);
                        ShowTouchEffect(UnityEngine.Input.touches[0].position, go);
                    }
                }
            }
            else
            {
                if (UnityEngine.Input.GetMouseButtonDown(0))
                {
                    GameObject go = Global.ClickObject(Input.mousePosition);
                    ShowTouchEffect(Input.mousePosition, go);
                }
            }
        }

        /// <summary>
        /// Handles CustomerReady from three kinds of sender: a boss arriving, a customer arriving,
        /// and a customer back from leaving.
        /// </summary>
        private void OnCustomerReady(object sender, GameEventArgs e)
        {
            // For a boss, every unlocked station starts producing for seat 3.
            if (sender is Boss)
            {
                for (int i = 0; i < m_WorkStations.Count; i++)
                {
                    if (m_WorkStations[i].IsUnlocked())
                    {
                        m_WorkStations[i].StartNext(3, sender as Person);
                    }
                }
                return;
            }
            Customer customer = (Customer)sender;
            // A customer with its leaving flag set is being cleared out. For a VIP, every belt and
            // station first leaves VIP mode.
            if (customer.GetLeavingFlag())
            {
                if (customer.IsVip)
                {
                    foreach (var item in m_LineConveyors)
                    {
                        item.VipLeave();
                    }
                    foreach (var item in m_WorkStations)
                    {
                        item.VipLeave();
                    }
                    m_VerticalConveyor.VipLeave();
                    m_HorLeftConveyor.VipLeave();
                    m_HorRightConveyor.VipLeave();
                }
                // The entity is hidden only if it is still valid, so a customer that was already
                // hidden is skipped.
                if (GameEntry.Entity.IsValidEntity(customer.Entity))
                    GameEntry.Entity.HideEntity(customer.Id);
            }
            else
            {
                // An arriving customer wants one burger per unlocked station. A VIP's count is
                // then replaced below.
                customer.WantBurgerCount = UnlockedWorkStationCount();
                if (customer.IsVip)
                {
                    if (VipLevelupBurgerCnt == 0)
                    {
                        // For example, with 3 unlocked stations: a VIP row BurgerCount of 2 gives
                        // 6 when there is no VIP bonus, while a VIP bonus of 4 gives 12.
                        customer.WantBurgerCount = UnlockedWorkStationCount() * customer.DRCustomer.BurgerCount;
                    }
                    else
                    {
                        customer.WantBurgerCount = UnlockedWorkStationCount() * VipLevelupBurgerCnt;
                    }
                    foreach (var item in m_LineConveyors)
                    {
                        item.VipShown(customer.DRCustomer);
                    }
                    foreach (var item in m_WorkStations)
                    {
                        item.VipShown(customer.DRCustomer);
                    }
                    m_VerticalConveyor.VipShown(customer.DRCustomer);
                    m_HorLeftConveyor.VipShown(customer.DRCustomer);
                    m_HorRightConveyor.VipShown(customer.DRCustomer);
                }
                // Only unlocked stations start working for the customer's seat.
                for (int i = 0; i < m_WorkStations.Count; i++)
                {
                    if (m_WorkStations[i].IsUnlocked())
                    {
                        m_WorkStations[i].StartNext(customer.CustomerIndex, customer);
                    }
                }
            }
        }

        /// <summary>
        /// Tears down what OnShow and play created: effects, customers, board objects and belts,
        /// and it unsubscribes every handler.
        /// </summary>
        protected override void OnHide(object userData)
        {
            base.OnHide(userData);
            // Stations are cleared so they register again on the next show. Line belts are only
            // hidden, not removed.
            m_WorkStations.Clear();
            foreach (var obj in particleList)
            {
                Destroy(obj);
            }
            foreach (var obj in touchParticleList)
            {
                Destroy(obj);
            }
            foreach (var obj in touchSceneParticleList)
            {
                Destroy(obj);
            }
            if (customerCor != null)
            {
                StopCoroutine(customerCor);
            }
            // Only persons whose entity still exists are hidden. Afterwards the seat map is
            // emptied regardless.
            foreach (KeyValuePair<int, Person> kvp in m_Persons)
            {
                if (GameEntry.Entity.GetEntity(kvp.Value.Id) != null)
                {
                    GameEntry.Entity.HideEntity(kvp.Value.Id);
                }
            }
            m_Persons.Clear();
            // The board objects are destroyed, but the dictionary itself is replaced by the next
            // ResetData.
            foreach (KeyValuePair<int, Pair<int, GameObject>> kvp in boardBurgerList)
            {
                Destroy(kvp.Value.Second);
            }

            // The main belts must have been created by InitConveyor before this runs.
            foreach (var item in m_LineConveyors)
            {
                item.Hide();
            }
            m_VerticalConveyor.Hide();
            m_HorLeftConveyor.Hide();
            m_HorRightConveyor.Hide();

            GameEntry.Event.Unsubscribe(WantQueueEvent.EventId, OnWantQueue);
            GameEntry.Event.Unsubscribe(CustomerReadyEvent.EventId, OnCustomerReady);
            GameEntry.Event.Unsubscribe(PlateGotTargetEvent.EventId, OnPlateGotTarget);
            GameEntry.Event.Unsubscribe(BurgerUpgradeEvent.EventId, OnBoardBurgerChanged);
            GameEntry.Event.Unsubscribe(TrayHideEvent.EventId, OnTrayHide);
            GameEntry.Event.Unsubscribe(BackgroundCommonEvent.EventId, OnCommonEvent);
        }

        /// <summary>
        /// Registers stations and line belts as they report ready.
        /// </summary>
        private void OnCommonEvent(object sender, GameEventArgs e)
        {
            BackgroundCommonEvent backgroundEvent = (BackgroundCommonEvent)e;
            if (backgroundEvent.EventType == BackEventType.WorkStationReady)
            {
                // Stations are not checked for duplicates here. Every registration recomputes and
                // pushes the VIP bonus, so late stations get it too.
                m_WorkStations.Add((WorkStation)sender);
                UpdateVipBurgerCnt();
            }
            else if (backgroundEvent.EventType == BackEventType.LineConveyorReady && !m_LineConveyors.Contains((LineConveyor)sender))
            {
                // A belt shown again with its background reports again; it is kept once.
                m_LineConveyors.Add((LineConveyor)sender);
            }
        }

        #region 建筑与传送带
        /// <summary>
        /// Records which bottle is filling at the station when it asks to be queued. AttachToTray
        /// later hands that pair to the vertical belt.
        /// </summary>
        private void OnWantQueue(object sender, GameEventArgs e)
        {
            WorkStation workStation = sender as WorkStation;
            // The bottle is read at the moment of the event and is not looked up again later.
            Bottle bottle = workStation.GetFillingBottle();
            _bottleList.Add(new Pair<WorkStation, Bottle>(workStation, bottle));
        }
        #endregion

        /// <summary>
        /// Sends the enter-game statistics event once, guarded by a flag held in Global rather than
        /// in this entity.
        /// </summary>
        public void StartGame()
        {
            // Because the flag is global, showing this background again does not resend the event.
            if (!Global.GameStartEventSent)
            {
                Global.GameStartEventSent = true;
                HBSDKManager sdk = Global.SDKManager.GetComponent<HBSDKManager>();
                sdk.EnterGame.status = 1;
                sdk.SendEvent(SDKStatisticsEventType.EnterGame);
            }
        }

        /// <summary>
        /// Shows any belts kept from a previous show, then finds the main belt objects by scene
        /// path and adds or reuses their conveyor components.
        /// </summary>
        private void InitConveyor()
        {
            // On the first show these fields are still null, so only line belts can be shown at
            // this point.
            if (m_HorLeftConveyor != null)
            {
                m_HorLeftConveyor.Show();
            }
            if (m_HorRightConveyor != null)
            {
                m_HorRightConveyor.Show();
            }
            if (m_VerticalConveyor != null)
            {
                m_VerticalConveyor.Show();
            }
            foreach (var item in m_LineConveyors)
            {
                item.Show();
            }

            // All three paths must exist in the loaded scene; otherwise Find returns null and the
            // lines below throw.
            GameObject conveyorObj = GameObject.Find("MainConvoyer/Convoyer_Bottom");
            GameObject horizontalLeftObj = GameObject.Find("TopSell/Convoyer_Horizontal_Left/Convoyer_Horizontal_Left_Main");
            GameObject horizontalRightObj = GameObject.Find("TopSell/Convoyer_Horizontal_Right/Convoyer_Horizontal_Right_Main");

            SpriteRenderer spriteRenderer = horizontalLeftObj.GetComponent<SpriteRenderer>();
            m_VerticalConveyor = conveyorObj.GetOrAddComponent<VerticalConveyor>();
            m_VerticalConveyor.Direction = ConveyorDirection.DownToUp;
            m_VerticalConveyor.ParentEntity = this;
            // The target is the top edge of the left horizontal belt's sprite. For example, a
            // centre y of 3 and a sprite height of 1 give a target y of 3.5.
            m_VerticalConveyor.TargetPosition = new Vector3(0f, horizontalLeftObj.transform.position.y + spriteRenderer.size.y / 2f, 0f);
            
            // GetOrAddComponent reuses the component on later shows, so each belt object carries
            // only one conveyor component.
            m_HorLeftConveyor = horizontalLeftObj.GetOrAddComponent<HorizontalConveyor>();
            m_HorRightConveyor = horizontalRightObj.GetOrAddComponent<HorizontalConveyor>();
        }


        #region 解锁/汉堡升级
        /// <summary>
        /// Converts an upgraded drink's Id into its position among the current scene's non-super
        /// drinks sorted by Id, then refreshes the board at that position.
        /// </summary>
        private void OnBoardBurgerChanged(object sender, GameEventArgs e)
        {
            BurgerUpgradeEvent upgradeEvent = (BurgerUpgradeEvent)e;
            int sceneId = mScene.Id;
            // For example, with ids 101, 102 and 105, an upgrade of drink 105 gives index 2.
            var sortedBurgers = GameEntry.DataTable.GetDataTable<DRDrink>().GetDataRows(p => p.SceneId == sceneId && p.IsSuperDrink == 0).OrderBy(p => p.Id);
            int index = 0;
            // An Id that is not found leaves index at 0.
            for (int i = 0; i < sortedBurgers.Count(); i++)
            {
                if (upgradeEvent.BurgerId == sortedBurgers.ElementAt(i).Id)
                {
                    index = i;
                    break;
                }
            }
            // The index is the drink's rank in the sorted list, as traced above.
            UpdateBoardBurgerAtIndex(index);
        }

        void UpdateBoardBurgerAtIndex(int index)
        {
        }

        public void ChangeLanguage()
        {
            for (int i = 0; i < m_WorkStations.Count; i++)
            {
                m_WorkStations[i].ChangeLanguage();
            }
        }

        void UpdateBoardBurger()
        {
            for (int i = 0; i < m_WorkStations.Count; i++)
            {
                UpdateBoardBurgerAtIndex(i);
            }
        }

        /// <summary>
        /// Destroys and forgets the board object at index. An index that is not in the dictionary
        /// is ignored.
        /// </summary>
        void DestroyDynamicBurger(int index)
        {
            if (!boardBurgerList.ContainsKey(index))
            {
                return;
            }
            Destroy(boardBurgerList[index].Second);
            boardBurgerList.Remove(index);
        }
        #endregion

        private void InitWorkStation()
        {
        }

        /// <summary>
        /// Refreshes the level-up board only on stations whose IsUnlocked returns true.
        /// </summary>
        public void UpdateWorkstationBoard()
        {
            for (int i = 0; i < m_WorkStations.Count; i++)
            {
                if (m_WorkStations[i].IsUnlocked())
                {
                    m_WorkStations[i].UpdateLevelUpBoard();
                }
            }
        }


        /// <summary>
        /// Shows an interstitial ad unless ads are disabled or the player level is too low. A
        /// level-up always shows one; other triggers need IntAdInterval seconds to have passed
        /// since the last one.
        /// </summary>
        public void ShowInterstitialAd(bool isLevelup, int flag)
        {
            if (GameEntry.PersistentData.NoAdFlag())
            {
                return;
            }
            // With the default requirement of 3, a player at level 3 sees no ad and a player at
            // level 4 does.
            int requirement = 3;
            DRParam dRParam = GameEntry.DataTable.GetDataTable<DRParam>().GetDataRow(p => p.Name == "Advertisement_level");
            if (dRParam != null)
            {
                requirement = int.Parse(dRParam.Value);
            }
            // The level check comes after the no-ads check, so players without ads never reach the
            // SDK.
            if (GameEntry.PersistentData.GetPlayerLevel() <= requirement)
            {
                return;
            }
            HBSDKManager sdk = Global.SDKManager.GetComponent<HBSDKManager>();

            bool showFlag = false;
            // A level-up skips the interval check but still restarts the ad clock.
            if (isLevelup)
            {
                sdk.ShowIntAd();
                showFlag = true;
                Global.IntAdShowTime = DateTime.Now;
            }
            else
            {
                // The comparison is strictly greater. With a 60-second interval, an ad at exactly
                // 60 seconds is skipped.
                if ((DateTime.Now - Global.IntAdShowTime).TotalSeconds > IntAdInterval)
                {
                    sdk.ShowIntAd();
                    showFlag = true;
                    Global.IntAdShowTime = DateTime.Now;
                }
            }
            if (showFlag)
            {
                // The flag maps to an ad source: 0 is "levelup", 1 is "burgerLevelup", and any
                // other value is "sceneUpgrade".
                if (flag == 0)
                {
                    sdk.IAdSource.source = "levelup";
                }
                else if (flag == 1)
                {
                    sdk.IAdSource.source = "burgerLevelup";
                }
                else
                {
                    sdk.IAdSource.source = "sceneUpgrade";
                }
                sdk.SendEvent(SDKStatisticsEventType.InterstAd);
            }
        }

        /// <summary>
        /// The index follows registration order, and an index outside the list throws.
        /// </summary>
        public WorkStation GetWorkStation(int index)
        {
            return m_WorkStations[index];
        }

        /// <summary>
        /// Returns 9 regardless of how many belts are registered.
        /// </summary>
        public int ConveyorCount()
        {
            return 9;
        }

        /// <summary>
        /// Routes the bottle of a hiding tray by seat: left belt, direct service at seat 3, or
        /// right belt. It then releases the tray.
        /// </summary>
        protected void OnTrayHide(object sender, GameEventArgs args)
        {
            Tray tray = sender as Tray;
            // An empty tray is only returned to the vertical belt.
            if (tray.Bottle == null)
            {
                m_VerticalConveyor.HideTray(tray);
                return;
            }

            int index = tray.Bottle.CustomerIndex;
            // Negative indices also go left. For example, a bottle rewritten to -1 in
            // OnPlateGotTarget takes this path.
            if (index < 3)
            {
                m_HorLeftConveyor.PutBottleOnConveyor(tray.Bottle);
            }
            else if (index == 3)
            {
                // A seat-3 bottle is never put on a belt; it is shown out and hidden here.
                ShowBurgerOutEffect(tray.Bottle);
                GameEntry.Entity.HideEntity(tray.Bottle.Id);
                Person person = null;
                int plateIndex = 0;
                // In a challenge, the boss is looked up by IsBoss across all seats rather than by
                // the bottle's index.
                if (Global.InChallenge)
                {
                    foreach (var item in m_Persons)
                    {
                        if (item.Value.IsBoss())
                        {
                            person = item.Value;
                            plateIndex = item.Key;
                            break;
                        }
                    }
                }
                else
                {
                    // Outside a challenge, slot 3 may already be empty: a VIP that got enough
                    // has left, and the bottle is then only hidden.
                    m_Persons.TryGetValue(tray.Bottle.CustomerIndex, out person);
                    plateIndex = tray.Bottle.CustomerIndex;
                }
                // If no person is found, the bottle is hidden without being counted.
                if (person != null)
                {
                    person.GotABottle(tray.Bottle.Drink, tray.Bottle.IsGolden);
                    if (tray.Bottle.Drink.IsSuperDrink == 1)
                    {
                        _superDrinkCounter++;
                    }
                    BurgerCheckOutEvent burgerCheckoutEvent = ReferencePool.Acquire<BurgerCheckOutEvent>();
                    burgerCheckoutEvent.IsGolden = tray.Bottle.IsGolden;
                    burgerCheckoutEvent.Drink = tray.Bottle.Drink;
                    GameEntry.Event.Fire(this, burgerCheckoutEvent);
                    // A satisfied boss stays as an entity and only triggers the station
                    // retargeting. A satisfied VIP or customer is sent away. Either way, the seat
                    // entry is removed.
                    if (person.GotEnough())
                    {
                        if (!Global.InChallenge)
                        {
                            CustomerLeave(person);
                        }
                        else
                        {
                            UpdatePlatesTarget();
                        }
                        m_Persons.Remove(plateIndex);
                    }
                }
            }
            else if(index > 3)
            {
                // Indices above 3 go right, including 7 after the rewrite in OnPlateGotTarget.
                m_HorRightConveyor.PutBottleOnConveyor(tray.Bottle);
            }
            // Every tray that carried a bottle is returned to the vertical belt, whichever way the
            // bottle went.
            m_VerticalConveyor.HideTray(tray);
        }

        /// <summary>
        /// Offers each queued bottle to the vertical belt. Bottles that are accepted leave the
        /// queue, and their station is told the bottle is out.
        /// </summary>
        protected void AttachToTray()
        {
            // Accepted pairs are collected first and removed after the loop, because removing from
            // _bottleList during its foreach would throw.
            List<Pair<WorkStation, Bottle>> removeList = new List<Pair<WorkStation, Bottle>>(_bottleList.Count);
            int index = 0;
            foreach (Pair<WorkStation, Bottle> pair in _bottleList)
            {
                bool res = m_VerticalConveyor.QueueBottle(pair.First, pair.Second);
                if (res)
                {
                    removeList.Add(pair);
                }
                index++;
            }
            // A bottle the belt refuses stays queued and is offered again next frame.
            foreach (var pair in removeList)
            {
                if (_bottleList.Contains(pair))
                {
                    _bottleList.Remove(pair);
                }
                // BurgerOut is called only after the belt has accepted that station's bottle.
                pair.First.BurgerOut();
            }
        }
    }
}
