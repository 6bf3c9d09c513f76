namespace SynoMex
{
    /// <summary>
    /// When a task may be shown: Level waits until the player level reaches ConditionValue; None
    /// shows it at once. The number is the DRTask ConditionType column.
    /// </summary>
    public enum TaskConditionType
    {
        None = 0,
        Level = 1,
    }
}
