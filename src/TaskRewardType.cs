namespace SynoMex
{
    /// <summary>
    /// What a task or achievement pays; the number is the table's reward type column.
    /// </summary>
    public enum TaskRewardType
    {
        Coin = 1,
        Diamond = 2,
    }
}
