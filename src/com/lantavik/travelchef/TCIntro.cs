/*
 * Plays the intro as a chain of scene animators under a parent animator, then opens the "TC4Play"
 * scene. PlayIntro resets every animator, selects the first one and fires the parent's "showNext"
 * trigger. An "ended" event passed to AnimationEvent fires the current scene's "start" trigger and
 * moves on to the next animator. TCIntroTools forwards "playNext" events to ShowNext, which shows
 * the next scene or, once the list is used up, ends the intro.
 */
using com.lantavik.gamemgmt;
using UnityEngine;
using UnityEngine.UI;

namespace com.lantavik.travelchef
{
    public class TCIntro : MonoBehaviour
    {

        [Header("REFERENCES ----------------------")]
        public Animator[] introAnimators;

        [Header("DO NOT SET ----------------------")]
        int currentIntroSceneIdx;
        TravelChefGameManager gameManager;
        Animator animatorParent;
        Animator currentAnimator;

        public bool debugStart;
        /// <summary>
        /// The manager instance must already exist when Awake runs.
        /// </summary>
        void Awake()
        {
            gameManager = TravelChefGameManager.instance;
            animatorParent = GetComponent<Animator>();
            currentIntroSceneIdx = 0;
        }

        void Start()
        {
            gameManager.audioManager.PlayThemeInChannel("introMusic");
            ResetAnimators();
            PlayIntro();
        }

        Animator GetNextSceneAnimator()
        {
            // Advances only while another animator remains. With 3 animators, index 2 is the last,
            // so the next call returns null, and ShowNext then ends the intro.
            if (currentIntroSceneIdx + 1 < introAnimators.Length)
            {
                currentIntroSceneIdx++;
                return introAnimators[currentIntroSceneIdx];
            }
            else
            {
                return null;
            }
        }

        Animator GetCurrentSceneAnimator()
        {
            return introAnimators[currentIntroSceneIdx];
        }

        void Update()
        {
            if (debugStart)
            {
                debugStart = false;
                PlayIntro();
            }
        }

        void ResetAnimators()
        {
            foreach (Animator animator in introAnimators)
            {
                // Rebind returns each animator to its default state before "Idle" is played, so a
                // replay starts from the beginning.
                animator.Rebind();
                animator.Play("Idle");
            }
            animatorParent.Rebind();
            animatorParent.Play("Start");
        }

        void PlayNext()
        {
            if (currentAnimator != null)
            {
                currentAnimator.SetTrigger("start");
                currentAnimator = GetNextSceneAnimator();
            }
        }

        public void PlayIntro()
        {
            ResetAnimators();
            currentIntroSceneIdx = 0;
            currentAnimator = GetCurrentSceneAnimator();
            ShowNext();
        }

        public void EndIntro()
        {
            gameManager.loaderManager.OpenScene("TC4Play");
        }

        public void AnimationEvent(string eventName)
        {
            if (eventName == "ended")
            {
                PlayNext();
            }
        }

        public void ShowNext()
        {
            if (currentAnimator != null)
            {
                animatorParent.SetTrigger("showNext");
            }
            else
            {
                EndIntro();
            }
        }
    }
}
