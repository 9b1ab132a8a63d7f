/*
 * Handles the play screen. The play button opens the "TC5World" scene through the game manager's
 * loader. The two store buttons are hidden at Start and open links taken from the game manager's
 * config.
 */
using UnityEngine;
using com.lantavik.gamemgmt;

namespace com.lantavik.travelchef
{
    public class TCPlayScene : MonoBehaviour
    {
        [Header("REFERENCES ----------------------")]
        public GameObject buttonGooglePlay;
        public GameObject buttonAppStore;

        [Header("DO NOT SET ----------------------")]
        int currentIntroSceneIdx;
        TravelChefGameManager gameManager;
        Animator animatorParent;
        Animator currentAnimator;

        void Awake()
        {
            // The manager instance must already exist when Awake runs.
            gameManager = TravelChefGameManager.instance;
        }

        void Start()
        {
            buttonAppStore.SetActive(false);
            buttonGooglePlay.SetActive(false);
        }

        public void OnPlayClick()
        {
            OpenWorldsScene();
        }

        void OpenWorldsScene()
        {
            gameManager.loaderManager.OpenScene("TC5World");
        }

        public void OnAppStoreClick()
        {
            com.lantavik.tools.CUtils.OpenUrl(gameManager.config.urlAppStore);
        }

        public void OnGooglePlayClick()
        {
            com.lantavik.tools.CUtils.OpenUrl(gameManager.config.urlGooglePlay);
        }
    }
}
