/*
 * Plain settable holder for the build's version string, its internal version number and the
 * version-check URL.
 */
namespace SynoMex
{
    public class BuildInfo
    {
        public BuildInfo()
        {
        }

        public string GameVersion { get; set; }
        public int InternalGameVersion { get; set; }

        public string CheckVersionUrl { get; set; }
    }
}
