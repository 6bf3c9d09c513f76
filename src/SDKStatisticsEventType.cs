/*
 * Lists the analytics events the game reports; no member has an explicit value, so each takes its
 * declaration position from zero, and inserting one renumbers all later members.
 */
namespace SynoMex
{
    /// <summary>
    /// Analytics event HBSDKManager.SendEvent builds and sends.
    /// </summary>
    public enum SDKStatisticsEventType
    {
        WorkComplete,
        BurgerUnlock,
        PlayTime,
        PlayDay,
        RewardAd,
        InterstAd,
        BurgerLevelUp,
        PlayerLevelUp,
        SceneUpgrade,
        OfflineReward,
        SceneUnlock,
        SuperBurger,
        VipCustomer,
        IAPTry,
        IAPSuccess,
        DiamondTry,
        DiamondSuccess,
        EarningAD,
        EnterGame,
        Task,
        TreasureReward,
        NewGift,
    }
}
