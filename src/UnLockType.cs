/*
 * Enumerates unlock kinds numbered 0 to 4, with UnNecessary as the zero default.
 */
using UnityEngine;

namespace SynoMex
{
    public enum UnLockType
    {
        UnNecessary = 0,
        GoldenUnlock = 1,
        DiamondUnlock = 2,
        TargetUnlock = 3,
        AdUnlock = 4,
    }
}
