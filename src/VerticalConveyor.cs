/*
 * Keeps a column of trays moving along the conveyor and hands bottles onto free trays. Trays are
 * requested one at a time through ShowTray, and AttachTray receives each shown tray into
 * _hideTrays. ShowTrays, run every frame, starts queued trays a gap below the last running one. It
 * also requests a new tray at the bottom once the last one has moved half a gap up, up to howMany
 * trays. While preloading, all trays move faster until the first passes a quarter height above the
 * centre. QueueBottle claims an empty tray within a station conveyor's band and animates the
 * bottle onto it.
 */
using UnityEngine;
using GameFramework;
using GameFramework.Event;
using System.Linq;
using System.Collections.Generic;
using System.Collections;

namespace SynoMex
{
    /// <summary>
    /// 竖向传送带，沿垂直方向运输托盘
    /// </summary>
    public class VerticalConveyor : ConveyorBase
    {
        private float _height;
        /// <summary>
        /// _trayGap is BurgerGap() divided by 100, in world units.
        /// </summary>
        private float _trayGap;
        private bool _preloading = false;
        private bool _trayShowing = false;
        private Vector3 _preloadEndPos;
        private List<Tray> _runningTrays = new List<Tray>();
        /// <summary>
        /// _hideTrays holds shown or recycled trays waiting to run; _runningTrays keeps trays in
        /// the order they were started.
        /// </summary>
        private Queue<Tray> _hideTrays = new Queue<Tray>();
        public Entity ParentEntity { get; set; }
        public Vector3 TargetPosition { get; set; }
        protected override void Start()
        {
            base.Start();
        }
        void OnDisable()
        {
        }
        void OnEnable()
        {
            _height = GetComponent<SpriteRenderer>().size.y;
            _preloading = true;
            _preloadEndPos = new Vector3(transform.position.x, transform.position.y + _height/4);
            // This sets _trayGap, which ShowTrays divides the height by.
            UpdateSpeedAndGap();
        }
        protected void Update()
        {
            ShowTrays();
            if(_preloading == true)
            {
                // Once StopPreloading sets _preloading to false, it is not checked again until the
                // next enable.
                StopPreloading();
            }
        }
        protected void StopPreloading()
        {
            if (_runningTrays.Count > 0)
            {
                
                // The first (highest) tray decides when preloading ends.
                var first = _runningTrays.FirstOrDefault();
                _preloading = first.transform.position.y < _preloadEndPos.y;
                // The flag is pushed to every tray, queued or running, so all of them switch speed
                // together.
                SetTrayPreloading(_preloading);
            }
        }
        protected void SetTrayPreloading(bool preloading)
        {
            foreach (var tray in _hideTrays)
            {
                tray.IsPreloading = preloading;
            }
            foreach (var tray in _runningTrays)
            {
                tray.IsPreloading = preloading;
            }
        }
        public override void Hide()
        {
            foreach (var item in _hideTrays)
            {
                if (GameEntry.Entity.HasEntity(item.Id))
                {
                    GameEntry.Entity.HideEntity(item.Id);
                }
            }
            foreach (var item in _runningTrays)
            {
                if (GameEntry.Entity.HasEntity(item.Id))
                {
                    GameEntry.Entity.HideEntity(item.Id);
                }
            }
            _runningTrays.Clear();
            _hideTrays.Clear();
            // A tray still being shown cannot attach to a hidden stall; the next show asks anew.
            _trayShowing = false;
            base.Hide();
        }
        void OnDestroy()
        {

        }
        public void UpdateSpeedAndGap()
        {
            // E.g. a BurgerGap of 150 gives a gap of 1.5 units.
            _trayGap = BurgerUtility.BurgerGap() / 100f;
            UpdateTraySpeed(VipSpeed);
        }
        public override void VipShown(DRCustomer customer)
        {
            base.VipShown(customer);
            if (customer.IsVip)
            {
                // Only VIP customers change tray speed; their VipSpeed then overrides each tray's
                // base speed when it is above 1.
                UpdateTraySpeed(customer.VipSpeed);
            }
        }

