namespace SynoMex
{
    /// <summary>
    /// Named UI sounds; each value is a DRUISound id (see Constant.Sound), so callers pass it as
    /// (int).
    /// </summary>
    public enum SoundDefine
    {
        UI_Multiclick = 5,
        UI_AwardStar = 8,
    }
}
