namespace SynoMex
{
    /// <summary>
    /// Sound kinds played by SoundExtension.PlaySound(SoundType); each value is a DRUISound id (see
    /// Constant.Sound).
    /// </summary>
    public enum SoundType
    {
        UIClick = 5,
    }
}
