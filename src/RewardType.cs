namespace SynoMex
{
    /// <summary>
    /// What a challenge or treasure pays; the number is the first value of a "type,amount" pair in
    /// the tables ("1,100;2,5").
    /// </summary>
    public enum RewardType
    {
        Coin = 1,
        Diamond = 2,
    }
}
