namespace SynoMex
{
    /// <summary>
    /// Graphics quality of a device model. Only the type is used (DeviceModel.QualityLevel); no
    /// member is read, so none is defined.
    /// </summary>
    public enum QualityLevelType
    {
    }
}
