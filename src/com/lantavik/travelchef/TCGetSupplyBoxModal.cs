/*
 * Drives the modal that offers a supply box in return for watching a rewarded video. Start runs
 * two real-time loops. One shows the saved box count and switches the bulb images. The other
 * requests a video load and sets the animator's "watchVideoEnabled" flag, checking every 3 s while
 * the modal is open and every 30 s otherwise. Opening the modal restarts the ad loop, and a viewed
 * video stops the button animation and opens the game manager's viewed-video modal.
 */
using UnityEngine;
using com.lantavik.gamemgmt;
using com.lantavik.ui;
using System.Collections;
using UnityEngine.Events;
using UnityEngine.UI;

namespace com.lantavik.travelchef
{
    public class TCGetSupplyBoxModal : MonoBehaviour
    {
        [Header("REFERENCES-------------")]
        public Button videoButton;
        public Text bubbleNotification;
        public Image bulbImageON;
        public Image bulbImageOFF;

        /// <summary>
        /// Availability as seen by the current run of the ad loop, reset to false at each restart.
        /// </summary>
        bool getSupplyBoxAvailable;
        /// <summary>
        /// Availability from the previous check, used to spot a video becoming available.
        /// </summary>
        bool isAdAvailable;
        protected TravelChefGameManager gameManager;
        protected AdsManager adsManager;
        GenericModal modal;
        Animator animator;
        /// <summary>
        /// Whether the video button animates. It is re-armed when a video becomes available while
        /// the modal is visible, and cleared once a video is viewed.
        /// </summary>
        bool showButtonAnimation = true;

        protected void Start()
        {
            animator = GetComponent<Animator>();
            gameManager = TravelChefGameManager.instance;
            adsManager = gameManager.adsManager;

            // StartCoroutine runs each loop's first pass at once, so the ad loop's first check
            // happens before modal is assigned below and takes the 30 s wait. The onOpenStart
            // listener below restarts the loop so that opening the modal gets a prompt check.
            UpdateSupplyBoxes();
            UpdateVideoButtonAvailable();

            videoButton.onClick.AddListener(VideoButtonOnClick);

            modal = gameObject.GetComponent<GenericModal>();
            modal.linkedGenericModals.Add(gameManager.modalViewedVideo.modal);
            modal.ResetModal();

            modal.onOpenStart.AddListener(() =>
            {
                UpdateVideoButtonAvailable();
            });
        }

        /// <summary>
        /// Records current availability before requesting a load, then re-arms the button animation
        /// and centres the video button through the animator.
        /// </summary>
        public void Initialize()
        {
            if (!adsManager.IsRewardedVideoAvailable())
            {
                isAdAvailable = false;
            }
            else
            {
                isAdAvailable = true;
            }
            adsManager.LoadRewardedVideoAd();

            showButtonAnimation = true;
            SetVideoButtonAnimation(showButtonAnimation);
            SetVideoButtonPosition(true);
        }

        public void SetVideoButtonPosition(bool isCenter = true)
        {
            if (animator == null)
            {
                animator = GetComponent<Animator>();
            }
            animator.SetBool("buttonPositionCenter", isCenter);
        }

        public void SetVideoButtonAnimation(bool animate = true)
        {
            if (animator == null)
            {
                animator = GetComponent<Animator>();
            }
            showButtonAnimation = animate;
            animator.SetBool("showButtonAnimation", showButtonAnimation);
        }

        void VideoButtonOnClick()
        {
            adsManager.ShowRewardedVideoAd(OnVideoAdViewed);
        }

        void OnVideoAdViewed()
        {
            showButtonAnimation = false;
            SetVideoButtonAnimation(showButtonAnimation);
            gameManager.modalViewedVideo.OpenModal(true, false);
        }

        private void UpdateSupplyBoxes()
        {
            StopCoroutine("UpdateSupplyBoxesCoroutine");
            StartCoroutine("UpdateSupplyBoxesCoroutine");
        }

        private void UpdateVideoButtonAvailable()
        {
            StopCoroutine("UpdateVideoButtonAvailableCoroutine");
            StartCoroutine("UpdateVideoButtonAvailableCoroutine");
        }

        private IEnumerator UpdateSupplyBoxesCoroutine()
        {
            while (true)
            {
                // One box or more shows the lit bulb and zero shows the unlit one, so 2 shows "2"
                // with bulbImageON.
                int boxes = gameManager.GetPlayerPrefs().PlayerTotalSupplyBoxes;
                bubbleNotification.text = boxes.ToString();
                bulbImageON.gameObject.SetActive(boxes > 0);
                bulbImageOFF.gameObject.SetActive(boxes == 0);

                yield return new WaitForSecondsRealtime(0.5f);
            }
        }

        private IEnumerator UpdateVideoButtonAvailableCoroutine()
        {
            getSupplyBoxAvailable = false;

            while (true)
            {
                gameManager.adsManager.LoadRewardedVideoAd();
                if (gameManager.adsManager.IsRewardedVideoAvailable())
                {
                    // The animation is re-armed only when the state changes from unavailable to
                    // available while the modal is visible.
                    if (!isAdAvailable)
                    {
                        if (modal != null)
                        {
                            if (!modal.isInvisible)
                            {
                                showButtonAnimation = true;
                            }
                        }
                    }
                    isAdAvailable = true;
                    // The animation flag is pushed only on the first available pass after a
                    // restart or after a gap in availability.
                    if (!getSupplyBoxAvailable)
                    {
                        SetVideoButtonAnimation(showButtonAnimation);
                    }
                    getSupplyBoxAvailable = true;
                    animator.SetBool("watchVideoEnabled", getSupplyBoxAvailable);
                }
                else
                {
                    isAdAvailable = false;
                    getSupplyBoxAvailable = false;
                    animator.SetBool("watchVideoEnabled", getSupplyBoxAvailable);
                }

                // Polls faster while the modal is open: 3 s instead of 30 s.
                if (modal != null && modal.isOpen)
                {
                    yield return new WaitForSecondsRealtime(3);
                }
                else
                {
                    yield return new WaitForSecondsRealtime(30);
                }
                // Reapplies the last result after the wait without making a new check.
                animator.SetBool("watchVideoEnabled", getSupplyBoxAvailable);
            }
        }

        /// <summary>
        /// Only the "videoShowSound" event plays a sound, and any other event name is ignored.
        /// </summary>
        public void AnimationEventTC(string eventName)
        {
            if (eventName == "videoShowSound")
            {
                gameManager.audioManager.PlaySoundOneShot("windUI");
            }
        }
    }
}
