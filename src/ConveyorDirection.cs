namespace SynoMex
{
    /// <summary>
    /// Direction a conveyor carries its trays.
    /// </summary>
    public enum ConveyorDirection
    {
        DownToUp,
        LeftToRight,
        RightToLeft,
    }
}
