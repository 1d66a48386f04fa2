// Stand-in for the Unity engine: scenes registered by name by the runner's caller; a load destroys
// every object not kept by DontDestroyOnLoad and builds the named scene at the next frame.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = Loop.ActiveScene };

        public static void LoadScene(string sceneName)
        {
            var operation = Loop.RequestScene(sceneName);
            if (operation != null)
                operation.progress = 0.9f;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) => Loop.RequestScene(sceneName);
    }
}

namespace Unity.VisualScripting
{
    public static class CollectionExtensions
    {
        public static string ToCommaSeparatedString<T>(this IEnumerable<T> pCollection) => string.Join(", ", pCollection.Select(item => item?.ToString()));
    }
}
