/*
 * Tests the in-game modals (supply box getter, end-of-game, cheat) and the play manager's time
 * scale. Boot starts the game and installs the viewed-video, supply box and bestiary modals on the
 * game manager. It hooks sceneLoaded so that BuildPlay constructs the play objects whenever
 * "TC6Game" loads, then opens that scene and runs one second. The built components live in static
 * fields shared by all tests, so every test calls Boot before touching them. Tests in the assembly
 * run one at a time.
 */
using System.Linq;
using AudienceNetwork;
using com.lantavik.travelchef;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using ModalsManagerHandler = com.lantavik.ui.ModalsManagerHandler;

public class PlayModalTests
{
    static TravelChefGameManager gameManager;
    static TCGetSupplyBoxModal box;
    static GenericModal bestiary;
    static TCEndGameModal end;
    static TCCheatGameModal cheat;
    static GamePlayManager play;

    static GameObject Child(GameObject parent, string name) => Program.Child(parent, name);
    static T AddComponentOnChild<T>(GameObject parent) where T : Component => Child(parent, "x").AddComponent<T>();
    static T[] AddComponentOnThreeChildren<T>(GameObject parent) where T : Component =>
        new[] { AddComponentOnChild<T>(parent), AddComponentOnChild<T>(parent), AddComponentOnChild<T>(parent) };
    /// <summary>
    /// Creates a named child holding a GenericModal and gives it one inner child with a
    /// GenericModalChild. Every modal in these tests uses this shape.
    /// </summary>
    static GameObject ModalChild(GameObject parent, string name)
    {
        GameObject child = Child(parent, name);
        child.AddComponent<GenericModal>();
        AddComponentOnChild<GenericModalChild>(child);
        return child;
    }

    // Boot; play scene "TC6Game" at the given level.
    static void Boot(int level, bool tutorial = false, bool failAds = false)
    {
        Program.Start(RuntimePlatform.Android);
        AdSettings.failLoads = failAds;
        gameManager = TravelChefGameManager.instance;
        GameObject managerObject = gameManager.gameObject;
        gameManager.modalViewedVideo = ModalChild(managerObject, "v").AddComponent<TCViewedVideoModal>();
        GameObject supplyBoxObject = ModalChild(managerObject, "s");
        supplyBoxObject.AddComponent<Animator>();
        gameManager.modalGetSupplyBox = supplyBoxObject.GetComponent<GenericModal>();
        box = supplyBoxObject.AddComponent<TCGetSupplyBoxModal>();
        box.videoButton = AddComponentOnChild<Button>(supplyBoxObject);
        box.bubbleNotification = AddComponentOnChild<Text>(supplyBoxObject);
        box.bulbImageON = AddComponentOnChild<Image>(supplyBoxObject);
        box.bulbImageOFF = AddComponentOnChild<Image>(supplyBoxObject);
        (gameManager.modalsManagerHandler = AddComponentOnChild<ModalsManagerHandler>(managerObject)).modals =
            new[] { bestiary = ModalChild(managerObject, "bestiary").GetComponent<GenericModal>() };
        // Runs on every load of "TC6Game", including the reload a replay triggers, so play, end
        // and cheat are rebuilt for that load with the captured level and tutorial flag.
        SceneManager.sceneLoaded += (scene, mode) => { if (scene.name == "TC6Game") BuildPlay(level, tutorial); };
        gameManager.loaderManager.OpenScene("TC6Game");
        Engine.Run(1);
    }

