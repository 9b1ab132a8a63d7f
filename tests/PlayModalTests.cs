using System.Linq;
using AudienceNetwork;
using com.lantavik.travelchef;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using H = com.lantavik.ui.ModalsManagerHandler;

public class PlayModalTests
{
    static TravelChefGameManager gm;
    static TCGetSupplyBoxModal box;
    static GenericModal bestiary;
    static TCEndGameModal end;
    static TCCheatGameModal cheat;
    static GamePlayManager play;

    static GameObject C(GameObject p, string n) => Program.Child(p, n);
    static T A<T>(GameObject p) where T : Component => C(p, "x").AddComponent<T>();
    static T[] N<T>(GameObject p) where T : Component => new[] { A<T>(p), A<T>(p), A<T>(p) };
    static GameObject M(GameObject p, string n)
    {
        GameObject go = C(p, n);
        go.AddComponent<GenericModal>();
        A<GenericModalChild>(go);
        return go;
    }

    // Boot; play scene "TC6Game" at level lv.
    static void Boot(int lv, bool tut = false, bool failAds = false)
    {
        Program.Start(RuntimePlatform.Android);
        AdSettings.failLoads = failAds;
        gm = TravelChefGameManager.instance;
        var b = gm.gameObject;
        gm.modalViewedVideo = M(b, "v").AddComponent<TCViewedVideoModal>();
        var s = M(b, "s");
        s.AddComponent<Animator>();
        gm.modalGetSupplyBox = s.GetComponent<GenericModal>();
        box = s.AddComponent<TCGetSupplyBoxModal>();
        box.videoButton = A<Button>(s); box.bubbleNotification = A<Text>(s);
        box.bulbImageON = A<Image>(s); box.bulbImageOFF = A<Image>(s);
        (gm.modalsManagerHandler = A<H>(b)).modals = new[] { bestiary = M(b, "bestiary").GetComponent<GenericModal>() };
        SceneManager.sceneLoaded += (sc, m) => { if (sc.name == "TC6Game") BuildPlay(lv, tut); };
        gm.loaderManager.OpenScene("TC6Game");
        Engine.Run(1);
    }

    static void BuildPlay(int level, bool tutorial)
    {
        var r = new GameObject("P"); r.SetActive(false);
        play = r.AddComponent<GamePlayManager>();
        (play.levelConfig = ScriptableObject.CreateInstance<WorldLevelScriptableObject>()).levelNumber = level;
        var t = play.tutorialObject = r.AddComponent<HelpPointerScriptTutorial>();
        t.showTutorial = tutorial;
        (t.pointer = C(r, "p")).SetActive(false);
        (play.gameplayBoot = r.AddComponent<GameplayBoot>()).helpPointerScriptTutorial = t;
        var e = M(r, "end");
        end = e.AddComponent<TCEndGameModal>();
        end.starsColor = N<Image>(e); end.starsEmpty = N<Image>(e); end.starsTexts = N<Text>(e);
        end.panelSuccess = C(e, "win"); end.panelFail = C(e, "f"); end.panelPromo = C(e, "pr");
        (end.pleaseWaitPanel = C(e, "w")).SetActive(false); end.buttonNextLevel = A<Button>(e); end.chefAnimator = A<Animator>(e);
        end.bestiaryBubble = C(e, "b"); end.helpObject = C(e, "h"); end.useHelpObject = C(e, "u"); end.getHelpObject = C(e, "g");
        var c = M(r, "c");
        (cheat = c.AddComponent<TCCheatGameModal>()).framerateCounter = A<Text>(c);
        r.SetActive(true);
    }

    static int Loads() => Engine.log.Count(l => l.Contains("Requested video"));
    static bool On(Component c) => c.gameObject.activeSelf;
    static bool On(GameObject g) => g.activeSelf;
    static TCPlayerPrefs P => gm.GetPlayerPrefs();

    [Fact]
    public void SupplyBoxPollsVideoGivesBoxClosesLinked()
    {
        Boot(1, failAds: true);
        var m = gm.modalGetSupplyBox;
        var a = box.GetComponent<Animator>();
        Assert.True(On(box.bulbImageOFF) && !On(box.bulbImageON));
        int r = Loads();
        Engine.Run(25); // closed: polled every 30 s
        Assert.Equal(r, Loads());
        AdSettings.failLoads = false;
        m.ModalOpen(null, null);
        Engine.Run(3.5f); // open: polled at once, then every 3 s
        Assert.True(a.GetBool("watchVideoEnabled"));
        box.videoButton.onClick.Invoke();
        Engine.Frame();
        Assert.Equal(1, P.PlayerTotalSupplyBoxes);
        var v = gm.modalViewedVideo.modal;
        Assert.True(v.isOpen && !a.GetBool("showButtonAnimation"));
        Engine.Run(0.6f);
        Assert.Equal("1", box.bubbleNotification.text);
        Assert.True(On(box.bulbImageON) && !On(box.bulbImageOFF));
        m.DoModalCloseForced();
        Assert.False(v.isOpen);
        box.Initialize();
        Assert.True(a.GetBool("showButtonAnimation") && a.GetBool("buttonPositionCenter"));
        box.gameObject.SendMessage("AnimationEventTC", "videoShowSound");
        Assert.True(gm.audioManager.GetSound("windUI").source.isPlaying);
    }

