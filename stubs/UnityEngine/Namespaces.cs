// Stand-in for Unity's UnityEngine.SceneManagement, UnityEngine.Networking and UnityEngine.Rendering (not the engine): src/ imports these namespaces; the one type each holds is a plain placeholder.
namespace UnityEngine.SceneManagement
{
    /// <summary>The one scene the host builds.</summary>
    public partial struct Scene
    {
        public string name => "Main";
        public bool isLoaded => true;
    }

    public static partial class SceneManager
    {
        public static Scene GetActiveScene() => new Scene();
    }
}

namespace UnityEngine.Rendering
{
    /// <summary>Sorting of a group of renderers: holds its values.</summary>
    public partial class SortingGroup : Behaviour
    {
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
    }
}

namespace UnityEngine.Networking
{
    /// <summary>There is no network here: every request fails.</summary>
    public partial class UnityWebRequest
    {
        public UnityWebRequest(string url) { this.url = url; }
        public string url { get; set; }
        public string error => "No network";
        public bool isDone => true;
        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri);
    }
}
