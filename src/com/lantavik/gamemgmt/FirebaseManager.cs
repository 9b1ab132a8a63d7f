/*
 * Starts the Firebase SDK when the game manager calls GMStart: it creates the default app and
 * waits for the asynchronous dependency check. Only on status Available does it enable analytics
 * collection and, when IsLechuckApiReady, set the analytics user id from the current user.
 * firebaseInitialized becomes true only at the end of that path. Any other status is logged as an
 * error and leaves it false. Initialize assigns gameManager, which InitializeFirebase reads.
 */
using UnityEngine;
using Firebase.Analytics;

namespace com.lantavik.gamemgmt
{
    public class FirebaseManager : GameManagerModule
    {
        protected bool firebaseInitialized = false;

        Firebase.DependencyStatus dependencyStatus = Firebase.DependencyStatus.UnavailableOther;

        void Awake()
        {
        }

        public void Initialize()
        {
            gameManager = GameManager.instance;

        }

        public override void GMStart()
        {
            // Start Firebase
            Firebase.FirebaseApp.Create();
            Firebase.FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task => {
                dependencyStatus = task.Result;
                if (dependencyStatus == Firebase.DependencyStatus.Available)
                {
                    InitializeFirebase();
                }
                else
                {
                    Debug.LogError(
                      "Could not resolve all Firebase dependencies: " + dependencyStatus);
                    // Firebase Unity SDK is not safe to use here.
                }
            });
        }

        void InitializeFirebase()
        {
            DebugLog("Enabling data collection.");
            FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);

            // UserProperties
            DebugLog("Set user properties.");
            if (gameManager.IsLechuckApiReady())
            {
                FirebaseAnalytics.SetUserId(gameManager.lechuck.api.getCurrentUser().id);
            }

            firebaseInitialized = true;
        }
    }
}
