/*
 * Plain settable result of a version check: whether an update is forced, the latest version string
 * and the update URL.
 */
namespace SynoMex
{
    public class VersionInfo
    {
        public VersionInfo()
        {
        }

        public bool ForceGameUpdate { get; set; }
        public string LatestGameVersion { get; set; }
        public string GameUpdateUrl { get; set; }
    }
}
