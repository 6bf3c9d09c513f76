/*
 * A tray entity that moves toward a target position while running, carrying the bottle set on it.
 * OnShow reads the data, takes the conveyor speed, loads the level's tray sprite and attaches
 * itself to the parent entity. OnUpdate moves it each frame and, on arrival, stops it and fires
 * TrayHideEvent. StartRunning and StopRunning switch the motion on and off, and UpdateSpeed sets
 * the VIP and base speeds. OnHide hides its bottle entity, detaches and clears the bottle.
 */
using UnityEngine;
using GameFramework;
using GameFramework.Event;
namespace SynoMex
{
    public class Tray : Entity
    {
        public TrayData _data;
        private bool _running = false;
        public Bottle Bottle;
        private float _speed = 1;
        private float _vipSpeed = 1;
        private float _preloadingSpeedFactor = 8;
        public bool IsPreloading
        {
            get; set;
        }
        protected override void OnInit(object userData)
        {
            base.OnInit(userData);
        }
        protected override void OnShow(object userData)
        {
            base.OnShow(userData);
            _data = userData as TrayData;
            _speed = BurgerUtility.BurgerConveyorSpeed();
            var levelId = GameEntry.PersistentData.GetCurrentLevel();
            var dtScene = GameEntry.DataTable.GetDataTable<DRScene>();
            var sceneRow = dtScene.GetDataRow(levelId);
            ItemResourceHelper.SharedInstance().LoadTray(sceneRow.TrayImageName, delegate (Sprite sp)
            {
                // The sprite is set only when the loader's callback runs.
                GetComponent<SpriteRenderer>().sprite = sp;
            });
            GameEntry.Entity.AttachEntity(Id, _data.ParentId);
        }
        protected override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
            if (_running)
            {
                // The step per frame is speed × the frame's time; at 1 and 0.02 s that gives 0.02,
                // or 0.16 while preloading.
                var speed = (_vipSpeed > 1 ? _vipSpeed : _speed) * elapseSeconds;
                if (IsPreloading == true)
                {
                    speed = speed * _preloadingSpeedFactor;
                }
                var sr = GetComponent<SpriteRenderer>();
                // The target is the data position lowered by half the sprite height, so the tray's
                // top edge stops at it: target y 5 and height 1 give 4.5.
                var target = _data.TargetPosition - new Vector3(0, sr.size.y / 2);
                transform.position = Vector3.MoveTowards(transform.position, target, speed);
                // Only y is compared against Global.Tolerance to decide arrival.
                if (Mathf.Abs(transform.position.y - target.y) < Global.Tolerance)
                {
                    StopRunning();
                    var evt = ReferencePool.Acquire<TrayHideEvent>();
                    GameEntry.Event.Fire(this, evt);
                }
                else
                {
                    if (Bottle != null && Bottle.IsOnTray == true)
                    {
                        // The bottle moves by the same step in +y only, and only once
                        // PutBottleOnTray has set IsOnTray; this matches the tray's step when the
                        // tray moves straight up.
                        Bottle.transform.position += new Vector3(0, speed);
                    }
                }
            }
        }
        protected override void OnHide(object userData)
        {
            base.OnHide(userData);
            if (Bottle != null)
            {
                if (GameEntry.Entity.HasEntity(Bottle.Id))
                {
                    GameEntry.Entity.HideEntity(Bottle.Id);
                }
            }
            GameEntry.Entity.DetachEntity(Id);
            // Passing true also drops the bottle reference, so a reused tray starts empty.
            StopRunning(true);
        }

        public void StartRunning()
        {
            _running = true;
        }

        public void StopRunning(bool clearBottle = false)
        {
            _running = false;
            if (clearBottle == true)
            {
                Bottle = null;
            }
        }

        public void UpdateSpeed(float vipSpeed)
        {
            _vipSpeed = vipSpeed;
            // The base speed is read again here, so a changed conveyor speed reaches the tray on
            // each call.
            _speed = BurgerUtility.BurgerConveyorSpeed();
        }

        public float Speed
        {
            get
            {
                // This follows the same rule as OnUpdate but leaves out the preloading factor;
                // VerticalConveyor uses it to time putting a bottle on a tray.
                return _vipSpeed > 1 ? _vipSpeed : _speed;
            }
        }
    }
}
