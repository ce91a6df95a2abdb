// Stand-in for UnityEngine.SceneManagement: LoadScene destroys every root object not kept by
// DontDestroyOnLoad at the end of the frame and builds the scene from its layout (see Layout).
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { PlayerLoop.RequestScene(sceneName); }
        public static Scene GetActiveScene() { return new Scene { name = PlayerLoop.activeScene }; }
    }
}