        public override void VipLeave()
        {
            base.VipLeave();
            // The default of 1 returns trays to their base speed.
            UpdateTraySpeed();
        }
        public override void StartAdvBurger()
        {
            base.StartAdvBurger();
            UpdateTraySpeed(VipSpeed);
        }
        public override void AdvBurgerEnd()
        {
            base.AdvBurgerEnd();
            UpdateTraySpeed();
        }
        protected void ShowTray(Vector3 position)
        {
            // The tray is shown asynchronously; no other is asked for until AttachTray gets it.
            if (_trayShowing)
            {
                return;
            }
            _trayShowing = true;
            var serial = GameEntry.Entity.GenerateSerialId();
            // The data carries the parent entity id, which Tray.OnShow attaches to, and
            // TargetPosition, where the tray stops.
            var data = new TrayData(serial, 7, ParentEntity.Id, TargetPosition)
            {
                Position = position
            };
            GameEntry.Entity.ShowTray(data);
        }
        public void AttachTray(Tray tray)
        {
            _trayShowing = false;
            // A newly shown tray waits in the queue until ShowTrays positions and starts it.
            _hideTrays.Enqueue(tray);
        }
        /// <summary>
        /// 回收Tray
        /// </summary>
        public void HideTray(Tray tray)
        {
            // Passing true clears the tray's bottle before it goes back to the queue.
            tray.StopRunning(true);
            _hideTrays.Enqueue(tray);
            _runningTrays.Remove(tray);
        }
        protected void ShowTrays()
        {
            //显示Tray
            var base_y = transform.position.y - _height / 2;
            if (_runningTrays.Count == 0 && _hideTrays.Count == 0)
            {
                // With no trays at all, the first is requested at the bottom edge, at x = 0.
                ShowTray(new Vector3(0, base_y));
            }
            else
            {
                // howMany caps the running trays: height 6 and gap 1.5 give RoundToInt(4) + 1 = 5.
                var howMany = Mathf.RoundToInt(_height / _trayGap) + 1;
                if (_runningTrays.Count == 0 && _hideTrays.Count > 0)
                {
                    // When none is running, one queued tray is started where it already is,
                    // without being moved.
                    var tray = _hideTrays.Dequeue();
                    _runningTrays.Add(tray);
                    tray.StartRunning();
                }
                else
                {
                    while (_hideTrays.Count > 0)
                    {
                        var tray = _hideTrays.Dequeue();
                        // Each queued tray is placed one gap below the last running one, so trays
                        // returned by HideTray rejoin at the bottom of the column.
                        var position = new Vector3(0, _runningTrays.LastOrDefault().transform.position.y - _trayGap);
                        tray.transform.position = position;
                        _runningTrays.Add(tray);
                        tray.StartRunning();
                    }
                    if(_runningTrays.Count > 0 && _runningTrays.Count < howMany)
                    {
                        var tray = _runningTrays.LastOrDefault();
                        float distance = tray.transform.position.y - base_y;
                        // A new tray is requested only once the last tray is at least half a gap
                        // above the bottom edge, 0.75 for a gap of 1.5.
                        if (distance >= _trayGap / 2)
                        {
                            if(tray.transform.position.y > base_y)
                            {
                                ShowTray(new Vector3(0, base_y));
                            }
                        }
                    }
                }
            }
        }
        public Tray GetAvailableTray(WorkStation station)
        {
            Tray tray = null;
            var conveyor = station.Conveyor;
            var height = conveyor.GetComponent<SpriteRenderer>().size.y;
            var pos = conveyor.transform.position;
            var bottom = pos.y - height / 2;
            // The first running tray in start order is chosen if its y lies between the station
            // conveyor's bottom edge and its centre and it has no bottle; otherwise null is
            // returned.
            foreach (var tr in _runningTrays)
            {
                var position = tr.transform.position;
                if (position.y >= bottom && position.y <= pos.y)
                {
                    if (tr.Bottle == null)
                    {
                        tray = tr;
                        break;
                    }
                }
            }
            return tray;
        }

        protected void UpdateTraySpeed(float vipSpeed = 1)
        {
            foreach (var item in _runningTrays)
            {
                item.UpdateSpeed(vipSpeed);
            }
            foreach (var item in _hideTrays)
            {
                item.UpdateSpeed(vipSpeed);
            }
        }
        private float CalcPutBottleDuration(Tray tray, Bottle bottle)
        {
            var sr = bottle.GetComponent<SpriteRenderer>();
            var traySr = tray.GetComponent<SpriteRenderer>();
            var gap = bottle.transform.position.y - tray.transform.position.y - traySr.size.y / 2;
            // The duration is the vertical distance from the tray's top surface up to the bottle
            // divided by tray speed: a distance of 2 at speed 1 gives 2 seconds.
            var duration = gap / tray.Speed;
            return duration;
        }
        public IEnumerator PutBottleOnTray(Tray tray, Bottle bottle)
        {
            float time = 0;
            float startX = bottle.transform.position.x;
            var bottleSr = bottle.GetComponent<SpriteRenderer>();
            var traySr = tray.GetComponent<SpriteRenderer>();
            var duration = CalcPutBottleDuration(tray, bottle);
            Vector3 bottlePosition = Vector3.zero;
            while (time < duration)
            {
                bottlePosition = tray.transform.position;
                time += Time.deltaTime;
                // Only x is eased toward the tray's current x, while the tray itself closes the
                // vertical distance.
                var x = Mathf.Lerp(startX, bottlePosition.x, time / duration);
                bottle.transform.position = new Vector3(x, bottle.transform.position.y, bottle.transform.position.z);
                yield return new WaitForEndOfFrame();
            }
            // After the loop the bottle snaps onto the tray's top surface, and IsOnTray lets
            // Tray.OnUpdate carry it from then on.
            bottlePosition.y = tray.transform.position.y + traySr.size.y / 2;
            bottle.transform.position = bottlePosition;
            bottle.IsOnTray = true;
        }

        public bool QueueBottle(WorkStation station, Bottle bottle)
        {
            var tray = GetAvailableTray(station);
            if (tray != null)
            {
                // The tray is claimed before the coroutine starts, so later GetAvailableTray calls
                // skip it.
                tray.Bottle = bottle;
                StartCoroutine(PutBottleOnTray(tray, bottle));
                return true;
            }
            else
            {
                // false means no empty tray was in range and the bottle was not touched.
                return false;
            }
        }
    }
}
