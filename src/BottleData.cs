/*
 * Bottle entity data: EntityData plus a settable DrinkId, which stays zero until assigned.
 */
using UnityEngine;

namespace SynoMex 
{
    public class BottleData : EntityData
    {
        public BottleData(int entityId, int typeId) : base(entityId, typeId)
        {
        }

        public int DrinkId { get; set; }
    }
}