    [Fact]
    public void EndTwoStarWinLevel4MenuAfterAd()
    {
        Boot(4);
        end.OpenModal(2);
        Assert.True(On(end.panelSuccess) && !On(end.panelFail));
        Assert.Equal(new[] { true, true, false }, end.starsColor.Select(On));
        Assert.Equal(new[] { false, true, false }, end.starsTexts.Select(On));
        Assert.Equal("2", end.chefAnimator.lastPlayedState);
        Assert.True(On(end.helpObject) && On(end.getHelpObject) && !On(end.useHelpObject));
        var star = gm.audioManager.GetSound("star_unlock").source;
        end.OnStarShow(3); Assert.False(star.isPlaying);
        end.OnStarShow(2); Assert.True(star.isPlaying);
        end.OnMobilePromoClick();
        Assert.Equal(gm.config.urlStores, Engine.openedUrls.Last());
        end.OnMenuClick();
        Assert.Equal("TC6Game", SceneManager.GetActiveScene().name);
        Engine.Run(1);
        Assert.Equal("TC5World", SceneManager.GetActiveScene().name);
        Assert.True(Object.FindObjectsOfType<WorldSelectionManager>()[0].currentWorld.isOpen);
    }

    [Fact]
    public void EndLossLevel3DirectNoHelpInTutorial()
    {
        Boot(3, true);
        end.OpenModal(0);
        Assert.True(!On(end.panelSuccess) && On(end.panelFail));
        Assert.DoesNotContain(true, end.starsColor.Select(On).Concat(end.starsTexts.Select(On)));
        Assert.True(end.chefAnimator.lastPlayedState == "fail" && !On(end.helpObject));
        int next = 0;
        end.SetButtonNextLevel(() => next++);
        end.SetButtonNextLevel(() => next++);
        end.buttonNextLevel.onClick.Invoke();
        Assert.Equal(1, next); // replaced
        end.Close();
        Assert.Equal("idle", end.chefAnimator.lastPlayedState);
        var old = play;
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
        GenericModal m = end.GetComponent<GenericModal>(), s = gm.modalGetSupplyBox;
        end.OnBestiaryClick();
        Assert.True(m.isInvisible && bestiary.isOpen);
        P.playerNewAnimals = 2;
        bestiary.DoModalCloseForced();
        Assert.True(!m.isInvisible && end.bestiaryBubble.activeSelf);
        end.OnGetHelpClick();
        Assert.True(m.isInvisible && s.isOpen);
        P.PlayerTotalSupplyBoxes = 1;
        s.DoModalCloseForced();
        Assert.True(!m.isInvisible && On(end.useHelpObject) && !On(end.getHelpObject));
        for (int boxes = 1; boxes >= 0; boxes--)
        {
            end.OnHelpClick();
            Engine.Frame();
            Assert.False(gm.useHelpRequested);
            Assert.Equal(0, P.PlayerTotalSupplyBoxes);
            Assert.Equal(boxes == 1, play.tutorialObject.pointer.activeSelf);
        }
    }

    [Fact]
    public void CheatOnlyInDebugOrEditorTutorialRateSpeed()
    {
        Boot(1);
        int opened = 0, closed = 0;
        void Open() => cheat.OpenModal(() => opened++, () => closed++);
        var pointer = play.tutorialObject.pointer;
        GenericModal m = cheat.GetComponent<GenericModal>();
        pointer.SetActive(true);
        Open();
        Assert.True(opened == 0 && !m.isOpen && pointer.activeSelf);
        Assert.Contains("Warning: Not a debug build", Engine.log);
        Application.platform = RuntimePlatform.WindowsEditor;
        Open();
        Assert.Equal(1, opened);
        Application.platform = RuntimePlatform.Android; Debug.isDebugBuild = true;
        Open();
        Assert.True(opened == 2 && m.isOpen && !pointer.activeSelf);
        cheat.DoShowTutorial();
        Assert.True(pointer.activeSelf && !m.isOpen && closed == 1);
        cheat.DoTraceTutorial();
        Assert.Contains(Engine.log, l => l.Contains("pointer shown True"));
        cheat.SetTargetFramerate(30); Assert.Equal(30, Application.targetFrameRate);
        cheat.SetSimulationScale(2); Assert.Equal(2, Time.timeScale);
        Engine.Frame(0.02f);
        Assert.Equal("50 FPS", cheat.framerateCounter.text);
    }

    [Fact]
    public void PauseDrawZeroThenSimulationScale()
    {
        Boot(1);
        play.PauseDraw(true); Assert.Equal(0, Time.timeScale);
        play.simulationTimeScale = 3; Assert.Equal(0, Time.timeScale);
        play.PauseDraw(false); Assert.Equal(3, Time.timeScale);
    }
}
