/*
 * Lists the kinds a CommonEvent can carry; the firing code sets EventType to one of them and
 * listeners compare it, e.g. GotLevelBonus, whose ExtraData tells whether the level reward was
 * taken.
 */
namespace SynoMex
{
    /// <summary>
    /// Kind of a CommonEvent. Values are never saved, only compared.
    /// </summary>
    public enum CommonEventType
    {
        BackgroundReady,
        BurgerFormClosed,
        ChallengeClaimed,
        ChallengeFinished,
        ChallengeOver,
        ChangeLanguage,
        CoinsSpent,
        ConveyorSpeedChanged,
        DiamondChanged,
        DutyManagerBought,
        GameFormShown,
        GotLevelBonus,
        GotNewStar,
        GotOfflineBonus,
        GotTreasureReward,
        LobbyManagerBought,
        ManualSpeedUp,
        /// <summary>
        /// Fired after the new level is saved; ProcedureMain answers it by opening LevelUpForm.
        /// </summary>
        PlayerLevelUpgrade,
        ShowAdvBurger,
        ShowFreshGift,
        ShowVipCustomer,
        StartChallenge,
        SuperBurgerLevelUp,
        SwitchFormShown,
        SwitchScene,
        TaskFormClosing,
        TmpEarningBought,
        VipLevelUp,
    }
}
