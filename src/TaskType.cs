namespace SynoMex
{
    /// <summary>
    /// Task list a DRTask row belongs to; the number is the table's TaskType column, and the save
    /// key uses the member name.
    /// </summary>
    public enum TaskType
    {
        PlayerLevelTask = 1,
        FunctionLevelTask = 2,
        DrinkLevelTask = 3,
        SpecialTask = 4,
    }
}
