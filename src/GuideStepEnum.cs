namespace SynoMex
{
    /// <summary>
    /// Guide steps. Each step's passed flag is saved as "Guide_{value}", so values must not change.
    /// Steps 1 to 9 are reset together on a first run; PlayerToTask_Done and ClickSpeedUp lie
    /// outside that range.
    /// </summary>
    public enum GuideStepEnum
    {
        DrinkLevelUp = 1,
        PlayerLevelTo3 = 2,
        PropertyLevelUp = 3,
        PlayerToTask = 4,
        PlayerToAd = 5,
        PlayerToAd_Done = 6,
        WorkStationOpen = 7,
        PlayerToMap = 8,
        PlayerToShop = 9,
        ClickSpeedUp = 10,
        PlayerToTask_Done = 41,
    }
}
