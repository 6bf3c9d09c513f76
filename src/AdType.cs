namespace SynoMex
{
    /// <summary>
    /// What a rewarded video was shown for; handed back to the IAdSource with the result.
    /// </summary>
    public enum AdType
    {
        FreeDiamond,
        GameFormRightAd,
        UnlockScene,
        AdEarning,
    }
}
