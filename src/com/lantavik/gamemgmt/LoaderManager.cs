/*
 * Loads scenes through Unity's SceneManager. OpenScene logs and then loads by name, and both
 * reload methods load the active scene's name again, one blocking and one async.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace com.lantavik.gamemgmt
{
    public class LoaderManager : GameManagerModule
    {
        public string currentSceneName
        {
            get { return SceneManager.GetActiveScene().name; }
        }

        public void OpenScene(string name)
        {
            DebugLog("Open scene " + name);
            SceneManager.LoadScene(name);
        }

        public void ReloadScene()
        {
            SceneManager.LoadScene(currentSceneName);
        }

        public void ReloadSceneAsync()
        {
            SceneManager.LoadSceneAsync(currentSceneName);
        }
    }
}