    static void BuildPlay(int level, bool tutorial)
    {
        // The root stays inactive until every field is assigned. Unity then runs the components'
        // Awake and OnEnable at SetActive(true), when all references are already in place.
        GameObject root = new GameObject("P"); root.SetActive(false);
        play = root.AddComponent<GamePlayManager>();
        (play.levelConfig = ScriptableObject.CreateInstance<WorldLevelScriptableObject>()).levelNumber = level;
        HelpPointerScriptTutorial tutorialObject =
            play.tutorialObject = root.AddComponent<HelpPointerScriptTutorial>();
        tutorialObject.showTutorial = tutorial;
        (tutorialObject.pointer = Child(root, "p")).SetActive(false);
        (play.gameplayBoot = root.AddComponent<GameplayBoot>()).helpPointerScriptTutorial = tutorialObject;
        end = BuildEnd(root);
        GameObject cheatObject = ModalChild(root, "c");
        (cheat = cheatObject.AddComponent<TCCheatGameModal>()).framerateCounter =
            AddComponentOnChild<Text>(cheatObject);
        root.SetActive(true);
    }

    static TCEndGameModal BuildEnd(GameObject parent)
    {
        GameObject endObject = ModalChild(parent, "end");
        TCEndGameModal endGameModal = endObject.AddComponent<TCEndGameModal>();
        // One entry per star in each array: three coloured images, three empty images and three
        // texts.
        endGameModal.starsColor = AddComponentOnThreeChildren<Image>(endObject);
        endGameModal.starsEmpty = AddComponentOnThreeChildren<Image>(endObject);
        endGameModal.starsTexts = AddComponentOnThreeChildren<Text>(endObject);
        endGameModal.panelSuccess = Child(endObject, "win"); endGameModal.panelFail = Child(endObject, "f");
        endGameModal.panelPromo = Child(endObject, "pr");
        (endGameModal.pleaseWaitPanel = Child(endObject, "w")).SetActive(false);
        endGameModal.buttonNextLevel = AddComponentOnChild<Button>(endObject);
        endGameModal.chefAnimator = AddComponentOnChild<Animator>(endObject);
        endGameModal.bestiaryBubble = Child(endObject, "b"); endGameModal.helpObject = Child(endObject, "h");
        endGameModal.useHelpObject = Child(endObject, "u"); endGameModal.getHelpObject = Child(endObject, "g");
        return endGameModal;
    }

    /// <summary>
    /// Counts log lines that mention a video request. Comparing two counts shows whether the supply
    /// box polled for an ad in between.
    /// </summary>
    static int Loads() => Engine.log.Count(l => l.Contains("Requested video"));
    static bool On(Component component) => component.gameObject.activeSelf;
    static bool On(GameObject gameObject) => gameObject.activeSelf;
    static TCPlayerPrefs Prefs => gameManager.GetPlayerPrefs();

    [Fact]
    public void SupplyBoxPollsVideoGivesBoxClosesLinked()
    {
        // Ads fail at boot, so the bulb starts off.
        Boot(1, failAds: true);
        GenericModal modal = gameManager.modalGetSupplyBox;
        Animator animator = box.GetComponent<Animator>();
        Assert.True(On(box.bulbImageOFF) && !On(box.bulbImageON));
        int loads = Loads();
        Engine.Run(25); // closed: polled every 30 s
        Assert.Equal(loads, Loads());
        AdSettings.failLoads = false;
        modal.ModalOpen(null, null);
        Engine.Run(3.5f); // open: polled at once, then every 3 s
        Assert.True(animator.GetBool("watchVideoEnabled"));
        // Watching the video grants one box, opens the viewed-video modal and stops the button
        // animation. After 0.6 s the bubble reads 1 and the bulb turns on.
        box.videoButton.onClick.Invoke();
        Engine.Frame();
        Assert.Equal(1, Prefs.PlayerTotalSupplyBoxes);
        GenericModal viewedVideoModal = gameManager.modalViewedVideo.modal;
        Assert.True(viewedVideoModal.isOpen && !animator.GetBool("showButtonAnimation"));
        Engine.Run(0.6f);
        Assert.Equal("1", box.bubbleNotification.text);
        Assert.True(On(box.bulbImageON) && !On(box.bulbImageOFF));
        // Force-closing the supply box modal also closes the viewed-video modal it opened.
        modal.DoModalCloseForced();
        Assert.False(viewedVideoModal.isOpen);
        // Initialize turns the button animation back on in the centre position. The
        // "videoShowSound" animation event plays the windUI sound.
        box.Initialize();
        Assert.True(animator.GetBool("showButtonAnimation") && animator.GetBool("buttonPositionCenter"));
        box.gameObject.SendMessage("AnimationEventTC", "videoShowSound");
        Assert.True(gameManager.audioManager.GetSound("windUI").source.isPlaying);
    }

