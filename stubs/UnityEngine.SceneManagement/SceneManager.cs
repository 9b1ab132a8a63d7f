// Stand-in for Unity's scene manager: scenes are not files here; loading one destroys the objects
// not kept with DontDestroyOnLoad and raises sceneLoaded, where the host builds the scene's objects.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public enum LoadSceneMode
    {
        Single,
        Additive,
    }

    public static class SceneManager
    {
        private static string activeScene = "";

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene()
        {
            return new Scene { name = activeScene };
        }

        public static void LoadScene(string sceneName)
        {
            foreach (GameObject go in Engine.objects.ToArray())
                if (!go.destroyed && go.transform.parent == null && !go.keep)
                    go.DestroyTree();
            activeScene = sceneName;
            sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single);
        }

        /// <summary>Loads the scene at the start of the next frame.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            Engine.Later(() => LoadScene(sceneName));
            return new AsyncOperation();
        }

        internal static void Reset()
        {
            activeScene = "";
            sceneLoaded = null;
        }
    }
}
