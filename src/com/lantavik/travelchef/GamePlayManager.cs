/*
 * Runs a play scene's level. It registers itself as the static instance while it is alive and
 * applies the simulation speed as Time.timeScale unless drawing is paused. On Start it consumes a
 * help request left on TravelChefGameManager, spending one supply box to show the help pointer.
 * GoBackToMenu loads the world selection and flags it to open a world on arrival.
 */
using UnityEngine;

namespace com.lantavik.travelchef
{
    /// <summary>
    /// Play scene manager: the level, the simulation speed and the help pointer.
    /// </summary>
    public class GamePlayManager : MonoBehaviour
    {
        public static GamePlayManager instance;

        public GameplayBoot gameplayBoot;
        public HelpPointerScriptTutorial tutorialObject;
        public WorldLevelScriptableObject levelConfig;

        private bool drawPaused;
        private float simulationTimeScaleValue = 1f;

        /// <summary>
        /// Applied as Time.timeScale while drawing is not paused.
        /// </summary>
        public float simulationTimeScale
        {
            get { return simulationTimeScaleValue; }
            set
            {
                simulationTimeScaleValue = value;
                // While drawing is paused the value is only stored. For example, setting 2 while
                // paused keeps timeScale at 0 until PauseDraw(false) applies the 2.
                if (!drawPaused)
                {
                    Time.timeScale = value;
                }
            }
        }

        void Awake()
        {
            instance = this;
        }

        void OnDestroy()
        {
            // The slot is cleared only if it still holds this object, so a newer manager that has
            // already woken is not cleared.
            if (instance == this)
            {
                instance = null;
            }
        }

        void Start()
        {
            Time.timeScale = simulationTimeScale;

            // Set by the end modal's help button before it reloads the level.
            TravelChefGameManager gameManager = TravelChefGameManager.instance;
            if (gameManager.useHelpRequested)
            {
                gameManager.useHelpRequested = false;
                // With no box, the request is still cleared and no pointer is shown.
                if (gameManager.GetPlayerPrefs().PlayerTotalSupplyBoxes > 0)
                {
                    gameManager.GetPlayerPrefs().PlayerTotalSupplyBoxes -= 1;
                    gameplayBoot.helpPointerScriptTutorial.ShowTutorial();
                }
            }
        }

        public void PauseDraw(bool pause)
        {
            drawPaused = pause;
            Time.timeScale = pause ? 0 : simulationTimeScale;
        }

        public void GoBackToMenu()
        {
            TravelChefGameManager.instance.autoOpenWorld = true;
            TravelChefGameManager.instance.loaderManager.OpenScene("TC5World");
        }
    }
}