    [Fact]
    public void EndTwoStarWinLevel4MenuAfterAd()
    {
        Boot(4);
        // Two stars on level 4: stars 1 and 2 are coloured, only the second star's text shows and
        // the chef plays state "2". The get-help object shows, not use-help.
        end.OpenModal(2);
        Assert.True(On(end.panelSuccess) && !On(end.panelFail));
        Assert.Equal(new[] { true, true, false }, end.starsColor.Select(On));
        Assert.Equal(new[] { false, true, false }, end.starsTexts.Select(On));
        Assert.Equal("2", end.chefAnimator.lastPlayedState);
        Assert.True(On(end.helpObject) && On(end.getHelpObject) && !On(end.useHelpObject));
        AudioSource star = gameManager.audioManager.GetSound("star_unlock").source;
        // OnStarShow(3) for a star that was not earned stays silent. OnStarShow(2) plays
        // star_unlock.
        end.OnStarShow(3); Assert.False(star.isPlaying);
        end.OnStarShow(2); Assert.True(star.isPlaying);
        end.OnMobilePromoClick();
        Assert.Equal(gameManager.config.urlStores, Engine.openedUrls.Last());
        // Menu does not leave at once. The scene is still TC6Game right after the click, and
        // TC5World one second later with the current world open.
        end.OnMenuClick();
        Assert.Equal("TC6Game", SceneManager.GetActiveScene().name);
        Engine.Run(1);
        Assert.Equal("TC5World", SceneManager.GetActiveScene().name);
        Assert.True(Object.FindObjectsOfType<WorldSelectionManager>()[0].currentWorld.isOpen);
    }

    [Fact]
    public void EndOpensBeforeItsObjectIsEnabled()
    {
        Boot(1);
        // The end modal is built under an inactive parent, so Unity has not run its Awake yet.
        // OpenModal must still open it and set the panels and the chef state.
        GameObject parent = new GameObject("late");
        parent.SetActive(false);
        TCEndGameModal late = BuildEnd(parent);
        late.OpenModal(3);
        Assert.True(late.GetComponent<GenericModal>().isOpen && On(late.panelSuccess) && !On(late.panelFail));
        Assert.Equal("3", late.chefAnimator.lastPlayedState);
    }

    [Fact]
    public void EndLossLevel3DirectNoHelpInTutorial()
    {
        // A loss on level 3 in tutorial mode shows no star images or texts, plays the chef's
        // "fail" state and hides the help object.
        Boot(3, true);
        end.OpenModal(0);
        Assert.True(!On(end.panelSuccess) && On(end.panelFail));
        Assert.DoesNotContain(true, end.starsColor.Select(On).Concat(end.starsTexts.Select(On)));
        Assert.True(end.chefAnimator.lastPlayedState == "fail" && !On(end.helpObject));
        // The handler is set twice and the button clicked once. A single increment shows that the
        // second handler replaced the first.
        int next = 0;
        end.SetButtonNextLevel(() => next++);
        end.SetButtonNextLevel(() => next++);
        end.buttonNextLevel.onClick.Invoke();
        Assert.Equal(1, next); // replaced
        // Close returns the chef to "idle".
        end.Close();
        Assert.Equal("idle", end.chefAnimator.lastPlayedState);
        GamePlayManager old = play;
        // Replay shows the wait panel. One frame later "TC6Game" has reloaded and the sceneLoaded
        // hook has built a new GamePlayManager.
        end.OnReplayClick();
        Assert.True(end.pleaseWaitPanel.activeSelf);
        Engine.Frame();
        Assert.NotSame(old, play);
    }

