namespace SynoMex
{
    /// <summary>
    /// Kind of a BackgroundCommonEvent sent by the background's parts.
    /// </summary>
    public enum BackEventType
    {
        WorkStationReady,
        LineConveyorReady,
    }
}
