namespace SynoMex
{
    /// <summary>
    /// Goal of a boss challenge task; the number is the DRChallengeTask Type column.
    /// </summary>
    public enum ChallengeType
    {
        BurgerCount = 1,
        BurgerPrice = 2,
        GoldenBurgerCount = 3,
        GoldenBurgerPrice = 4,
        StarBurgerCount = 5,
        StarBurgerPrice = 6,
    }
}
