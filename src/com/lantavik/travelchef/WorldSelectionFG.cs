/*
 * Drives one world card in the world-selection carousel. It copies texts, sprites and colours from
 * its WorldScriptableObject, tracks whether it has focus, and mirrors focus, navigation and lock
 * state into Animator booleans. WorldSelectionManager calls Initialize with the card's index and
 * the card count, then calls OnWorldFocus or OnWorldBlur as the selection moves. The card's own
 * navigation and open actions pass back to that manager, and the open actions first check focus
 * and lock. The lock state combines two test flags, the world's availability and the player's
 * total stars against the required stars.
 */
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using DG.Tweening;
using com.lantavik.tools;
using com.lantavik.travelchef;

namespace com.lantavik.travelchef
{
    public class WorldSelectionFG : MonoBehaviour
    {
        [Header("References ----------------------")]
        public WorldScriptableObject worldConfig;
        public Text requiredStarsText;
        public Text unlockedStarsText;
        public Text worldNumberText;
        public Image worldFlagImage;
        public Image worldLogoImage;
        public Image worldSelectionUnlockedImage;
        public Image worldSelectionLockedImage;
        public Image worldStarsBG;
        public string animalSound;

        [Header("Settings ----------------------")]
        public bool forceLocked; // test purposes
        public bool forceUnlocked; // test purposes

        /// <summary>
        /// Used only by the instant Play calls in OnWorldFocus and OnWorldBlur, which jump to the
        /// end of these states on this layer.
        /// </summary>
        public int animatorFocusLayer = 0;
        public string animatorFocusStateName = "WorldFocus";
        public string animatorBlurStateName = "WorldBlur";

        [Header("Do not set ----------------------")]
        private WorldSelectionManager worldSelectionManager;
        private int worldIdx;
        private int totalWorlds;
        private bool isFocused;
        private Animator animator;
        /// <summary>
        /// WorldSelectionManager sets this on open and close; while it is true the manager ignores
        /// GoNext and GoPrev.
        /// </summary>
        public bool isOpen;

        protected TravelChefGameManager gameManager;


        /// <summary>
        /// Reads TravelChefGameManager.instance on first use and caches it in gameManager for later
        /// calls.
        /// </summary>
        private TravelChefGameManager GameManager()
        {
            if (gameManager == null)
            {
                gameManager = TravelChefGameManager.instance;
            }

            return gameManager;
        }

        private void Awake()
        {
            this.animator = this.GetComponent<Animator>();
        }

        [TitleAttribute("UPDATE UI")]

        [PropertyOrder(-1)]
        [ButtonAttribute(ButtonSizes.Large)]
        public void DoUpdateUI()
        {
            this.UpdateUI();
        }

        /// <summary>
        /// The instant blur comes first, so the animator starts in the blur state.
        /// UpdateAnimatorParameters runs again after worldIdx and totalWorlds are stored, because
        /// CanGoNext and CanGoPrev inside the blur call still saw the old values.
        /// </summary>
        public void Initialize(WorldSelectionManager worldSelectionManager, int worldIdx, int totalWorlds)
        {
            this.OnWorldBlur(true);
            this.worldSelectionManager = worldSelectionManager;
            this.worldIdx = worldIdx;
            this.totalWorlds = totalWorlds;
            this.isFocused = false;
            this.UpdateAnimatorParameters();
            this.UpdateUI();
        }

        [ContextMenu("Update UI with WORLD Settings")]
        public void UpdateUI()
        {
            if (this.worldConfig != null)
            {
                // The star count needs the game manager's saved prefs, which only exist in play
                // mode. The editor button and context menu copy only the static config fields. For
                // example, 7 stars out of 30 shows "7/30".
                if (Application.isPlaying)
                { 
                    this.unlockedStarsText.text = this.GameManager().GetPlayerPrefs().GetPlayerStarsForWorld(this.worldConfig.number)+"/"+this.worldConfig.totalStars;
                }
                this.requiredStarsText.text = this.worldConfig.requiredStars.ToString();
                this.worldNumberText.text = this.worldConfig.numberString;
                this.worldNumberText.color = this.worldConfig.selectionFontColor;
                this.worldFlagImage.sprite = this.worldConfig.selectionFlagImage;
                this.worldLogoImage.sprite = this.worldConfig.selectionLogoImage;
                this.worldSelectionUnlockedImage.sprite = this.worldConfig.selectionUnlockedImage;
                this.worldSelectionLockedImage.sprite = this.worldConfig.selectionLockedImage;
                this.worldStarsBG.color = worldConfig.selectionBGColor;

            }
        }

