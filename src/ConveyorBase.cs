/*
 * Base Unity component for conveyors that holds a direction, a speed and a protected VipSpeed
 * value, which the event methods set to 5 for the burger boost, to a VIP customer's own speed, or
 * back to 1.
 */
using UnityEngine;

namespace SynoMex
{
    public class ConveyorBase : MonoBehaviour
    {
        /// <summary>
        /// The last event call wins, so VipLeave during a boost drops 5 to 1.
        /// </summary>
        protected float VipSpeed;
        public ConveyorBase()
        {

        }

        /// <summary>
        /// 传送带速度方向
        /// </summary>
        public virtual ConveyorDirection Direction { get; set; }

        /// <summary>
        /// 传送带速度
        /// </summary>
        public float Speed { get; set; }

        protected virtual void Start()
        {
            VipSpeed = 1;
        }

        public virtual void StartAdvBurger()
        {
            VipSpeed = 5;
        }
        public virtual void AdvBurgerEnd()
        {
            VipSpeed = 1;
        }

        public virtual void VipShown(DRCustomer customer)
        {
            // A non-VIP customer leaves the current value unchanged.
            if (customer.IsVip)
                VipSpeed = customer.VipSpeed;
        }
        public virtual void VipLeave()
        {
            VipSpeed = 1;
        }

        private void Update()
        {
            
        }
        public virtual void Hide()
        {
            gameObject.SetActive(false);
        }
        public virtual void Show()
        {
            gameObject.SetActive(true);
        }
    }
}
