/*
 * Runs the bottom bar shown in the menus and in the play scene. It polls saved player data on
 * real-time timers to show the supply box count, the total stars and the new-item bubbles, and it
 * polls the ads manager to drive the animator's "supplyBoxAvailable" flag. Start takes the game
 * manager instance and calls Initialize, which starts the polling loops and works out whether this
 * is the play scene from whether a GamePlayManager instance exists. In the play scene, every click
 * handler that opens a modal pauses gameplay drawing and resumes it from the modal's close
 * callback. EnableSupplyBox lets other code switch the ad polling on or off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace com.lantavik.travelchef
{
    public class BottomBar : MonoBehaviour
    {
        [Header("DO NOT SET ----------------------")]
        public bool canUseBooster = true;

        /// <summary>
        /// Setting either flag performs its action once on the next Update, and that Update clears
        /// the flag again.
        /// </summary>
        public bool debugAddSupplyBox;
        public bool debugResetSupplyBox;

        [Header("REFERENCES ----------------------")]
        public Button addButton;
        public Button supplyBoxButton;
        public GameObject starsInfo;
        public GameObject playButton;
        public Text unlockedStars;
        public Image playButtonBG;
        public GenericModal supplyBoxModal;

        [Header("Bubbles ----------------------")]
        public Text bubbleSupplyBoxes;
        public GameObject bestiaryBubble;
        public Text bestiaryBubbleText;
        public GameObject achievementsBubble;
        public Text achievementsBubbleText;

        /// <summary>
        /// Result of the last rewarded-ad check, which is copied into the animator's
        /// "supplyBoxAvailable" bool.
        /// </summary>
        bool getSupplyBoxAvailable;
        bool inPlayScene;
        TravelChefGameManager gameManager;
        Animator animator;
        /// <summary>
        /// Unscaled time at or after which Update next refreshes the bubbles. It starts at 0, so
        /// the first Update refreshes them at once.
        /// </summary>
        float bubblesRefreshTime;

        public bool supplyBoxEnabled;

        void Awake()
        {
            // The animator is fetched in Awake, so it is already set if EnableSupplyBox is called
            // before Start runs.
            animator = GetComponent<Animator>();
        }

        void Start()
        {
            // The manager instance must exist by Start, because Initialize and RefreshBubbles read
            // it.
            gameManager = TravelChefGameManager.instance;
            Initialize();
        }

        void Initialize()
        {
            UpdateSupplyBoxes();
            UpdateAddButton();
            UpdateTotalStars();
            // The play scene is recognised only by a GamePlayManager instance existing. The result
            // gates every PauseDraw call and hides the stars info there.
            inPlayScene = GamePlayManager.instance != null;
            animator.SetBool("inPlayScene", inPlayScene);
            addButton.onClick.AddListener(OnAddSupplyBoxClick);
            starsInfo.SetActive(!inPlayScene);
            RefreshBubbles();
        }

        void Update()
        {
            if (debugAddSupplyBox)
            {
                debugAddSupplyBox = false;

                gameManager.GetPlayerPrefs().PlayerTotalSupplyBoxes += 1;
            }
            if (debugResetSupplyBox)
            {
                debugResetSupplyBox = false;

                gameManager.GetPlayerPrefs().PlayerTotalSupplyBoxes = 0;
                gameManager.GetPlayerPrefs().playerSupplyBoxesCollected.Reset();

            }

            // Unscaled time keeps the one-second bubble refresh running even when the time scale
            // is zero.
            if (bubblesRefreshTime <= Time.unscaledTime)
            {
                bubblesRefreshTime = Time.unscaledTime + 1;
                RefreshBubbles();
            }
        }

        /// <summary>
        /// Each bubble shows its count and is visible only when the count is above zero: 3 new
        /// animals shows "3", while 0 hides the bubble. Unassigned references are skipped.
        /// </summary>
        void RefreshBubbles()
        {
            if (achievementsBubble != null)
            {
                int value = gameManager.GetPlayerPrefs().playerNewAchievements;
                if (achievementsBubbleText != null)
                {
                    achievementsBubbleText.text = value.ToString();
                }
                if (value > 0)
                {
                    achievementsBubble.SetActive(true);
                }
                else
                {
                    achievementsBubble.SetActive(false);
                }
            }
            if (bestiaryBubble != null)
            {
                int value = gameManager.GetPlayerPrefs().playerNewAnimals;
                if (bestiaryBubbleText != null)
                {
                    bestiaryBubbleText.text = value.ToString();
                }
                if (value > 0)
                {
                    bestiaryBubble.SetActive(true);
                }
                else
                {
                    bestiaryBubble.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Each opening handler pairs PauseDraw(true) before the modal with PauseDraw(false) in its
        /// close callback, and both run only in the play scene.
        /// </summary>
        public void OnBestiarioClick()
        {
            if (inPlayScene)
            {
                GamePlayManager.instance.PauseDraw(true);
            }

            gameManager.modalsManagerHandler.OpenModal("bestiary", () =>
            {
                if (inPlayScene)
                {
                    GamePlayManager.instance.PauseDraw(false);
                }
            });
        }

        public void OnAchievementsClick()
        {
            if (inPlayScene)
            {
                GamePlayManager.instance.PauseDraw(true);
            }

            gameManager.modalsManagerHandler.OpenModal("achievements", () =>
            {
                if (inPlayScene)
                {
                    GamePlayManager.instance.PauseDraw(false);
                }
            });
        }

        public void OnSettingsClick()
        {
            if (inPlayScene)
            {
                GamePlayManager.instance.PauseDraw(true);
            }

            gameManager.modalSettings.ModalOpen(null, (bool success) =>
            {
                if (inPlayScene)
                {
                    GamePlayManager.instance.PauseDraw(false);
                }
            });
        }

        /// <summary>
        /// In the play scene, the bar's own supplyBoxModal is opened, and nothing happens if it is
        /// unassigned. Elsewhere, the game manager's get-supply-box modal is opened.
        /// </summary>
        void OnAddSupplyBoxClick()
        {
            if (inPlayScene)
            {
                if (supplyBoxModal != null)
                {
                    if (inPlayScene)
                    {
                        GamePlayManager.instance.PauseDraw(true);
                    }
                    supplyBoxModal.ModalOpen(null, (bool success) =>
                    {
                        if (inPlayScene)
                        {
                            GamePlayManager.instance.PauseDraw(false);
                        }
                    });
                }
            }
            else
            {
                if (inPlayScene)
                {
                    GamePlayManager.instance.PauseDraw(true);
                }

                gameManager.modalGetSupplyBox.ModalOpen(null, (bool success) =>
                {
                    if (inPlayScene)
                    {
                        GamePlayManager.instance.PauseDraw(false);
                    }
                });
            }
        }

        /// <summary>
        /// Stopping the coroutine by name before starting it by name keeps one running copy of each
        /// loop, and a repeat call restarts that loop from the top.
        /// </summary>
        private void UpdateTotalStars()
        {
            StopCoroutine("UpdateTotalStarsCoroutine");
            StartCoroutine("UpdateTotalStarsCoroutine");
        }

        private void UpdateSupplyBoxes()
        {
            StopCoroutine("UpdateSupplyBoxesCoroutine");
            StartCoroutine("UpdateSupplyBoxesCoroutine");
        }

        private void UpdateAddButton()
        {
            StopCoroutine("CheckGetSupplyBoxAvailableCoroutine");
            StartCoroutine("CheckGetSupplyBoxAvailableCoroutine");
        }

        /// <summary>
        /// Refreshes the box count every half second of real time until the coroutine is stopped or
        /// the object is deactivated.
        /// </summary>
        private IEnumerator UpdateSupplyBoxesCoroutine()
        {
            while (true)
            {
                if (gameManager != null)
                {
                    if (bubbleSupplyBoxes != null)
                    {
                        bubbleSupplyBoxes.text = gameManager.GetPlayerPrefs().PlayerTotalSupplyBoxes.ToString();
                    }
                }

                yield return new WaitForSecondsRealtime(0.5f);
            }
        }


        private IEnumerator UpdateTotalStarsCoroutine()
        {
            while (true)
            {
                if (gameManager != null)
                {
                    unlockedStars.text = gameManager.GetPlayerPrefs().playerTotalStars.ToString();
                }

                yield return new WaitForSecondsRealtime(0.5f);
            }
        }

        /// <summary>
        /// Clears the flag and waits one real-time second, then loops. Each pass requests a
        /// rewarded video load, checks availability, sets the animator flag, and waits 10 s when a
        /// video is available or 3 s when none is.
        /// </summary>
        private IEnumerator CheckGetSupplyBoxAvailableCoroutine()
        {
            getSupplyBoxAvailable = false;

            yield return new WaitForSecondsRealtime(1);

            while (true)
            {
                gameManager.adsManager.LoadRewardedVideoAd();
                if (gameManager.adsManager.IsRewardedVideoAvailable())
                {
                    getSupplyBoxAvailable = true;
                    animator.SetBool("supplyBoxAvailable", getSupplyBoxAvailable);
                    yield return new WaitForSecondsRealtime(10);
                }
                else
                {
                    getSupplyBoxAvailable = false;
                    animator.SetBool("supplyBoxAvailable", getSupplyBoxAvailable);
                    yield return new WaitForSecondsRealtime(3);
                }
            }
        }

        /// <summary>
        /// Enabling restarts the ad poll, so the available flag updates after that loop's
        /// one-second delay. Disabling stops the poll and forces the flag off at once. The
        /// lost-games count goes straight to the animator and is 0 by default.
        /// </summary>
        public void EnableSupplyBox(bool enable, int consecutiveLostGames = 0)
        {
            animator.SetInteger("consecutiveLostGames", consecutiveLostGames);
            supplyBoxEnabled = enable;

            animator.SetBool("supplyBoxEnabled", supplyBoxEnabled);
            if (enable)
            {
                UpdateAddButton();
            }
            else
            {
                animator.SetBool("supplyBoxAvailable", false);
                StopCoroutine("CheckGetSupplyBoxAvailableCoroutine");
            }
        }

        public void SetWorldColor(Color color)
        {
            playButtonBG.color = color;
        }
    }
}
