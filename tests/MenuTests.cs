using com.lantavik.travelchef;
using com.lantavik.ui;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Modal = com.lantavik.travelchef.GenericModal;

public class MenuTests
{
    static TravelChefGameManager GM => TravelChefGameManager.instance;
    static TCPlayerPrefs Prefs => GM.GetPlayerPrefs();
    static string Theme0 => GM.audioManager.GetThemePlayingInChannel(0)?.name;
    static string Scene => GM.loaderManager.currentSceneName;
    static GameObject C(GameObject p, string n) => Program.Child(p, n);
    static T P<T>() where T : Component => new GameObject().AddComponent<T>();

    static Modal Modal(string name) => new GameObject(name).AddComponent<Modal>();

    static BottomBar Bar()
    {
        GM.modalsManagerHandler = new GameObject("Modals").AddComponent<ModalsManagerHandler>();
        GM.modalsManagerHandler.modals = new[] { Modal("bestiary"), Modal("achievements") };
        GM.modalSettings = Modal("Settings");
        GM.modalGetSupplyBox = Modal("GetSupplyBox");
        var go = new GameObject("BottomBar");
        go.AddComponent<Animator>();
        var b = go.AddComponent<BottomBar>();
        b.addButton = P<Button>();
        b.starsInfo = C(go, "Stars");
        b.unlockedStars = P<Text>();
        b.playButtonBG = P<Image>();
        b.supplyBoxModal = Modal("SupplyBox");
        b.bubbleSupplyBoxes = P<Text>();
        b.bestiaryBubble = C(go, "Bestiary");
        b.bestiaryBubbleText = P<Text>();
        b.achievementsBubble = C(go, "Achievements");
        return b;
    }

    [Fact]
    public void IntroStepsScenesReplaysAndOpensTitle()
    {
        var intro = Program.Start(RuntimePlatform.Android);
        Engine.Frame();
        var parent = intro.GetComponent<Animator>();
        var scenes = intro.introAnimators;
        Assert.Equal("introMusic", Theme0);
        Assert.Equal("Start", parent.lastPlayedState);
        Assert.All(scenes, a => Assert.Equal("Idle", a.lastPlayedState));
        Assert.True(parent.GetBool("showNext"));

        intro.gameObject.SendMessage("AnimationEvent", "ended");
        Assert.True(scenes[0].GetBool("start"));
        Assert.False(scenes[1].GetBool("start"));
        intro.debugStart = true;
        Engine.Frame();
        Assert.False(scenes[0].GetBool("start"));

        for (int i = 0; i < 2; i++)
        {
            intro.gameObject.SendMessage("AnimationEvent", "ended");
            Assert.True(scenes[i].GetBool("start"));
            Assert.Equal("", Scene);
            scenes[i].gameObject.SendMessage("AnimationEvent", "playNext");
        }
        Assert.Equal("TC4Play", Scene);
    }

    [Fact]
    public void TitleStoresAndPlay()
    {
        Program.Start(RuntimePlatform.Android);
        GM.loaderManager.OpenScene("TC4Play");
        Engine.Frame();
        var title = Object.FindObjectsOfType<TCPlayScene>()[0];
        Assert.False(title.buttonAppStore.activeSelf || title.buttonGooglePlay.activeSelf);
        title.OnAppStoreClick();
        title.OnGooglePlayClick();
        Assert.Equal(new[] { GM.config.urlAppStore, GM.config.urlGooglePlay }, Engine.openedUrls);
        title.OnPlayClick();
        Assert.Equal("TC5World", Scene);
    }

    [Fact]
    public void BarCountsBubblesModalsVideoTicks()
    {
        Program.Start(RuntimePlatform.Android);
        Engine.Frame();
        Prefs.PlayerTotalSupplyBoxes = 2;
        Prefs.SetLevelStars(GM.config.worlds[0].worldLevels[0], 3);
        var bar = Bar();
        var anim = bar.GetComponent<Animator>();
        Engine.Frame(0.1f);
        Assert.Equal("2", bar.bubbleSupplyBoxes.text);
        Assert.Equal("3", bar.unlockedStars.text);
        Assert.False(bar.bestiaryBubble.activeSelf || bar.achievementsBubble.activeSelf);
        Assert.True(bar.starsInfo.activeSelf);

        Prefs.playerNewAnimals = Prefs.playerNewAchievements = 3;
        Prefs.PlayerTotalSupplyBoxes = 5;
        Engine.Run(1.1f);
        Assert.True(bar.bestiaryBubble.activeSelf && bar.achievementsBubble.activeSelf);
        Assert.Equal("3 5", bar.bestiaryBubbleText.text + " " + bar.bubbleSupplyBoxes.text);

        bar.OnBestiarioClick();
        bar.OnSettingsClick();
        bar.addButton.onClick.Invoke();
        Assert.True(GM.modalsManagerHandler.modals[0].isOpen && GM.modalSettings.isOpen && GM.modalGetSupplyBox.isOpen);
        Assert.False(bar.supplyBoxModal.isOpen);

        Assert.True(anim.GetBool("supplyBoxAvailable"));
        bar.EnableSupplyBox(false, 2);
        Assert.Equal(2, anim.GetInteger("consecutiveLostGames"));
        Assert.False(anim.GetBool("supplyBoxEnabled") || anim.GetBool("supplyBoxAvailable"));
        Engine.Run(11f);
        Assert.False(anim.GetBool("supplyBoxAvailable"));
        bar.EnableSupplyBox(true);
        Engine.Run(1.1f);
        Assert.True(anim.GetBool("supplyBoxAvailable"));

        bar.SetWorldColor(Color.black);
        Assert.Equal(Color.black, bar.playButtonBG.color);
        bar.debugAddSupplyBox = true;
        Engine.Frame();
        Assert.Equal(6, Prefs.PlayerTotalSupplyBoxes);
        Prefs.playerSupplyBoxesCollected.count = 4;
        bar.debugResetSupplyBox = true;
        Engine.Frame();
        Assert.Equal(0, Prefs.PlayerTotalSupplyBoxes + Prefs.playerSupplyBoxesCollected.count);
    }

