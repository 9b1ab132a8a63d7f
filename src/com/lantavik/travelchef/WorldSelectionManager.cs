/*
 * Runs the world-selection screen. It collects every WorldSelectionFG child, numbers them in
 * hierarchy order, and slides a content rect by the offset between cards so the chosen card takes
 * the old one's place. Start initializes the cards, and a coroutine then goes, one frame later, to
 * the world index saved in player prefs. GoTo is the hub: it blurs the old card, focuses the new
 * one, tweens the content, updates the background, saves the index and refills the level list
 * through SetWorldLevels. OpenWorld, OpenWorldFast and CloseWorld toggle the level-screen animator
 * booleans and the card's isOpen flag, which GoNext and GoPrev check before moving.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using DG.Tweening;
using com.lantavik.tools;
using com.lantavik.travelchef;

namespace com.lantavik.travelchef
{
    public class WorldSelectionManager : MonoBehaviour
    {
        /// <summary>
        /// Duration in seconds of a normal slide. Instant moves still tween, but over a quarter of
        /// this, so 0.6 becomes 0.15 seconds.
        /// </summary>
        public float displacementTime = 0.6f;

        [TitleAttribute("References")]

        public RectTransform worldsContentRect;
        public RectTransform worldLevelContentRect;
        public WorldSelectionBG worldSelectionBG;

        [TitleAttribute("World levels references")]

        public Text worldLevelsDetailWorldNumber;
        public Image worldLevelsDetailFlag;
        public Image worldLevelsDetailLogo;
        public Image worldStarsBG;
        public Text worldStarsUnlocked;
        [ListDrawerSettings(Expanded = false, NumberOfItemsPerPage = 5)]
        public WorldLevelItem[] worldLevelItems;

        public bool debug;

        [TitleAttribute("Do not set")]

        public SwipeHelper swipeHelper;
        [ListDrawerSettings(Expanded = false)]
        public WorldSelectionFG[] worldsSelectionFG;
        public WorldSelectionFG currentWorld;
        /// <summary>
        /// Stays -1 with currentWorld null until the first GoTo, and GoNext and GoPrev do nothing
        /// during that time.
        /// </summary>
        public int currentWorldIdx;
        /// <summary>
        /// Holds the running slide, which GoTo completes before it starts the next one.
        /// </summary>
        private Tween currentTween;
        private Animator animator;

        /// <summary>
        /// OpenWorld and OpenWorldFast set exactly one of these two animator flags to true, and
        /// CloseWorld clears both.
        /// </summary>
        private string animationShowLevelScreenParameter = "showLevelsScreen";
        private string animationShowLevelScreenFastParameter = "showLevelsScreenFast";

        [TitleAttribute("UPDATE UI")]
        [PropertyOrder(-1)]
        [ButtonAttribute(ButtonSizes.Large)]
        public void DoUpdateUI()
        {
            this.UpdateUI();
        }

        [TitleAttribute("CHEAT")]
        [PropertyOrder(-2)]
        [ButtonAttribute(ButtonSizes.Large)]
        public void DoCheat1Level()
        {
            this.Cheat1LevelForCurrentWorld();
        }

        protected TravelChefGameManager gameManager;


        /// <summary>
        /// Reads TravelChefGameManager.instance on first use and caches it. Several methods below
        /// use the gameManager field directly.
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
            Resources.UnloadUnusedAssets(); // Not realy, just a nice place to do it

            // Including inactive children means disabled cards still get an index.
            this.worldsSelectionFG = this.GetComponentsInChildren<WorldSelectionFG>(true);
           
        }

        [ContextMenu("Update UI with WORLD Settings")]
        public void UpdateUI()
        {
            // Awake is called by hand so that the editor button refreshes the card array outside
            // play mode. This also repeats the asset unload.
            this.Awake();
            foreach (WorldSelectionFG world in this.GetComponentsInChildren<WorldSelectionFG>(true))
            {
                world.UpdateUI();
            }
        }

        [ContextMenu("Cheat 1 Level in current world")]
        public void Cheat1LevelForCurrentWorld()
        {
            this.Awake();
            if (this.currentWorld != null)
            {
                // The level list and the card are refreshed only when the prefs report that a
                // level was actually granted.
                bool cheated = this.GameManager().GetPlayerPrefs().Cheat1LevelForCurrentWorld();
                if(cheated)
                {
                    this.SetWorldLevels();
                    this.currentWorld.UpdateUI();
                }
            }
        }


        private void Start()
        {
            this.animator = this.GetComponent<Animator>();
            this.swipeHelper = this.GetComponent<SwipeHelper>();

            // Each card gets its position in the array and the total count, which its CanGoNext
            // and CanGoPrev use.
            int worldIdx = 0;
            foreach (WorldSelectionFG world in this.worldsSelectionFG)
            {
                world.Initialize(this, worldIdx, this.worldsSelectionFG.Length);
                worldIdx++;
            }
            // Clearing the current world makes the first GoTo measure its slide from card 0.
            this.currentWorldIdx = -1;
            this.currentWorld = null;
            this.StartCoroutine("GoToStartWorldCoroutine");


            // GameManager() runs before the arguments are evaluated, so gameManager is already
            // filled when gamePlayerPrefs is read.
            GameManager().audioManager.SetAlternativeMusic(gameManager.gamePlayerPrefs.musicSetting, "jungleMusic", true);
        }

        private IEnumerator GoToStartWorldCoroutine()
        {
            WorldSelectionFG startWorld = null;
            // The saved index is read before the yield. A value of -1, or one past the end, falls
            // back to world 0 below.
            int startWorldIdx = this.GameManager().GetPlayerPrefs().currentWorldIdx;
            
            if (startWorldIdx >= 0 && startWorldIdx < this.worldsSelectionFG.Length)
            {
                startWorld = this.worldsSelectionFG[startWorldIdx];
            }

            // Delays the first GoTo by one frame after Start.
            yield return null;

            if (startWorld != null)
            {
                this.GoTo(startWorldIdx, true);
            }
            else
            {
                this.GoTo(0, true);
            }
        }

        public void CloseWorld()
        {
            // Reverses OpenWorld. It restores the normal time scale, shows the plane and back
            // button, refocuses the card without a jump, clears isOpen so swiping works again, and
            // turns off both level-screen flags. It expects currentWorld to be set.
            Time.timeScale = 1;
            this.worldSelectionBG.ShowPlane();
            this.worldSelectionBG.ShowBackButton();
            this.currentWorld.OnWorldFocus(false);
            this.currentWorld.isOpen = false;
            this.animator.SetBool(this.animationShowLevelScreenFastParameter, false);
            this.animator.SetBool(this.animationShowLevelScreenParameter, false);
            this.Log("Close world " + this.currentWorld.worldConfig.name);
        }

        public void OpenWorld()
        {
            if (this.currentWorld != null && !this.currentWorld.IsLocked())
            {
                // Uses the gameManager field, which GameManager() filled during Start.
                gameManager.audioManager.PlaySoundOneShot("planeGo");
                this.worldSelectionBG.HidePlane();
                this.worldSelectionBG.HideBackButton();
                this.currentWorld.OnWorldBlur(false);
                this.currentWorld.isOpen = true;
                this.animator.SetBool(this.animationShowLevelScreenFastParameter, false);
                this.animator.SetBool(this.animationShowLevelScreenParameter, true);
                this.Log("Open world Normal speed" + this.currentWorld.worldConfig.name);
            }
        }

        /// <summary>
        /// Same as OpenWorld but without the plane sound. It raises the fast flag instead of the
        /// normal one, and GoTo uses it for auto-open.
        /// </summary>
        public void OpenWorldFast()
        {
            if (this.currentWorld != null && !this.currentWorld.IsLocked())
            {
                this.worldSelectionBG.HidePlane();
                this.worldSelectionBG.HideBackButton();
                this.currentWorld.OnWorldBlur(false);
                this.currentWorld.isOpen = true;
                this.animator.SetBool(this.animationShowLevelScreenFastParameter, true);
                this.animator.SetBool(this.animationShowLevelScreenParameter, false);
                this.Log("Open world Fast speed" + this.currentWorld.worldConfig.name);
            }
        }

        public void GoNext()
        {
            // Navigation is ignored before the first GoTo and while a world is open. There is no
            // neighbour past either end, so nothing happens there.
            if (this.currentWorld != null && !this.currentWorld.isOpen)
            {
                int nextIdx = this.currentWorldIdx + 1;
                if (nextIdx < this.worldsSelectionFG.Length)
                {
                    this.GoTo(nextIdx);
                }
            }
        }

        public void GoPrev()
        {
            if (this.currentWorld != null && !this.currentWorld.isOpen)
            {
                int prevIdx = this.currentWorldIdx - 1;
                if (prevIdx >= 0)
                {
                    this.GoTo(prevIdx);
                }
            }
        }

        public void GoTo(int worldIndex, bool instant = false)
        {
            WorldSelectionFG oldWorld = this.currentWorld;

            // Only the upper bound is checked here. An index at or past the array length is logged
            // and ignored.
            if (this.worldsSelectionFG.Length > worldIndex)
            {
                if (oldWorld != null)
                {
                    oldWorld.OnWorldBlur(false);
                }
                else
                {
                    // On the first call there is no previous card, so card 0 is the reference. If
                    // card 0 is at x=0 and card 2 is at x=1600, the content moves by -1600.
                    oldWorld = this.worldsSelectionFG[0];
                }

                this.currentWorldIdx = worldIndex;
                this.currentWorld = this.worldsSelectionFG[worldIndex];
                this.currentWorld.OnWorldFocus(instant);


                if (this.currentTween != null)
                {
                    // Kill(true) completes the previous slide, so localPosition is at its final
                    // value before the relative move below is computed from it.
                    this.currentTween.Kill(true);
                }

                Vector3 newPosition = this.GetNewPosition(this.currentWorld, oldWorld);

                // The move is relative: the content goes from where it is now by minus the offset
                // between the target card and the previous card.
                this.currentTween = this.worldsContentRect.DOLocalMove(this.worldsContentRect.localPosition - newPosition, instant ? this.displacementTime/4 : this.displacementTime, false).SetEase(Ease.OutCirc);

                if (instant)
                {
                    this.worldSelectionBG.SetWorldInstant(this.currentWorld.worldConfig);
                }
                else
                {
                    this.worldSelectionBG.SetWorldTransition(this.currentWorld.worldConfig);
                }

                // The index is saved so that the next visit to this screen starts on this world.
                GameManager().GetPlayerPrefs().currentWorldIdx = this.currentWorldIdx;

                SetWorldLevels();
                // autoOpenWorld works as a one-shot flag. It is cleared, then the new card opens
                // fast. That succeeds only if the card is unlocked, because the card just received
                // focus.
                if(GameManager().autoOpenWorld)
                {
                    GameManager().autoOpenWorld = false;
                    this.currentWorld.OpenWorldFast();
                    SetWorldLevels();
                }
                else if(!this.currentWorld.IsLocked())
                {
                    // The animal sound plays only for unlocked worlds and only when the world is
                    // not auto-opened.
                    gameManager.audioManager.PlaySoundOneShot(this.currentWorld.animalSound);  
                }
                }
            else
            {
                this.Log("Invalid world index: " + worldIndex);
            }
        }

        public Vector3 GetNewPosition(WorldSelectionFG currentWorld, WorldSelectionFG oldWorld)
        {
            // Returns zero when there is no previous card. GoTo always passes one, falling back to
            // card 0.
            if(oldWorld == null)
            {
                return Vector3.zero;
            }
            return currentWorld.gameObject.GetComponent<RectTransform>().localPosition - oldWorld.gameObject.GetComponent<RectTransform>().localPosition;
        }

        /// <summary>
        /// Fills the level-screen header from the current world's config. It then assigns the
        /// levels to slots in order, limited by the number of slots. With 12 levels and 10 slots,
        /// 10 are shown. With 6 levels and 10 slots, 6 are set up and 4 hidden. With no levels,
        /// every slot is hidden and the header is left as it was.
        /// </summary>
        public void SetWorldLevels()
        {
            WorldLevelItem levelItem;
            int index = 0;
            WorldLevelScriptableObject[] worldLevels = this.currentWorld.worldConfig.worldLevels;

            if (worldLevels.Length > 0)
            {
                this.worldLevelsDetailWorldNumber.text = this.currentWorld.worldConfig.numberString;
                this.worldLevelsDetailWorldNumber.color = this.currentWorld.worldConfig.selectionFontColor;
                this.worldLevelsDetailFlag.sprite = this.currentWorld.worldConfig.selectionFlagImage;
                this.worldLevelsDetailLogo.sprite = this.currentWorld.worldConfig.selectionLogoImage;
                this.worldStarsUnlocked.text = GameManager().GetPlayerPrefs().GetPlayerStarsForWorld(this.currentWorld.worldConfig.number) + "/" + this.currentWorld.worldConfig.totalStars;
                this.worldStarsBG.color = this.currentWorld.worldConfig.selectionBGColor;

                for (; index < worldLevels.Length && index < worldLevelItems.Length; index++)
                {
                    levelItem = this.worldLevelItems[index];
                    levelItem.gameObject.SetActive(true);
                    // Clean runs before SetUp, so a slot reused from the previous world starts
                    // empty.
                    levelItem.Clean();
                    levelItem.worldSelectionManager = this;
                    levelItem.SetUp(worldLevels[index]);
                }
                // Slots beyond this world's levels are put OFF.
                for (; index < worldLevelItems.Length; index++)
                {
                    this.worldLevelItems[index].gameObject.SetActive(false);
                }
            }
            else
            {
                // put all slots OFF
                foreach(WorldLevelItem item in this.worldLevelItems)
                {
                    item.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Writes to the console only when debug is enabled in the inspector.
        /// </summary>
        private void Log(string msg)
        {
            if (this.debug)
            {
                Debug.Log(msg);
            }
        }
    }
}
