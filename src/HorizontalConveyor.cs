/*
 * Carries bottles sideways along a conveyor to the x position of their customer's slot, spinning
 * four gear transforms as it runs. OnEnable picks the direction from which side of x = 0 the
 * conveyor sits and collects the gears from the matching folder. Callers hand bottles in through
 * PutBottleOnConveyor, and Update moves each one every frame. When a bottle reaches its x, it is
 * dropped from the list and a PlateGotTargetEvent is fired for it, while Hide hides any bottle
 * entities still carried and clears both lists.
 */
using UnityEngine;
using System.Collections.Generic;
using GameFramework;
using GameFramework.Event;
namespace SynoMex
{
    public class HorizontalConveyor : ConveyorBase
    {
        private List<Transform> _gears = new List<Transform>();
        private List<Bottle> _bottles = new List<Bottle>();
        public Entity ParentEntity { get; set; }
        public void UpdateSpeedAndGap()
        {
             Speed = BurgerUtility.BurgerConveyorSpeed();
        }
        protected override void Start()
        {
            base.Start();
        }
        void OnEnable()
        {
            Speed = BurgerUtility.BurgerConveyorSpeed();
            // A conveyor right of x = 0 runs left to right, and one at x = 0 or less runs right to
            // left; the same test picks the GearR or GearL folder below.
            Direction = this.transform.position.x > 0 ? ConveyorDirection.LeftToRight : ConveyorDirection.RightToLeft;
            for (int i=0; i < 4; i ++)
            {
                var folder = Direction == ConveyorDirection.LeftToRight ? "GearR" : "GearL";
                var gearName = "Gear" + (i + 1);
                var gear = this.transform.Find(folder + "/" + gearName);
                // Gears are appended on each enable; Hide clears this list, so an enable after
                // Hide starts from an empty one.
                _gears.Add(gear);
            } 
        }
        void Update()
        {
            // A VipSpeed above 1 overrides the base Speed; at 1 or less the base Speed is used.
            var speed = VipSpeed > 1 ? VipSpeed : Speed;
            Vector3 vector = Vector3.forward;
            if (Direction == ConveyorDirection.LeftToRight) {
                vector = Vector3.back;
            }
            foreach (var gear in _gears)
            {
                // The rotation is 2 × speed degrees about z per frame, not scaled by frame time,
                // with the sign set by the direction.
                gear.transform.Rotate(vector * 2 * speed);
            }
            Bottle bottle = null;
            foreach (var bt in _bottles)
            {
                var xpos = BurgerUtility.CustomerIndexToPos(bt.CustomerIndex);
                var target = bt.transform.position;
                target.x = xpos;
                bt.transform.position = Vector3.MoveTowards(bt.transform.position, target, speed * Time.deltaTime);
                // Only one bottle is handed off per frame: if several arrive together, the last
                // one found is reported and the others are reported on later frames.
                if (Mathf.Abs(bt.transform.position.x - target.x) < 0.001f)
                {
                    bottle = bt;
                }
            }
            if (bottle != null)
            {
                // Removal happens after the loop, so the list is not changed while it is being
                // enumerated.
                _bottles.Remove(bottle);
                var evt = ReferencePool.Acquire<PlateGotTargetEvent>();
                evt.Bottle = bottle;
                GameEntry.Event.Fire(this, evt);
            }
        }
        public void PutBottleOnConveyor(Bottle bottle)
        {
            _bottles.Add(bottle);
        }
        void OnDestroy()
        {

        }
        public override void Hide()
        {
            foreach (var bt in _bottles)
            {
                if (GameEntry.Entity.HasEntity(bt.Id))
                {
                    GameEntry.Entity.HideEntity(bt.Id);
                }
            }
            _gears.Clear();
            _bottles.Clear();
            base.Hide();
        }
    }
}
