namespace SynoMex
{
    /// <summary>
    /// Kind of a guide event, both from the guide to the game and back.
    /// </summary>
    public enum GuideEventType
    {
        SystemToGame_StepDone,
        PlayerCanLevelUP,
        TaskFormOpen,
        TaskFormClose,
        AdFormOpen,
        AdFormClose,
        OpenWorkStation,
        MapFormOpen,
        ShopFormOpen,
    }
}
