// Stand-in for UnityEngine.SceneManagement: the build's scenes are registered by the host (index, name, builder);
// a load happens at the end of the frame, as Unity's does. Own code.
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name;
        public int buildIndex;
    }

    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => Runner.load_scene(sceneBuildIndex, false);
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => LoadScene(index_of(sceneName), mode);
        public static Scene GetActiveScene() => new Scene { buildIndex = Runner.active_scene, name = Runner.scenes[Runner.active_scene].name };
        internal static int index_of(string name) => Runner.scenes.First(s => s.Value.name == name).Key;
    }
}