    [Fact]
    public void EndHelpButtonsHideRefreshAndUseBox()
    {
        Boot(2);
        end.OpenModal(0);
        GenericModal modal = end.GetComponent<GenericModal>(), supplyBoxModal = gameManager.modalGetSupplyBox;
        // Opening the bestiary makes the end modal invisible. The new animal count set before the
        // close shows the bestiary bubble once the end modal is visible again.
        end.OnBestiaryClick();
        Assert.True(modal.isInvisible && bestiary.isOpen);
        Prefs.playerNewAnimals = 2;
        bestiary.DoModalCloseForced();
        Assert.True(!modal.isInvisible && end.bestiaryBubble.activeSelf);
        // Get help works the same way. The box gained while the supply box modal is open switches
        // help from get-help to use-help.
        end.OnGetHelpClick();
        Assert.True(modal.isInvisible && supplyBoxModal.isOpen);
        Prefs.PlayerTotalSupplyBoxes = 1;
        supplyBoxModal.DoModalCloseForced();
        Assert.True(!modal.isInvisible && On(end.useHelpObject) && !On(end.getHelpObject));
        // The first pass spends the only box and shows the tutorial pointer. The second pass, with
        // no boxes, leaves the pointer off. In both passes useHelpRequested is false after the
        // frame and the box count ends at 0.
        for (int boxes = 1; boxes >= 0; boxes--)
        {
            end.OnHelpClick();
            Engine.Frame();
            Assert.False(gameManager.useHelpRequested);
            Assert.Equal(0, Prefs.PlayerTotalSupplyBoxes);
            Assert.Equal(boxes == 1, play.tutorialObject.pointer.activeSelf);
        }
    }

    [Fact]
    public void CheatOnlyInDebugOrEditorTutorialRateSpeed()
    {
        Boot(1);
        int opened = 0, closed = 0;
        void Open() => cheat.OpenModal(() => opened++, () => closed++);
        GameObject pointer = play.tutorialObject.pointer;
        GenericModal modal = cheat.GetComponent<GenericModal>();
        pointer.SetActive(true);
        // On Android without a debug build the cheat modal refuses to open, logs a warning and
        // leaves the pointer as it was.
        Open();
        Assert.True(opened == 0 && !modal.isOpen && pointer.activeSelf);
        Assert.Contains("Warning: Not a debug build", Engine.log);
        // Either the editor platform or a debug build lets the modal open. In the debug case the
        // modal is open and the tutorial pointer is hidden.
        Application.platform = RuntimePlatform.WindowsEditor;
        Open();
        Assert.Equal(1, opened);
        Application.platform = RuntimePlatform.Android; Debug.isDebugBuild = true;
        Open();
        Assert.True(opened == 2 && modal.isOpen && !pointer.activeSelf);
        // Show tutorial closes the modal, fires the close callback once and brings the pointer
        // back.
        cheat.DoShowTutorial();
        Assert.True(pointer.activeSelf && !modal.isOpen && closed == 1);
        cheat.DoTraceTutorial();
        Assert.Contains(Engine.log, l => l.Contains("pointer shown True"));
        cheat.SetTargetFramerate(30); Assert.Equal(30, Application.targetFrameRate);
        cheat.SetSimulationScale(2); Assert.Equal(2, Time.timeScale);
        // One 0.02 s frame gives 1 / 0.02 = 50, shown as "50 FPS".
        Engine.Frame(0.02f);
        Assert.Equal("50 FPS", cheat.framerateCounter.text);
    }

    [Fact]
    public void PauseDrawZeroThenSimulationScale()
    {
        Boot(1);
        // While drawing is paused the time scale stays 0 even when simulationTimeScale changes.
        // Unpausing applies the stored 3.
        play.PauseDraw(true); Assert.Equal(0, Time.timeScale);
        play.simulationTimeScale = 3; Assert.Equal(0, Time.timeScale);
        play.PauseDraw(false); Assert.Equal(3, Time.timeScale);
    }
}
