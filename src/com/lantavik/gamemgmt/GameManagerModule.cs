using UnityEngine;

namespace com.lantavik.gamemgmt
{
    /// <summary>
    /// Base of the modules the GameManager owns; GMStart runs once every module's Start has run.
    /// </summary>
    public class GameManagerModule : MonoBehaviour
    {
        public GameManager gameManager;
        public bool debugMode;

        public virtual void GMStart()
        {
        }

        public void DebugLog(string msg)
        {
            if (debugMode)
            {
                Debug.Log(GetType().Name + ": " + msg);
            }
        }
    }
}
