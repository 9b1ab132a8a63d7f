/*
 * Shows the end-of-level result. OpenModal takes the star count, and Initialize uses it to set the
 * stars, the success or fail panel, the chef animation and the bubbles before the GenericModal
 * opens. The next-level, menu and replay buttons first show an interstitial ad when the level
 * number is divisible by 4, passing the same continuation as both of the ad's callbacks. The
 * bestiary and get-help buttons hide this modal while the other modal is open, then show it again
 * and refresh the bubbles when that modal closes.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using com.lantavik.gamemgmt;
using com.lantavik.tools;
using UnityEngine.Events;

namespace com.lantavik.travelchef
{
    public class TCEndGameModal : MonoBehaviour
    {

        [Header("------ REFERENCES ----------")]
        public Image[] starsColor;
        public Image[] starsEmpty;
        public Text[] starsTexts; // Store texts for each star, to show on win
        public GameObject panelSuccess;
        public GameObject panelFail;
        public GameObject panelPromo;
        public GameObject pleaseWaitPanel;
        public Button buttonNextLevel;
        public Animator chefAnimator;

        [Header("------ BUBBLE ----------")]
        public GameObject bestiaryBubble;
        public Text bestiaryBubbleText;
        public GameObject helpObject;
        public GameObject useHelpObject;
        public GameObject getHelpObject;
        public Text helpBubbleText;

        [Header("DO NOT SET ----------------------")]
        public TravelChefGameManager gameManager;
        public GamePlayManager gamePlayManager;
        GenericModal modal;
        int totalStars; // Store totalStars, to set text active on win

        [Header("------ Settings ----------")]
        public string audioStarUnlock = "star_unlock";
        public string audioLevelWin = "level_win";
        public string audioLevelLoose = "level_loose";
        public float audioLevelDelay = 0.25f;

        void OnEnable()
        {
            modal = gameObject.GetComponent<GenericModal>();
        }

        void Start()
        {
            modal.ResetModal();

            gameManager = TravelChefGameManager.instance;
            gamePlayManager = GamePlayManager.instance;

            panelPromo.SetActive(false);
            panelSuccess.SetActive(false);
            panelFail.SetActive(true);
        }

        void SwitchStarsColor(bool on)
        {
            foreach (Image star in starsColor)
            {
                star.gameObject.SetActive(on);
            }
        }

        void SwitchStarsEmpty(bool on)
        {
            foreach (Image star in starsEmpty)
            {
                star.gameObject.SetActive(on);
            }
        }

        void Initialize(int totalStars)
        {
            // A win means at least one star, so 0 stars shows the fail panel and plays the chef's
            // "fail" animation.
            bool win = totalStars > 0;
            this.totalStars = totalStars; // Store totalStars

            // All stars start empty, and then the first totalStars coloured stars are switched on:
            // 2 lights starsColor[0] and starsColor[1].
            SwitchStarsEmpty(true);
            SwitchStarsColor(false);

            // Set texts active on win
            for (int j = 0; j < starsTexts.Length; j++)
            {
                starsTexts[j].gameObject.SetActive(false);
            }

            // Only the text for the earned count is shown. With 3 stars and at least 3 texts, that
            // is starsTexts[2]. No text is shown for 0 stars or for a count above the number of
            // texts.
            if (starsTexts.Length >= totalStars && totalStars > 0)
            {
                starsTexts[totalStars - 1].gameObject.SetActive(true);
            }

            if (win)
            {
                for (int i = 0; i < totalStars; i++)
                {
                    starsColor[i].gameObject.SetActive(true);
                }

                // Once the modal finishes opening, the chef plays the animation state named after
                // the star count, such as "2".
                modal.onOpenComplete.AddListener(() =>
                {
                    chefAnimator.Play(totalStars.ToString());
                });
            }
            else

            {
                modal.onOpenComplete.AddListener(() =>
                {
                    chefAnimator.Play("fail");
                });
            }

            panelSuccess.SetActive(win);
            panelFail.SetActive(!win);

            // Returns the chef to "idle" as soon as the modal starts to close.
            modal.onCloseStart.AddListener(() =>
            {
                chefAnimator.Play("idle");
            });

            RefreshBubbles();
        }

        void RefreshBubbles()
        {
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

            // While the tutorial is showing, the help object is hidden. Otherwise it offers
            // use-help when at least one supply box is saved and get-help when none is.
            int boxes = gameManager.GetPlayerPrefs().PlayerTotalSupplyBoxes;
            if (helpBubbleText != null)
            {
                helpBubbleText.text = boxes.ToString();
            }
            if (!gamePlayManager.tutorialObject.showTutorial)
            {
                helpObject.SetActive(true);
                if (boxes > 0)
                {
                    useHelpObject.SetActive(true);
                    getHelpObject.SetActive(false);
                }
                else
                {
                    useHelpObject.SetActive(false);
                    getHelpObject.SetActive(true);
                }
            }
            else
            {
                helpObject.SetActive(false);
            }

            // The promo panel is hidden on success, or on failure when the help object is hidden.
            // In any other case it keeps its current state.
            if (panelSuccess.activeSelf || (panelFail.activeSelf && !helpObject.activeSelf))
            {
                panelPromo.SetActive(false);
            }
        }

        /// <summary>
        /// Replaces the next-level button's listeners with a single action. On level 8 that action
        /// shows the interstitial with callback as both of its callbacks, and on level 9 it invokes
        /// callback directly.
        /// </summary>
        public void SetButtonNextLevel(UnityAction callback)
        {
            UnityAction onCloseAction = () =>
            {
                if (gamePlayManager.levelConfig.levelNumber % 4 == 0)
                {
                    gameManager.adsManager.ShowInterstitialAd(false, callback, callback);
                }
                else
                {
                    callback?.Invoke(); // invoca el callback directamente, sin el close
                }
            };


            buttonNextLevel.onClick.RemoveAllListeners();
            buttonNextLevel.onClick.AddListener(onCloseAction);
        }

        public void OpenModal(int totalStars)
        {
            // Before OnEnable and Start have run, the references they set are looked up here.
            if (modal == null)
            {
                modal = gameObject.GetComponent<GenericModal>();
                gameManager = TravelChefGameManager.instance;
                gamePlayManager = GamePlayManager.instance;
            }
            // Initialize runs before the modal opens, so its onOpenComplete listener is already in
            // place for this opening.
            Initialize(totalStars);
            if (modal != null)
            {
                modal.DoModalOpen();
            }
            else
            {
                modal = gameObject.GetComponent<GenericModal>();
                modal.DoModalOpen();
            }
        }

        /// <summary>
        /// Follows the same rule as the next-level button: level 12 shows an interstitial before
        /// leaving, while level 13 goes straight to the menu.
        /// </summary>
        public void OnMenuClick()
        {
            if (gamePlayManager.levelConfig.levelNumber % 4 == 0)
            {
                gameManager.adsManager.ShowInterstitialAd(false, () => { GoToMenu(); }, () => { GoToMenu(); });
            }
            else
            {
                GoToMenu();
            }
        }
        public void OnReplayClick()
        {
            if (gamePlayManager.levelConfig.levelNumber % 4 == 0)
            {
                gameManager.adsManager.ShowInterstitialAd(false, () => { ReloadScene(); }, () => { ReloadScene(); });
            }
            else
            {
                ReloadScene();
            }
        }

        void GoToMenu()
        {
            pleaseWaitPanel.SetActive(true);
            gamePlayManager.GoBackToMenu();
        }

        void ReloadScene()
        {
            pleaseWaitPanel.SetActive(true);
            gameManager.loaderManager.ReloadSceneAsync();
        }

        public void OnBestiaryClick()
        {
            // The end modal is only made invisible, not closed, while the bestiary is open, and
            // the bubble counts are read again when the bestiary closes.
            modal.MakeInvisible();
            gameManager.modalsManagerHandler.OpenModal("bestiary", () =>
            {
                modal.MakeVisible();
                RefreshBubbles();
            });
        }

        public void OnHelpClick()
        {
            // The request flag is set on the game manager before the scene reload starts.
            gameManager.useHelpRequested = true;
            gameManager.loaderManager.ReloadScene();
        }

        public void OnGetHelpClick()
        {
            modal.MakeInvisible();
            gameManager.modalGetSupplyBox.ModalOpen(null, (bool success) =>
            {
                modal.MakeVisible();
                RefreshBubbles();
            });
        }

        public void OnMobilePromoClick()
        {
            CUtils.OpenUrl(gameManager.config.urlStores);
        }

        /// <summary>
        /// Plays the unlock sound only for earned stars: with totalStars 2, stars 1 and 2 play it
        /// and star 3 stays silent.
        /// </summary>
        public void OnStarShow(int starNumber)
        {
            if (starNumber <= totalStars)
            {
                TravelChefGameManager.instance.audioManager.PlaySound(audioStarUnlock);
            }
        }
        /// <summary>
        /// Forces the modal closed, and does nothing while no GenericModal has been found.
        /// </summary>
        public void Close()
        {
            if (modal != null)
            {
                modal.DoModalCloseForced();
            }
        }
    }
}