        /// <summary>
        /// False only for the last card. With totalWorlds 5, indexes 0 to 3 can go next and index 4
        /// cannot.
        /// </summary>
        public bool CanGoNext()
        {
            return this.worldIdx < this.totalWorlds - 1;
        }

        public bool CanGoPrev()
        {
            return this.worldIdx > 0;
        }

        public void GoPrev()
        {
            this.worldSelectionManager.GoPrev();
        }

        public void GoNext()
        {
            this.worldSelectionManager.GoNext();
        }


        /// <summary>
        /// Acts only when this card has focus and is unlocked. Otherwise it just logs the world
        /// name. The manager then repeats the lock check on its own current world.
        /// </summary>
        public void OpenWorldFast()
        {
            if (this.isFocused && !this.IsLocked())
            {
                this.worldSelectionManager.OpenWorldFast();
            }
            else
            {
                Debug.Log("World not available " + this.worldConfig.name);
            }
        }

        public void OpenWorld()
        {
            if (this.isFocused && !this.IsLocked())
            {
                this.worldSelectionManager.OpenWorld();
            }
            else
            {
                Debug.Log("World not available " + this.worldConfig.name);
            }
        }

        /// <summary>
        /// forceUnlocked overrides everything. Otherwise any of forceLocked, an unavailable world
        /// or too few total stars locks the card, for example 12 total stars against requiredStars
        /// 15. This method reads TravelChefGameManager.instance directly, not the cached field.
        /// </summary>
        public bool IsLocked()
        {
            if(this.forceUnlocked)
            {
                return false;
            }
            return (this.forceLocked || !this.IsAvailable() || TravelChefGameManager.instance.GetPlayerPrefs().playerTotalStars < this.worldConfig.requiredStars);
        }

        public bool IsAvailable()
        {
            return this.worldConfig.isAvailable ;
        }


        /// <summary>
        /// With instant, the animator jumps to normalized time 1 of the focus state. Without it,
        /// only the isFocused parameter changes, and the controller's transitions animate the
        /// change.
        /// </summary>
        public void OnWorldFocus(bool instant = false)
        {
            this.isFocused = true;
            this.UpdateAnimatorParameters();

            if (this.animator != null && instant)
            {
                this.animator.Play(this.animatorFocusStateName, this.animatorFocusLayer, 1f);
            }
        }

        public void OnWorldBlur(bool instant = false)
        {
            this.isFocused = false;
            this.UpdateAnimatorParameters();

            if (this.animator != null && instant)
            {
                this.animator.Play(this.animatorBlurStateName, this.animatorFocusLayer, 1f);
            }
        }

        /// <summary>
        /// All five booleans are pushed on every call, and lock and availability are re-evaluated
        /// each time. The names must match the parameters in the Animator controller.
        /// </summary>
        protected void UpdateAnimatorParameters()
        {
            if (this.animator != null)
            {
                this.animator.SetBool("isFocused", this.isFocused);
                this.animator.SetBool("canGoNext", this.CanGoNext());
                this.animator.SetBool("canGoPrev", this.CanGoPrev());
                this.animator.SetBool("isLocked", this.IsLocked());
                this.animator.SetBool("isAvailable", this.IsAvailable());
                 
            }

        }

        /// <summary>
        /// Uses the cached gameManager field rather than GameManager(), so it reads whatever an
        /// earlier GameManager() call stored.
        /// </summary>
        public void OnGetFullGameClick()
        {
            CUtils.OpenUrl(this.gameManager.config.urlStores);
        }
    }
}
