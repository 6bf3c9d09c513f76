/*
 * Drives one reusable customer entity from spawn to exit. OnShow resets the per-visit state, then
 * either dresses a normal customer in random parts or starts a VIP's entry tween, and sets a
 * target. OnUpdate moves the customer each frame while goSeat is set and fires CustomerReadyEvent
 * whenever a target is reached. On a normal customer's seat arrival, a demand panel is built with
 * one slot per wanted drink; each GotABottle call then ticks the next slot, pops a coin label and
 * counts the drink, or under a challenge task adds to the challenge value instead. SetLeavingFlag
 * sends the customer out, and OnHide tears down the panel and restores position and sorting order
 * for the next show.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using GameFramework;
using GameFramework.Event;
using GameFramework.Resource;
using UnityEngine;
using System.Globalization;

namespace SynoMex
{
    /// <summary>
    /// 客人
    /// </summary>
    public class Customer : Person
    {
        /// <summary>
        /// Built up by GotABottle under a challenge task, either as a count of matching drinks or
        /// as their coin value. It is set to zero in OnShow and compared with the task target in
        /// GotEnough.
        /// </summary>
        private BigInteger challengeValue;        //挑战值
        /// <summary>
        /// 挑战任务
        /// </summary>
        public DRChallengeTask ChallengeTask { get; private set; }
        /// <summary>
        /// 顾客索引
        /// </summary>
        public int CustomerIndex { get; set; }  // 当前座位上的索引
        /// <summary>
        /// An x coordinate for walking customers and leaving VIPs, but a y coordinate while a VIP
        /// is arriving. OnUpdate treats it as reached within 0.001.
        /// </summary>
        private float targetPos;
        /// <summary>
        /// While true, OnUpdate moves the customer toward targetPos each frame; it is cleared on
        /// arrival.
        /// </summary>
        private bool goSeat;

        /// <summary>
        /// Offset that SetOrder adds to every child sprite's sorting order. It is computed once per
        /// visit from the customer count and reused by ResetOrder and OnHide.
        /// </summary>
        private int sortingOrderCnt;
        private bool isLeaving;
        /// <summary>
        /// Step length in world units per frame, not per second. For example, at 0.02 a walk of 6
        /// units takes 300 frames.
        /// </summary>
        private float Speed;

        /// <summary>
        /// 是否VIP
        /// </summary>
        public bool IsVip { get; private set; }
        
        public DRCustomer DRCustomer { get; private set; } 
        private GameObject burgerPanel;
        /// <summary>
        /// One demand slot per wanted drink, in order. GotABottle ticks the slot at index
        /// gotBurgerCount before incrementing it.
        /// </summary>
        private List<GameObject> wantBurgerList;

        /// <summary>
        /// Resting position: the walking bob oscillates around its y, and OnHide moves the instance
        /// back here. For a VIP it is taken when the entry tween completes.
        /// </summary>
        private Vector3 orgPos;

        /// <summary>
        /// The loaded eye and mouth sprites are kept so ChangeImageCo can set them again.
        /// </summary>
        private Sprite mouthSprite;
        private DRParts mouthPart;
        private Sprite eyeSprite;
        private DRParts eyePart;

        /// <summary>
        /// Direction of the walking bob. It flips each time y comes within 0.001 of orgPos.y plus
        /// or minus 0.1.
        /// </summary>
        private bool movingUp = false;
        private float lerpX = 0;
        /// <summary>
        /// True when a normal customer spawned at x of 0 or less. SetLeavingFlag then sends them
        /// out at x = 7, so they keep walking the same way.
        /// </summary>
        private bool leftToRight;

        #region 改变图片
        /// <summary>
        /// 改变图片
        /// </summary>
        /// <returns></returns>
        private IEnumerator ChangeImageCo()
        {
            // Waits 0.1 seconds, then sets the eye and mouth renderers to the sprites stored by
            // OnShow's load callbacks. Those stay null until the loads have finished.
            GameObject eyeObj = this.transform.Find("Head/Face/Eye").gameObject;
            SpriteRenderer eyeSr = eyeObj.GetComponent<SpriteRenderer>();

            GameObject mouthObj = this.transform.Find("Head/Face/Mouth").gameObject;
            SpriteRenderer mouthSr = mouthObj.GetComponent<SpriteRenderer>();

            yield return new WaitForSeconds(0.1f);
            mouthSr.sprite = mouthSprite;
            eyeSr.sprite = eyeSprite;
        }
        #endregion

        #region Other

        /// <summary>
        /// 是否可以结账
        /// </summary>
        public override bool GotEnough()
        {
            // With a challenge task, the customer is done once challengeValue reaches the task
            // target; otherwise, once drinks received reach WantBurgerCount. gotBurgerCount only
            // grows in the branch of GotABottle that runs without a task.
            if (Global.InChallenge && ChallengeTask != null)
            {
                return challengeValue >= ChallengeTask.Target;
            }
            return gotBurgerCount >= WantBurgerCount;
        }

        public override void GotABottle(DRDrink drink,bool isGolden)
        {
            // With a task, a drink only feeds challengeValue: no slot is ticked, no coin label
            // appears and gotBurgerCount stays put. The first matching branch wins. Golden
            // variants need a golden drink, and star variants match the drink's star level instead
            // of its id. For example, under a BurgerPrice task whose SpecialValue equals the drink
            // id, each such drink adds its DrinkCoin value and other drinks add nothing.
            if (ChallengeTask != null)
            {
                //挑战值
                if (ChallengeTask.Type == ChallengeType.BurgerCount && drink.Id == ChallengeTask.SpecialValue)
                {
                    this.challengeValue += 1;
                }
                else if (ChallengeTask.Type == ChallengeType.BurgerPrice && drink.Id == ChallengeTask.SpecialValue)
                {
                    this.challengeValue += BurgerUtility.DrinkCoin(drink,isGolden);
                }
                else if (isGolden && ChallengeTask.Type == ChallengeType.GoldenBurgerCount && drink.Id == ChallengeTask.SpecialValue)
                {
                    this.challengeValue += 1;
                }
                else if (isGolden && ChallengeTask.Type == ChallengeType.GoldenBurgerPrice && drink.Id == ChallengeTask.SpecialValue)
                {
                    this.challengeValue += BurgerUtility.DrinkCoin(drink,true);
                }
                else if (ChallengeTask.Type == ChallengeType.StarBurgerCount && drink.DrinkStar() == ChallengeTask.SpecialValue)
                {
                    this.challengeValue += 1;
                }
                else if (ChallengeTask.Type == ChallengeType.StarBurgerPrice && drink.DrinkStar() == ChallengeTask.SpecialValue)
                {
                    this.challengeValue += BurgerUtility.DrinkCoin(drink, isGolden);
                }
            }
            else
            {
                // Normal customers tick the next demand slot; VIPs have no panel and restart their
                // eat animation instead.
                if (!IsVip)
                {
                    //贩卖机订单
                    if (wantBurgerList != null && wantBurgerList.Count > gotBurgerCount)
                    {
                        // The count check above skips the tick while the slots are not yet built,
                        // because they are created only after the seat-arrival tween and an asset
                        // load.
                        GameObject go = wantBurgerList.ElementAt(gotBurgerCount);
                        var findItem = go.transform.Find("Image_Finish");
                        findItem.gameObject.SetActive(true);
                    }
                }
                else
                {
                    Animation animation = this.GetComponent<Animation>();
                    // Stopping the clip first means nothing is playing when PlayQueued runs, so
                    // the clip starts over from the beginning.
                    if (animation.IsPlaying(DRCustomer.EatAnimation))
                    {
                        animation.Stop(DRCustomer.EatAnimation);
                    }
                    animation.PlayQueued(DRCustomer.EatAnimation);
                }
                
                gotBurgerCount++;

                
                // Spawns a coin popup under the customer once the prefab loads. The popup plays
                // Point_In and destroys itself when its Point_ZoomOut tween completes.
                ItemResourceHelper.SharedInstance().LoadBurgerPoint((GameObject go) =>
                {
                    GameObject pointObj = GameObject.Instantiate(go, this.transform);
                    if (IsVip)
                    {
                        // VIP popups sit 0.5 units lower than the prefab's own offset.
                        pointObj.transform.localPosition -= new Vector3(0, 0.5f, 0);
                    }
                    UnityEngine.UI.Text moneyText = pointObj.GetComponentInChildren<UnityEngine.UI.Text>();

                    DOTweenAnimation[] animations = pointObj.GetComponents<DOTweenAnimation>();
                    var pointIn = animations.FirstOrDefault(p => p.id == "Point_In");
                    var zoomOut = animations.FirstOrDefault(p => p.id == "Point_ZoomOut");

                    //事件
                    zoomOut.tween.OnComplete(() =>
                    {
                        GameObject.Destroy(pointObj);
                    });

                    // Super drinks show the advert coin amount instead of the drink's value.
                    // Either number passes through a string into BigInteger so that CustomString
                    // can format it.
                    if (drink.IsSuperDrink == 1)
                    {
                        moneyText.text = new BigInteger(BurgerUtility.AdvBurgerCoin().ToString()).CustomString();
                    }
                    else
                    {
                        moneyText.text = new BigInteger(BurgerUtility.DrinkCoin(drink,isGolden).ToString()).CustomString();
                    }
                    pointIn.DOPlayById("Point_In");
                });
            }
        }

        public void SetTargetPosition(float position)
        {
            targetPos = position;
        }

        public void SetLeavingFlag()
        {
            // A VIP exits on a random side with even odds. A normal customer exits at x = 7 if it
            // came from the left, and at -7 otherwise.
            if (IsVip)
            {
                var val = UnityEngine.Random.Range(0f, 1f);
                if (val > 0.5f)
                {
                    SetTargetPosition(-7f);
                }
                else
                {
                    SetTargetPosition(7f);
                }
            }
            else
            {
                if (!leftToRight)
                {
                    SetTargetPosition(-7f);
                }
                else
                {
                    SetTargetPosition(7f);
                }
            }
            isLeaving = true;
            // Setting goSeat again restarts movement. OnUpdate then also calls ResetOrder and
            // fires CustomerReadyEvent a second time on reaching the exit point.
            SetGoSeat();
            // Demand_Finish plays only if the panel's asset load has already finished.
            if (burgerPanel != null)
            {
                DOTweenAnimation dot = burgerPanel.GetComponentsInChildren<DOTweenAnimation>().FirstOrDefault(p => p.id == "Demand_Finish");
                //箭头
                dot.DOPlayById("Demand_Finish");
            }
            
        }
        public bool GetLeavingFlag()
        {
            return isLeaving;
        }
        #endregion

        #region Unity

        protected override void OnShow(object userData)
        {
            // Every per-visit field is reset here because the same instance is shown again after
            // being hidden.
            base.OnShow(userData);
            
            sortingOrderCnt = 0;
            goSeat = false;
            burgerPanel = null;
            gotBurgerCount = 0;
            setOrderFlag = false;
            resetOrderFlag = false;
            isLeaving = false;
            mouthPart = null;
            mouthSprite = null;
            eyePart = null;
            eyeSprite = null;
            challengeValue = (BigInteger)0L;
            // userData must be a CustomerData; the cast throws otherwise.
            CustomerData customerData = (CustomerData)userData;
            ChallengeTask = customerData.ChallengeTask;
            //customer
            DRCustomer = GameEntry.DataTable.GetDataTable<DRCustomer>().GetDataRow(customerData.DRCustomerId);
            //speed
            Speed = 0.02f;
            // Looks up the walking step in the parameter table by row name.
            var data = GameEntry.DataTable.GetDataTable<DRParam>().GetDataRow(p => p.Name == "Customer_Movement");
            if (data != null)
            {
                // The table writes a dot for decimals whatever the device's culture. If the row is
                // missing, 0.02 is kept.
                Speed = float.Parse(data.Value, CultureInfo.InvariantCulture);
            }
            //IsVip
            IsVip = customerData.IsVip;
            if (IsVip)
            {
                // A VIP enters through its DOTweenAnimation. orgPos is recorded only when that
                // tween completes, so the bob later centres on the post-entry position.
                var vipInTween = this.GetComponent<DOTweenAnimation>();
                vipInTween.tween.OnComplete(() => {
                    orgPos = this.transform.position;
                });
                vipInTween.DOPlayById("VIP_In");
                //播放第一帧
                Animation anim = this.GetComponent<Animation>();
                // Samples frame zero of every animation state and then disables the state, so the
                // sprites show each clip's first pose without playing it.
                foreach (AnimationState state in anim)
                {
                    anim.Play(state.name);
                    state.time = 0.0f;
                    state.enabled = true;
                    anim.Sample();
                    state.enabled = false;
                }
            }
            else
            {
                // Counted here and uncounted in OnHide; SetOrder reads this count to size the
                // sorting offset.
                Global.IncreaseCustomerCount();
                //personal info.
                int sex = 0;
                // Picks sex 1 or 2 with even odds. Parts rows with Sex 0 fit both.
                var val = UnityEngine.Random.Range(0f, 1f);
                if (val < 0.5f)
                {
                    sex = 1;
                }
                else
                {
                    sex = 2;
                }
                int sceneId = GameEntry.PersistentData.GetCurrentLevel();
                // Each category only offers parts unlocked at or below the current level. The
                // integer form of Range excludes its upper bound, so index falls in 0 to count
                // minus 1. A category with no matching row makes ElementAt throw.
                var parts = GameEntry.DataTable.GetDataTable<DRParts>().GetDataRows(p => p.PartCategory == DRParts.CustomerPartCategory.Eye && (p.Sex == 0 || p.Sex == sex) && p.SceneId <= sceneId);
                int count = parts.Count();
                int index = UnityEngine.Random.Range(0, count);
                eyePart = parts.ElementAt(index);
                ItemResourceHelper.SharedInstance().LoadCustomerRes(eyePart.Image, delegate (Sprite sp)
                {
                    GameObject go = this.transform.Find("Face/Eye").gameObject;
                    SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
                    this.eyeSprite = sp;
                    sr.sprite = sp;
                });

                parts = GameEntry.DataTable.GetDataTable<DRParts>().GetDataRows(p => p.PartCategory == DRParts.CustomerPartCategory.Hair && (p.Sex == 0 || p.Sex == sex) && p.SceneId <= sceneId);
                count = parts.Count();
                index = UnityEngine.Random.Range(0, count);
                ItemResourceHelper.SharedInstance().LoadCustomerRes(parts.ElementAt(index).Image, delegate (Sprite sp)
                {
                    GameObject go = this.transform.Find("Face/Hair_Front").gameObject;
                    SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
                    sr.sprite = sp;
                });

                // Only sex 2 gets a back-hair sprite, from the second image of the same hair row.
                // Otherwise it is cleared so a reused instance drops its old sprite.
                if(sex == 2 && parts.ElementAt(index).SecondImage != null)
                {
                    ItemResourceHelper.SharedInstance().LoadCustomerRes(parts.ElementAt(index).SecondImage, delegate (Sprite sp)
                    {
                        GameObject go = this.transform.Find("Face/Hair_Back").gameObject;
                        SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
                        sr.sprite = sp;
                    });
                }
                else
                {
                    GameObject go = this.transform.Find("Face/Hair_Back").gameObject;
                    SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
                    sr.sprite = null;
                }

                parts = GameEntry.DataTable.GetDataTable<DRParts>().GetDataRows(p => p.PartCategory == DRParts.CustomerPartCategory.Mouth && (p.Sex == 0 || p.Sex == sex) && p.SceneId <= sceneId);
                count = parts.Count();
                index = UnityEngine.Random.Range(0, count);
                mouthPart = parts.ElementAt(index);
                ItemResourceHelper.SharedInstance().LoadCustomerRes(mouthPart.Image, (Sprite sp) =>
                {
                    var go = this.transform.Find("Face/Mouth").gameObject;
                    SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
                    this.mouthSprite = sp;
                    sr.sprite = sp;
                });


                parts = GameEntry.DataTable.GetDataTable<DRParts>().GetDataRows(p => p.PartCategory == DRParts.CustomerPartCategory.Clothes && (p.Sex == 0 || p.Sex == sex) && p.SceneId <= sceneId);
                count = parts.Count();
                index = UnityEngine.Random.Range(0, count);
                ItemResourceHelper.SharedInstance().LoadCustomerRes(parts.ElementAt(index).Image, delegate (Sprite sp)
                {
                    GameObject go = this.transform.Find("Body/Shirt").gameObject;
                    SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
                    sr.sprite = sp;
                });

                parts = GameEntry.DataTable.GetDataTable<DRParts>().GetDataRows(p => p.PartCategory == DRParts.CustomerPartCategory.Trousers && (p.Sex == 0 || p.Sex == sex) && p.SceneId <= sceneId);
                count = parts.Count();
                index = UnityEngine.Random.Range(0, count);
                ItemResourceHelper.SharedInstance().LoadCustomerRes(parts.ElementAt(index).Image, delegate (Sprite sp)
                {
                    GameObject go = this.transform.Find("Body/Trousers").gameObject;
                    SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
                    sr.sprite = sp;
                });


                // The glasses sprite is cleared first so a reused instance does not keep an old
                // pair. About half of customers then get a new pair.
                GameObject glassesObj = this.transform.Find("Face/Glasses").gameObject;
                SpriteRenderer glassesSr = glassesObj.GetComponent<SpriteRenderer>();
                glassesSr.sprite = null;
                val = UnityEngine.Random.Range(0f, 1f);
                if (val < 0.5f)
                {
                    parts = GameEntry.DataTable.GetDataTable<DRParts>().GetDataRows(p => p.PartCategory == DRParts.CustomerPartCategory.Glass && (p.Sex == 0 || p.Sex == sex) && p.SceneId <= sceneId);
                    count = parts.Count();
                    index = UnityEngine.Random.Range(0, count);
                    ItemResourceHelper.SharedInstance().LoadCustomerRes(parts.ElementAt(index).Image, (Sprite sp) =>
                    {
                        var go = this.transform.Find("Face/Glasses").gameObject;
                        SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
                        sr.sprite = sp;
                    });
                }

                // Seats 0 to 2 spawn on the left and higher seats on the right, by mirroring x
                // when the spawn is on the wrong side. For example, spawn x = 7 for seat 1 becomes
                // -7.
                if (customerData.SeatIndex < 3)
                {
                    if (this.transform.position.x > 0.0f)
                    {
                        var pos = this.transform.position;
                        pos.x *= -1;
                        this.transform.position = pos;
                    }
                }
                else
                {
                    if (this.transform.position.x < 0.0f)
                    {
                        var pos = this.transform.position;
                        pos.x *= -1;
                        this.transform.position = pos;
                    }
                }
                // A spawn at exactly x = 0 counts as coming from the left.
                if (this.transform.position.x > 0.0f)
                {
                    leftToRight = false;
                }
                else
                {
                    leftToRight = true;
                }
                // Recorded after mirroring, so OnHide restores the mirrored spawn point.
                orgPos = this.transform.position;
                SetTargetPosition(BurgerUtility.CustomerIndexToPos(customerData.SeatIndex));
                // burgerPanel was nulled above, so a fresh demand panel is always loaded. It
                // arrives asynchronously and is parented to the customer.
                if (burgerPanel == null)
                {
                    GameEntry.Resource.LoadAsset(AssetUtility.GetEffectAssets("Drink_Demand"), new LoadAssetCallbacks(
    (assetName, asset, duration, userData2) =>
    {
        var assetObject = asset as GameObject;
        burgerPanel = GameObject.Instantiate(assetObject, this.transform);
    }));
                }
                // Empty at the start of each visit; slots are added on seat arrival.
                wantBurgerList = new List<GameObject>(WantBurgerCount);
            }
            CustomerIndex = customerData.SeatIndex;
            // Attaches under the parent entity named in CustomerData.
            GameEntry.Entity.AttachEntity(Id, customerData.ParentId);
        }

        public void GoSeat()
        {
            SetGoSeat();
        }

        void SetGoSeat()
        {
            goSeat = true;
        }

        void ResetGoSeat()
        {
            goSeat = false;
        }

        protected override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
            // Nothing moves until GoSeat or SetLeavingFlag sets goSeat.
            if (goSeat)
            {
                Vector3 pos = transform.position;
                if (IsVip)
                {
                    if (isLeaving)
                    {
                        // Queues GetPtAnimation on every frame of the VIP's walk out.
                        Animation anim = this.GetComponent<Animation>();
                        anim.PlayQueued(DRCustomer.GetPtAnimation);
                        pos.x = targetPos;
                        if (movingUp)
                        {
                            pos.y = orgPos.y + 0.1f;
                        }
                        else
                        {
                            pos.y = orgPos.y - 0.1f;
                        }
                        // Uses the same bobbing walk as normal customers below.
                        Vector3 lastPos = Vector3.MoveTowards(transform.position, pos, Speed);
                        transform.position = new Vector3(
                               lastPos.x,
                               movingUp ? (transform.position.y + 0.01f) : (transform.position.y - 0.01f),
                               transform.position.z);
                        if (Mathf.Abs(transform.position.y - pos.y) < 0.001f)
                        {
                            movingUp = !movingUp;
                        }
                        if (Mathf.Abs(transform.position.x - targetPos) < 0.001f)
                        {
                            ResetGoSeat();
                            //抵达时发出事件
                            CustomerReadyEvent ce = ReferencePool.Acquire<CustomerReadyEvent>();
                            GameEntry.Event.Fire(this, ce);
                        }
                    }
                    else
                    {
                        pos.y = targetPos;
                        // An arriving VIP moves vertically, and here targetPos is a y coordinate set
                        // by the caller. This move is scaled by deltaTime at 8 units per second,
                        // unlike the walking move.
                        transform.position = Vector3.MoveTowards(transform.position, pos,8 * Time.deltaTime);
                        if (Mathf.Abs(transform.position.y - targetPos) < 0.001f)
                        {
                            ResetGoSeat();
                            //抵达时发出事件
                            CustomerReadyEvent ce = ReferencePool.Acquire<CustomerReadyEvent>();
                            GameEntry.Event.Fire(this, ce);
                        }
                    }
                    
                }
                else
                {
                    if (GetLeavingFlag())
                    {
                        // ResetOrder takes effect on the first leaving frame only, guarded by
                        // resetOrderFlag.
                        ResetOrder();
                    }
                    pos.x = targetPos;
                    if (movingUp)
                    {
                        pos.y = orgPos.y + 0.1f;
                    }
                    else
                    {
                        pos.y = orgPos.y - 0.1f;
                    }
                    // Only x is taken from MoveTowards. y steps 0.01 per frame toward the current
                    // end of the bob: starting at orgPos.y, it takes about 10 frames to reach +0.1
                    // and about 20 more to reach -0.1.
                    Vector3 lastPos = Vector3.MoveTowards(transform.position, pos, Speed);
                    transform.position = new Vector3(
                        lastPos.x,
                        movingUp ? (transform.position.y + 0.01f) : (transform.position.y - 0.01f),
                        transform.position.z);
                    if (Mathf.Abs(transform.position.y - pos.y) < 0.001f)
                    {
                        movingUp = !movingUp;
                    }
                    // At the seat, this snaps y back to orgPos.y, raises the sorting order, stops
                    // movement and fires CustomerReadyEvent. When leaving, the same branch runs at
                    // the exit point, and SetOrder does nothing because setOrderFlag is still set.
                    if (Mathf.Abs(transform.position.x - targetPos) < 0.001f)
                    {
                        SetOrder();
                        transform.position = new Vector3(
                            lastPos.x,
                            orgPos.y,
                            transform.position.z);
                        ResetGoSeat();
                        //抵达时发出事件
                        CustomerReadyEvent ce = ReferencePool.Acquire<CustomerReadyEvent>();
                        GameEntry.Event.Fire(this, ce);

                        // The slots are built only after the Demand_ZoomIn tween finishes and the
                        // Panel_Item asset loads. There is one slot per wanted drink, each with
                        // its finish mark hidden.
                        if (!isLeaving && burgerPanel != null)
                        {
                            DOTweenAnimation dot = burgerPanel.GetComponents<DOTweenAnimation>().FirstOrDefault(p => p.id == "Demand_ZoomIn");
                            dot.tween.OnComplete(() =>
                            {
                                //新建
                                GameEntry.Resource.LoadAsset(AssetUtility.GetUIItemAssets("Panel_Item"), new LoadAssetCallbacks(
    (assetName, asset, duration, userData2) =>
    {
        // Skips building slots if the panel was destroyed during the load; Unity's overloaded null
        // test is true for a destroyed object.
        if (burgerPanel != null)
        {
            var demandPanel = burgerPanel.transform.Find("Canvas/Panel_Demand");

            var assetObject = asset as GameObject;
            for (int i = 0; i < WantBurgerCount; i++)
            {
                GameObject slot = GameObject.Instantiate(assetObject, demandPanel);
                var findItem = slot.transform.Find("Image_Finish");
                findItem.gameObject.SetActive(false);
                wantBurgerList.Add(slot);
            }
        }
    }));
                            });
                            dot.tween.Play();
                        }
                    }
                }
            }
        }

        private void SetOrder()
        {
            // Runs once per visit because of setOrderFlag, and VIPs are never reordered. The
            // offset is fixed on first use: with 3 customers counted, every child sprite gains 90.
            if (!setOrderFlag)
            {
                if (IsVip)
                {
                    return;
                }
                setOrderFlag = true;
                SpriteRenderer[] renderers = this.GetComponentsInChildren<SpriteRenderer>();
                if (sortingOrderCnt == 0)
                {
                    sortingOrderCnt = 30 * Global.GetCustomerCount();
                }
                foreach (var item in renderers)
                {
                    item.sortingOrder += sortingOrderCnt;
                }
            }
        }

        private void ResetOrder()
        {
            // Subtracting twice the offset leaves a leaving customer one offset below its original
            // order. With an offset of 90, a sprite at 5 goes to 95 and then to -85; OnHide's
            // SetOrder adds 90 back, returning it to 5.
            if (!resetOrderFlag)
            {
                if (IsVip)
                {
                    return;
                }
                resetOrderFlag = true;
                SpriteRenderer[] renderers = this.GetComponentsInChildren<SpriteRenderer>();
                foreach (var item in renderers)
                {
                    item.sortingOrder -= sortingOrderCnt*2;
                }
            }
        }

        /// <summary>
        /// These flags make SetOrder and ResetOrder apply once per visit. OnShow clears both flags,
        /// while OnHide clears only setOrderFlag.
        /// </summary>
        bool setOrderFlag = false;
        bool resetOrderFlag = false;

        protected override void OnHide(object userData)
        {
            base.OnHide(userData);
            // Slots exist only under a loaded panel, so they are destroyed together with it.
            if (burgerPanel != null)
            {
                foreach (var burger in wantBurgerList)
                {
                    GameObject.Destroy(burger);
                }
                GameObject.Destroy(burgerPanel);
            }
            // Pausing and rewinding puts every DOTween animation back at its start for the next
            // show.
            var animations = this.GetComponentsInChildren<DOTweenAnimation>();
            foreach (var animation in animations)
            {
                animation.DOPause();
                animation.DORewind();
            }
            setOrderFlag = false;
            // Position and sorting order return to their spawn state before the next show.
            this.transform.position = orgPos;
            SetOrder();
            // Pairs with the increment made for normal customers in OnShow.
            if (!IsVip)
            {
                Global.DecreaseCustomerCount();
            }
        }
        #endregion Unity
    }
}
