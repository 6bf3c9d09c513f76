/*
 * Base entity for customers, with virtual hooks for getting a bottle, being satisfied and being a
 * boss; here they do nothing, return false, or return the stored count.
 */
using UnityEngine;

namespace SynoMex
{
    public class Person : Entity
    {
        public Person():base(){

        }
        protected int gotBurgerCount { get; set;}
        public int WantBurgerCount { get; set;}
        public virtual void GotABottle(DRDrink drink, bool isGolden){

        }
        public virtual bool GotEnough(){
            return false;
        }
        public virtual int GotBurgerCount(){
            return gotBurgerCount;
        }
        public virtual bool IsBoss(){
            return false;
        }
    }
}
