/*
 * Keeps one manager alive across scene loads. The first instance to wake takes the static slot and
 * is kept through loads, and any later one destroys its own object. Awake gets or adds each module
 * component on the same object and gives four of them a back reference. Start then waits one frame
 * in a coroutine before calling GMStart on those four, so their own Start methods have already
 * run.
 */
using System.Collections;
using UnityEngine;

namespace com.lantavik.gamemgmt
{
    /// <summary>
    /// The one kept game manager: owns the modules and starts them once their own Start has run.
    /// </summary>
    public class GameManager : MonoBehaviour
    {
        public static GameManager instance;

        public GamePlayerPrefs gamePlayerPrefs;
        public AudioManager audioManager;
        public AdsManager adsManager;
        public LoaderManager loaderManager;
        public VibrationManager vibrationManager;
        public FirebaseManager firebaseManager;
        public LeChuckAPI lechuck;

        protected virtual void Awake()
        {
            // A second GameManager destroys its whole object and stops here, so it sets no
            // modules.
            if (instance != null && instance != this)
            {
                Destroy(gameObject);
                return;
            }
            instance = this;
            DontDestroyOnLoad(gameObject);

            // Existing prefs are kept, so a subclass can install its own prefs type first;
            // TravelChefGameManager does this before calling base.Awake.
            if (gamePlayerPrefs == null)
            {
                gamePlayerPrefs = new GamePlayerPrefs();
            }

            audioManager = GetOrAddModule<AudioManager>();
            adsManager = GetOrAddModule<AdsManager>();
            loaderManager = GetOrAddModule<LoaderManager>();
            vibrationManager = GetOrAddModule<VibrationManager>();
            firebaseManager = GetOrAddModule<FirebaseManager>();

            // adsManager is not in this list, so it gets no back reference here and no GMStart
            // later.
            foreach (GameManagerModule module in new GameManagerModule[] { audioManager, loaderManager, vibrationManager, firebaseManager })
            {
                module.gameManager = this;
            }

            lechuck = LeChuckAPI.getInstance();
        }

        private T GetOrAddModule<T>() where T : Component
        {
            T module = GetComponent<T>();
            if (module == null)
            {
                module = gameObject.AddComponent<T>();
            }
            return module;
        }

        protected void Start()
        {
            // The check keeps a duplicate that has not been destroyed yet from starting the
            // modules a second time.
            if (instance != this)
            {
                return;
            }
            StartCoroutine(StartModulesCoroutine());
        }

        private IEnumerator StartModulesCoroutine()
        {
            // One frame later every module's own Start has run (AudioManager builds its sources there).
            yield return null;

            audioManager.GMStart();
            loaderManager.GMStart();
            vibrationManager.GMStart();
            firebaseManager.GMStart();
        }

        public bool IsLechuckApiReady()
        {
            // Each link in the chain is checked for null, so the method gives false rather than
            // throwing while the API is missing.
            return lechuck != null && lechuck.api != null && lechuck.api.isReady();
        }
    }
}
