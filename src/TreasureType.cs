namespace SynoMex
{
    /// <summary>
    /// Tier of a scene's treasure box; the number is the DRTreasure TreasureType column.
    /// </summary>
    public enum TreasureType
    {
        Copper = 1,
        Silver = 2,
        Golden = 3,
    }
}
