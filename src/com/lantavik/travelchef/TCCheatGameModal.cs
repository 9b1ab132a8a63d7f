/*
 * Runs a cheat panel for the play scene. OpenModal opens its GenericModal only in debug builds or
 * the editor, hiding the tutorial pointer and calling the caller's open action before opening and
 * its close action when the panel closes. The panel's buttons show or trace the tutorial and then
 * force the panel closed, set the target frame rate, or set the gameplay simulation scale. Update
 * writes the current frame rate into the counter text.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using com.lantavik.gamemgmt;
using com.lantavik.tools;
using UnityEngine.Events;

namespace com.lantavik.travelchef
{
    public class TCCheatGameModal : MonoBehaviour
    {
        [Header("References ----------------------")]
        public Text framerateCounter;

        [Header("DO NOT SET ----------------------")]
        public TravelChefGameManager gameManager;
        public GamePlayManager gamePlayManager;
        GenericModal modal;

        void OnEnable()
        {
            // The GenericModal is looked up on each enable, and OpenModal repeats the lookup if
            // the field is still null.
            modal = gameObject.GetComponent<GenericModal>();
        }

        void Start()
        {
            modal.ResetModal();

            gameManager = TravelChefGameManager.instance;
            gamePlayManager = GamePlayManager.instance;
        }

        public void OpenModal(UnityAction onOpen, UnityAction onClose)
        {
            // Release builds outside the editor only log a warning, and neither onOpen nor onClose
            // is invoked.
            if (Debug.isDebugBuild || Application.isEditor)
            {
                onOpen.Invoke();
                gamePlayManager.gameplayBoot.helpPointerScriptTutorial.HideTutorial();
                if (modal != null)
                {
                    // onClose runs from the modal's close callback whatever success value is
                    // passed.
                    modal.ModalOpen(null, (bool success) =>
                    {
                        onClose.Invoke();
                    });
                }
                else
                {
                    modal = gameObject.GetComponent<GenericModal>();
                    modal.ModalOpen(null, (bool success) =>
                    {
                        onClose.Invoke();
                    });
                }
            }
            else
            {
                Debug.LogWarning("Not a debug build");
            }
        }

        public void Close()
        {
            if (modal != null)
            {
                modal.DoModalCloseForced();
            }
        }

        public void DoShowTutorial()
        {
            gamePlayManager.gameplayBoot.helpPointerScriptTutorial.ShowTutorial();
            Close();
        }

        public void DoTraceTutorial()
        {
            gamePlayManager.gameplayBoot.helpPointerScriptTutorial.TraceTutorial();
            Close();
        }

        public void SetTargetFramerate(int frameRate)
        {
            Application.targetFrameRate = frameRate;
        }

        public void SetSimulationScale(float simulationScale)
        {
            gamePlayManager.simulationTimeScale = simulationScale;
        }

        public void Update()
        {
            if (framerateCounter != null)
            {
                // The frame rate comes from the last frame's real duration: 0.02 s gives 1 / 0.02
                // = 50 FPS. Unscaled time keeps Time.timeScale from affecting it.
                framerateCounter.text = Mathf.RoundToInt(1 / Time.unscaledDeltaTime).ToString() + " FPS";
            }
        }
    }
}
