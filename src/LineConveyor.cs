/*
 * Feeds a line of bottle entities along a conveyor toward a target x, where the leading bottle is
 * reported as in place. OnEnable starts a fast preloading phase and subscribes to PlateShownEvent,
 * and FixedUpdate runs ShowBottles while preloading or moving. PutBottle requests a bottle entity
 * and records its serial in _bottleIds, and OnBottleShown adds the shown bottle to _bottles only
 * when its id was requested here. When the first bottle reaches the target, movement stops and
 * BottleInPlaceEvent fires. DequeueBottle then removes that bottle and sets the line moving again.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using GameFramework;
using GameFramework.Event;
using DG.Tweening;
namespace SynoMex
{
    public class LineConveyor : ConveyorBase
    {
        /// <summary>
        /// moving is set by DequeueBottle; preMoving is set on enable and also multiplies speed by
        /// _preloadingSpeedFactor. Both are cleared when the lead bottle reaches the target.
        /// </summary>
        private bool moving = false;
        private bool preMoving = false;
        private float vipSp = 1;
        private float _targetPosX = 0;
        public float WorkStationWidth { get; set; }
        public float WorkStationHeight { get; set; }
        /// <summary>
        /// 每个瓶子间隙
        /// </summary>
        private readonly float _bottleGap = 2f;
        private List<Transform> _gears = new List<Transform>();
        /// <summary>
        /// _bottleIds holds the serials requested by PutBottle, and _bottles holds those whose
        /// entities have shown; while their counts differ, a bottle is still loading and
        /// ShowBottles requests no new one.
        /// </summary>
        private List<int> _bottleIds = new List<int>();
        private List<Bottle> _bottles = new List<Bottle>();
        private float _preloadingSpeedFactor = 8;
        public int DrinkId { get; set; }
        protected override void Start()
        {
            base.Start();
            // Every child of the Gear object is treated as a gear to spin.
            var trans = GameObjectUtility.FindGameObject<Transform>(gameObject, "Gear");
            for(int i = 0; i < trans.childCount; i ++)
            {
                var gear = trans.GetChild(i);
                _gears.Add(gear);
            }
        }
        void OnEnable()
        {
            moving = false;
            vipSp = 1;
            Speed = 0.6f;
            preMoving = true;
            // Subscribed here and unsubscribed in OnDisable, so bottles shown while the conveyor
            // is disabled are not collected.
            GameEntry.Event.Subscribe(PlateShownEvent.EventId, OnBottleShown);
            var evt = ReferencePool.Acquire<BackgroundCommonEvent>();
            evt.EventType = BackEventType.LineConveyorReady;
            GameEntry.Event.Fire(this, evt);
        }
        void OnDisable()
        {
            preMoving = false;
            GameEntry.Event.Unsubscribe(PlateShownEvent.EventId, OnBottleShown);
        }

        public void UpdateBottles()
        {
            if (_bottles != null)
            {
                foreach (var bottle in _bottles)
                {
                    if (!bottle.IsFull)
                    {
                        bottle.SetupBottle(true);
                    }
                }
            }
        }
        public void SetTargetPosX(float x)
        {
            _targetPosX = x;
        }
        void OnDestroy()
        {

        }
        void PutBottle()
        {
            var tweenAnimation = GetComponent<DG.Tweening.DOTweenAnimation>();
            // No bottle is placed while this object's DOTween animation plays; a missing animation
            // component does not block placement.
            if (tweenAnimation != null && tweenAnimation.tween.IsPlaying())
            {
                return;
            }
            var sr = GetComponent<SpriteRenderer>();
            var start = transform.position;
            if (Direction == ConveyorDirection.LeftToRight)
            {
                // The spawn point is the upstream end: the left edge for left-to-right, the right
                // edge otherwise, raised by half the sprite height. E.g. at x 0 with width 6,
                // left-to-right starts at x -3.
                start.x -= sr.size.x / 2;
            }
            else
            {
                start.x += sr.size.x / 2;
            }
            start.y += sr.size.y / 2;
            var serial = GameEntry.Entity.GenerateSerialId();
            var data = new BottleData(serial, 8)
            {
                Position = start
            };
            data.DrinkId = DrinkId;
            _bottleIds.Add(serial);
            GameEntry.Entity.ShowBottle(data);
        }
        void ShowBottles()
        {
            var sr = GetComponent<SpriteRenderer>();
            var speed = VipSpeed > 1 ? VipSpeed : Speed;
            if (preMoving == true)
            {
                speed = speed * _preloadingSpeedFactor;
            }
            foreach (var gear in _gears)
            {
                gear.transform.Rotate(Vector3.back * 2 * speed);
            }

            if (_bottleIds.Count == 0)
            {
                // With nothing requested yet, the line is filled at once with one bottle per half
                // gap, all at the same start point: width 6 and gap 2 give RoundToInt(6 / 1) = 6
                // bottles.
                var count = Mathf.RoundToInt(sr.size.x / (_bottleGap / 2));
                for (int i = 0; i < count; i++)
                {
                    PutBottle();
                }
            }
            else
            {
                if (_bottles.Count > 0)
                {
                    var firstBottle = _bottles.FirstOrDefault();
                    var target = new Vector3(_targetPosX, firstBottle.transform.position.y, firstBottle.transform.position.z);
                    for (int i = 0; i < _bottles.Count; i++)
                    {
                        var item = _bottles[i];
                        if (i == 0)
                        {
                            // fixedDeltaTime matches the FixedUpdate call that drives this method.
                            firstBottle.transform.position = Vector3.MoveTowards(firstBottle.transform.position, target, speed * Time.fixedDeltaTime);
                        }
                        else{
                            var backItem = _bottles[i - 1];
                            var pos = backItem.transform.position;
                            // Distance is the difference of absolute x values, so it grows only as
                            // the bottle ahead gets nearer x = 0 than this one. A follower waits
                            // until it reaches half the gap, which releases bottles spawned on the
                            // same spot one at a time.
                            float distance = Mathf.Abs(_bottles[i].transform.position.x) - Mathf.Abs(pos.x);
                            if (distance >= _bottleGap / 2)
                            {
                                item.transform.position = Vector3.MoveTowards(item.transform.position, target, speed * Time.fixedDeltaTime);
                            }
                        }
                    }
                    var last = _bottles.LastOrDefault();
                    // room is how far the last bottle has moved in from the spawn edge, measured
                    // by absolute x. A new bottle is requested once room reaches half a gap and
                    // every requested bottle has shown.
                    float room = Mathf.Abs(transform.position.x - sr.size.x / 2) - Mathf.Abs(last.transform.position.x);
                    if (Direction == ConveyorDirection.RightToLeft) {
                        room = Mathf.Abs(transform.position.x + sr.size.x / 2) - Mathf.Abs(last.transform.position.x);
                    }
                    if(room >= _bottleGap/2 && _bottleIds.Count == _bottles.Count){
                        PutBottle();
                    }
                    // Reaching or passing the target in the direction of travel clears both flags,
                    // so FixedUpdate stops calling this method and the event fires once per stop.
                    if((Direction == ConveyorDirection.LeftToRight && firstBottle.transform.position.x >= target.x)
                       || (Direction == ConveyorDirection.RightToLeft && firstBottle.transform.position.x <= target.x)){
                        preMoving = false;
                        moving = false;
                        var evt = ReferencePool.Acquire<BottleInPlaceEvent>();
                        evt.Bottle = firstBottle;
                        GameEntry.Event.Fire(this, evt);
                    }
                }
            }
        }
        void FixedUpdate()
        {
            if (preMoving || moving)
            {
                ShowBottles();
            }
        }

        public void SpeedUp()
        {
            if (_bottles != null)
            {
                foreach (var item in _bottles)
                {
                    item.SpeedUp();
                }
            }

            // A VipSpeed of 2 takes over in ShowBottles because it is above 1; SpeedNormal's value
            // of 1 restores Speed.
            VipSpeed = 2;
        }
        public void SpeedNormal()
        {
            if (_bottles != null)
            {
                foreach (var item in _bottles)
                {
                    item.SpeedNormal();
                }
            }
            VipSpeed = 1;
        }

        void OnBottleShown(object sender, GameEventArgs e)
        {
            var bottle = sender as Bottle;
            // Ids not requested by this conveyor are ignored, so bottles shown for other conveyors
            // are not taken.
            if (_bottleIds.Any(p => p == bottle.Id))
            {
                _bottles.Add(bottle);
            }
        }
        public override void Hide()
        {
            foreach (var bottle in _bottles)
            {
                if (GameEntry.Entity.HasEntity(bottle.Id))
                {
                    GameEntry.Entity.HideEntity(bottle.Id);
                }
            }
            // With both lists empty, the next ShowBottles call refills the whole line from
            // scratch.
            _bottles.Clear();
            _bottleIds.Clear();
            base.Hide();
        }

        public void DequeueBottle(Bottle bottle)
        {
            var bt = _bottles.FirstOrDefault(p => p.Id == bottle.Id);
            // bt is tested with Unity's object truth check; with no match it is null and nothing
            // is removed.
            if(bt)
            {
                _bottles.Remove(bt);
            }
            var btId = _bottleIds.FirstOrDefault(p => p == bottle.Id);
            if(btId < 0)
            {
                _bottleIds.Remove(btId);
            }
            // Setting moving resumes ShowBottles, so the remaining bottles advance toward the
            // target.
            moving = true;
        }

        public void SwitchToSuperDrinkBottle(DRDrink drink, int count)
        {
            // At most count bottles that are not IsReady are switched, in list order from the
            // front of the line.
            int switched = 0;
            foreach (var item in _bottles)
            {
                if(switched >= count)
                {
                    break;
                }
                if(!item.IsReady)
                {
                    item.SwitchToSuper(drink);
                    switched++;
                }
            }
        }
    }
}