    [Fact]
    public void BarInPlayPausesDrawAndUsesOwnModal()
    {
        Program.Start(RuntimePlatform.Android);
        AudienceNetwork.AdSettings.failLoads = true;
        new GameObject("GamePlay").AddComponent<GamePlayManager>();
        var bar = Bar();
        var anim = bar.GetComponent<Animator>();
        Engine.Frame();
        Assert.True(anim.GetBool("inPlayScene") && !bar.starsInfo.activeSelf);

        var modals = new[] { GM.modalsManagerHandler.modals[1], GM.modalSettings, bar.supplyBoxModal };
        System.Action[] clicks = { bar.OnAchievementsClick, bar.OnSettingsClick, bar.addButton.onClick.Invoke };
        for (int i = 0; i < 3; i++)
        {
            clicks[i]();
            Assert.True(modals[i].isOpen && Time.timeScale == 0);
            modals[i].DoModalCloseForced();
            Assert.Equal(1f, Time.timeScale);
        }
        bar.supplyBoxModal = null;
        bar.addButton.onClick.Invoke();
        Assert.True(!GM.modalGetSupplyBox.isOpen && Time.timeScale == 1);

        Engine.Run(5f);
        Assert.False(anim.GetBool("supplyBoxAvailable"));
    }

    static TCSettingsModal Settings()
    {
        GM.modalSettings = Modal("Settings");
        var go = GM.modalSettings.gameObject;
        var s = go.AddComponent<TCSettingsModal>();
        s.musicToggle = P<GenericToggle>();
        s.soundsToggle = P<GenericToggle>();
        s.vibrationToggle = P<GenericToggle>();
        s.vibrationGO = C(go, "Vibration");
        s.vibrationGO.SetActive(false);
        return s;
    }

    [Fact]
    public void SettingsShowAndSwitch()
    {
        Program.Start(RuntimePlatform.Android);
        var s = Settings();
        Prefs.soundsSetting = false;
        Engine.Frame();
        GM.modalSettings.ModalOpen(null, null);
        Assert.True(s.vibrationGO.activeSelf && s.musicToggle.isOn && s.vibrationToggle.isOn && !s.soundsToggle.isOn);

        s.musicToggle.DoSwitchOff();
        Engine.Run(2.5f);
        Assert.Null(Theme0);
        s.musicToggle.DoSwitchOn();
        Assert.Equal("introMusic", Theme0);
        s.soundsToggle.DoSwitchOn();
        s.vibrationToggle.DoSwitchOff();
        Assert.True(Prefs.soundsSetting && !Prefs.vibrationSetting);
        s.soundsToggle.DoSwitchOff();
        s.vibrationToggle.DoSwitchOn();
        Assert.True(!Prefs.soundsSetting && Prefs.vibrationSetting);

        s.musicToggle.DoSwitchOff();
        GM.loaderManager.OpenScene("TC5World");
        s = Settings();
        Engine.Run(2.5f);
        GM.modalSettings.ModalOpen(null, null);
        Assert.False(s.musicToggle.isOn);
        s.musicToggle.DoSwitchOn();
        Assert.Equal("jungleMusic", Theme0);
    }

    [Fact]
    public void SpinnerPicksSpriteAndStaysUpright()
    {
        Program.Start(RuntimePlatform.Android);
        var loader = new GameObject("Loader");
        Sprite[] sprites = { new Sprite(), new Sprite() };
        var kept = new Sprite();
        var icons = new TCLoaderSpinnerIcon[2];
        for (int i = 0; i < 2; i++)
        {
            var go = C(loader, "Icon");
            go.AddComponent<Image>().sprite = kept;
            icons[i] = go.AddComponent<TCLoaderSpinnerIcon>();
            icons[i].availableSprites = i == 0 ? sprites : new Sprite[0];
        }
        icons[0].transform.rotation = new Quaternion(0, 0, 0.7f, 0.7f);
        Engine.Frame();
        Assert.Contains(icons[0].image.sprite, sprites);
        Assert.Equal(Quaternion.identity, icons[0].transform.rotation);

        icons[0].image.sprite = null;
        loader.SetActive(false);
        Assert.Contains(icons[0].image.sprite, sprites);
        Assert.Same(kept, icons[1].image.sprite);
    }
}
