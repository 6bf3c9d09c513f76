namespace SynoMex
{
    /// <summary>
    /// Asker of a rewarded video; HBSDKManager hands it the result when the video ends or fails.
    /// </summary>
    public interface IAdSource
    {
        /// <summary>
        /// played is true when the video was watched to its end, false when it failed or none was
        /// available; adType is the one passed to ShowRewardVideo.
        /// </summary>
        void AdEvent(bool played, AdType adType);
    }
}
