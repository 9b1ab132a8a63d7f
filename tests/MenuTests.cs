/*
 * Drives the menu screens against a simulated engine: the intro, the title screen, the bottom bar,
 * the settings modal and the loader spinner. Each test boots with Program.Start. It then advances
 * time with Engine.Frame or Engine.Run and checks animator parameters, active flags, player prefs
 * and the loaded scene name. The static helpers reach everything through the game manager
 * singleton, so they only work after a boot. Bar and Settings install fresh modals on that
 * singleton before the component under test sees its first frame.
 */
using com.lantavik.travelchef;
using com.lantavik.ui;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Modal = com.lantavik.travelchef.GenericModal;

public class MenuTests
{
    /// <summary>
    /// Read on every access rather than cached, so it always returns the instance made by the most
    /// recent boot.
    /// </summary>
    static TravelChefGameManager gameManager => TravelChefGameManager.instance;
    static TCPlayerPrefs Prefs => gameManager.GetPlayerPrefs();
    /// <summary>
    /// The ?. makes this null when channel 0 plays nothing, which lets the settings test assert
    /// Assert.Null after music is switched off.
    /// </summary>
    static string ThemeInChannel0 => gameManager.audioManager.GetThemePlayingInChannel(0)?.name;
    /// <summary>
    /// Stays an empty string until the loader opens a scene, as the intro test checks between
    /// steps.
    /// </summary>
    static string Scene => gameManager.loaderManager.currentSceneName;
    static GameObject Child(GameObject parent, string name) => Program.Child(parent, name);
    static T AddComponentOnNewObject<T>() where T : Component => new GameObject().AddComponent<T>();

    static Modal Modal(string name) => new GameObject(name).AddComponent<Modal>();

    /// <summary>
    /// Builds a BottomBar with every reference the tests touch. It first installs the modals the
    /// bar opens on the game manager: handler modal 0 is bestiary, modal 1 is achievements, plus
    /// settings and the get-supply-box modal. The bar's own supplyBoxModal is a separate object, so
    /// tests can tell which of the two opened. The Animator on the bar object is the one whose
    /// parameters the tests read.
    /// </summary>
    static BottomBar Bar()
    {
        gameManager.modalsManagerHandler = new GameObject("Modals").AddComponent<ModalsManagerHandler>();
        gameManager.modalsManagerHandler.modals = new[] { Modal("bestiary"), Modal("achievements") };
        gameManager.modalSettings = Modal("Settings");
        gameManager.modalGetSupplyBox = Modal("GetSupplyBox");
        GameObject barObject = new GameObject("BottomBar");
        barObject.AddComponent<Animator>();
        BottomBar bar = barObject.AddComponent<BottomBar>();
        bar.addButton = AddComponentOnNewObject<Button>();
        bar.starsInfo = Child(barObject, "Stars");
        bar.unlockedStars = AddComponentOnNewObject<Text>();
        bar.playButtonBG = AddComponentOnNewObject<Image>();
        bar.supplyBoxModal = Modal("SupplyBox");
        bar.bubbleSupplyBoxes = AddComponentOnNewObject<Text>();
        bar.bestiaryBubble = Child(barObject, "Bestiary");
        bar.bestiaryBubbleText = AddComponentOnNewObject<Text>();
        bar.achievementsBubble = Child(barObject, "Achievements");
        return bar;
    }

    [Fact]
    public void IntroStepsScenesReplaysAndOpensTitle()
    {
        TCIntro intro = Program.Start(RuntimePlatform.Android);
        Engine.Frame();
        Animator parent = intro.GetComponent<Animator>();
        Animator[] scenes = intro.introAnimators;
        Assert.Equal("introMusic", ThemeInChannel0);
        Assert.Equal("Start", parent.lastPlayedState);
        Assert.All(scenes, a => Assert.Equal("Idle", a.lastPlayedState));
        Assert.True(parent.GetBool("showNext"));

        // An "ended" animation event on the parent arms only the first scene.
        intro.gameObject.SendMessage("AnimationEvent", "ended");
        Assert.True(scenes[0].GetBool("start"));
        Assert.False(scenes[1].GetBool("start"));
        // Setting debugStart and passing one frame clears the first scene's start flag again. The
        // loop below then re-sends "ended" to arm it.
        intro.debugStart = true;
        Engine.Frame();
        Assert.False(scenes[0].GetBool("start"));

        // Each pass sends "ended", which arms scene i while no scene is loaded yet. Scene i's
        // "playNext" event then advances. After the second scene's playNext the title scene is
        // open.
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
        gameManager.loaderManager.OpenScene("TC4Play");
        Engine.Frame();
        TCPlayScene title = Object.FindObjectsOfType<TCPlayScene>()[0];
        // On Android both store buttons are inactive. Their click handlers still open the
        // configured URLs, App Store first, then Google Play.
        Assert.False(title.buttonAppStore.activeSelf || title.buttonGooglePlay.activeSelf);
        title.OnAppStoreClick();
        title.OnGooglePlayClick();
        Assert.Equal(new[] { gameManager.config.urlAppStore, gameManager.config.urlGooglePlay }, Engine.openedUrls);
        title.OnPlayClick();
        Assert.Equal("TC5World", Scene);
    }

    [Fact]
    public void BarCountsBubblesModalsVideoTicks()
    {
        Program.Start(RuntimePlatform.Android);
        Engine.Frame();
        // Prefs are set before Bar() is built, so the first 0.1 s frame already shows 2 boxes and
        // 3 stars. The two bubbles stay hidden at that point.
        Prefs.PlayerTotalSupplyBoxes = 2;
        Prefs.SetLevelStars(gameManager.config.worlds[0].worldLevels[0], 3);
        BottomBar bar = Bar();
        Animator animator = bar.GetComponent<Animator>();
        Engine.Frame(0.1f);
        Assert.Equal("2", bar.bubbleSupplyBoxes.text);
        Assert.Equal("3", bar.unlockedStars.text);
        Assert.False(bar.bestiaryBubble.activeSelf || bar.achievementsBubble.activeSelf);
        Assert.True(bar.starsInfo.activeSelf);

        // The raised counts are checked only after 1.1 s of simulated time. Both bubbles then
        // show, the bestiary bubble reads 3 and the box bubble reads 5.
        Prefs.playerNewAnimals = Prefs.playerNewAchievements = 3;
        Prefs.PlayerTotalSupplyBoxes = 5;
        Engine.Run(1.1f);
        Assert.True(bar.bestiaryBubble.activeSelf && bar.achievementsBubble.activeSelf);
        Assert.Equal("3 5", bar.bestiaryBubbleText.text + " " + bar.bubbleSupplyBoxes.text);

        // Outside the play scene the add button opens modalGetSupplyBox, not the bar's own
        // supplyBoxModal, which stays closed.
        bar.OnBestiarioClick();
        bar.OnSettingsClick();
        bar.addButton.onClick.Invoke();
        Assert.True(gameManager.modalsManagerHandler.modals[0].isOpen && gameManager.modalSettings.isOpen
            && gameManager.modalGetSupplyBox.isOpen);
        Assert.False(bar.supplyBoxModal.isOpen);

        // With 5 boxes the supply box is available. EnableSupplyBox(false, 2) stores 2 lost games
        // and clears both flags, and availability is still off 11 s later. Re-enabling brings it
        // back within 1.1 s.
        Assert.True(animator.GetBool("supplyBoxAvailable"));
        bar.EnableSupplyBox(false, 2);
        Assert.Equal(2, animator.GetInteger("consecutiveLostGames"));
        Assert.False(animator.GetBool("supplyBoxEnabled") || animator.GetBool("supplyBoxAvailable"));
        Engine.Run(11f);
        Assert.False(animator.GetBool("supplyBoxAvailable"));
        bar.EnableSupplyBox(true);
        Engine.Run(1.1f);
        Assert.True(animator.GetBool("supplyBoxAvailable"));

        bar.SetWorldColor(Color.black);
        Assert.Equal(Color.black, bar.playButtonBG.color);
        // Each debug flag is acted on at the next frame. Adding one box takes the total from 5 to
        // 6. The reset zeroes both the total and the collected count, which was set to 4 first so
        // the reset is visible.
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
        // Ad loads fail for this whole test. The final check expects the supply box to stay
        // unavailable after 5 s.
        AudienceNetwork.AdSettings.failLoads = true;
        // A GamePlayManager that exists before the bar's first frame puts the bar in play mode:
        // inPlayScene is set and the stars info is hidden.
        new GameObject("GamePlay").AddComponent<GamePlayManager>();
        BottomBar bar = Bar();
        Animator animator = bar.GetComponent<Animator>();
        Engine.Frame();
        Assert.True(animator.GetBool("inPlayScene") && !bar.starsInfo.activeSelf);

        // In play the add button opens the bar's own supplyBoxModal. Every open sets the time
        // scale to 0, and every forced close sets it back to 1.
        com.lantavik.ui.GenericModal[] modals =
            new[] { gameManager.modalsManagerHandler.modals[1], gameManager.modalSettings, bar.supplyBoxModal };
        System.Action[] clicks = { bar.OnAchievementsClick, bar.OnSettingsClick, bar.addButton.onClick.Invoke };
        for (int i = 0; i < 3; i++)
        {
            clicks[i]();
            Assert.True(modals[i].isOpen && Time.timeScale == 0);
            modals[i].DoModalCloseForced();
            Assert.Equal(1f, Time.timeScale);
        }
        // With no supplyBoxModal the add button opens nothing, not even modalGetSupplyBox, and
        // time keeps running.
        bar.supplyBoxModal = null;
        bar.addButton.onClick.Invoke();
        Assert.True(!gameManager.modalGetSupplyBox.isOpen && Time.timeScale == 1);

        Engine.Run(5f);
        Assert.False(animator.GetBool("supplyBoxAvailable"));
    }

    /// <summary>
    /// Builds a TCSettingsModal on a new modalSettings with three toggles and a vibration row. The
    /// row starts inactive, so the test can see that opening the modal shows it.
    /// </summary>
    static TCSettingsModal Settings()
    {
        gameManager.modalSettings = Modal("Settings");
        GameObject modalObject = gameManager.modalSettings.gameObject;
        TCSettingsModal settings = modalObject.AddComponent<TCSettingsModal>();
        settings.musicToggle = AddComponentOnNewObject<GenericToggle>();
        settings.soundsToggle = AddComponentOnNewObject<GenericToggle>();
        settings.vibrationToggle = AddComponentOnNewObject<GenericToggle>();
        settings.vibrationGO = Child(modalObject, "Vibration");
        settings.vibrationGO.SetActive(false);
        return settings;
    }

    [Fact]
    public void SettingsShowAndSwitch()
    {
        Program.Start(RuntimePlatform.Android);
        TCSettingsModal settings = Settings();
        // Sounds is stored as off before the modal opens. Opening copies prefs into the toggles
        // (music and vibration on, sounds off) and shows the vibration row on Android.
        Prefs.soundsSetting = false;
        Engine.Frame();
        gameManager.modalSettings.ModalOpen(null, null);
        Assert.True(settings.vibrationGO.activeSelf && settings.musicToggle.isOn
            && settings.vibrationToggle.isOn && !settings.soundsToggle.isOn);

        // Music off is checked only after 2.5 s. Music on restarts the intro theme at once. Sound
        // and vibration toggles write their prefs immediately.
        settings.musicToggle.DoSwitchOff();
        Engine.Run(2.5f);
        Assert.Null(ThemeInChannel0);
        settings.musicToggle.DoSwitchOn();
        Assert.Equal("introMusic", ThemeInChannel0);
        settings.soundsToggle.DoSwitchOn();
        settings.vibrationToggle.DoSwitchOff();
        Assert.True(Prefs.soundsSetting && !Prefs.vibrationSetting);
        settings.soundsToggle.DoSwitchOff();
        settings.vibrationToggle.DoSwitchOn();
        Assert.True(!Prefs.soundsSetting && Prefs.vibrationSetting);

        // Music is left off across the change to TC5World. The rebuilt modal reads it back as off.
        // Switching it on then plays the jungle theme instead of the intro theme.
        settings.musicToggle.DoSwitchOff();
        gameManager.loaderManager.OpenScene("TC5World");
        settings = Settings();
        Engine.Run(2.5f);
        gameManager.modalSettings.ModalOpen(null, null);
        Assert.False(settings.musicToggle.isOn);
        settings.musicToggle.DoSwitchOn();
        Assert.Equal("jungleMusic", ThemeInChannel0);
    }

    [Fact]
    public void SpinnerPicksSpriteAndStaysUpright()
    {
        Program.Start(RuntimePlatform.Android);
        GameObject loader = new GameObject("Loader");
        Sprite[] sprites = { new Sprite(), new Sprite() };
        Sprite kept = new Sprite();
        TCLoaderSpinnerIcon[] icons = new TCLoaderSpinnerIcon[2];
        // Both icons start with the kept sprite, but only icon 0 gets a list to choose from. Icon
        // 1 gets an empty list.
        for (int i = 0; i < 2; i++)
        {
            GameObject iconObject = Child(loader, "Icon");
            iconObject.AddComponent<Image>().sprite = kept;
            icons[i] = iconObject.AddComponent<TCLoaderSpinnerIcon>();
            icons[i].availableSprites = i == 0 ? sprites : new Sprite[0];
        }
        // Icon 0 starts tilted, and one frame later its rotation is identity.
        icons[0].transform.rotation = new Quaternion(0, 0, 0.7f, 0.7f);
        Engine.Frame();
        Assert.Contains(icons[0].image.sprite, sprites);
        Assert.Equal(Quaternion.identity, icons[0].transform.rotation);

        // After the sprite is cleared and the loader is deactivated, icon 0 holds one of its
        // listed sprites again. Icon 1, with an empty list, keeps the kept sprite.
        icons[0].image.sprite = null;
        loader.SetActive(false);
        Assert.Contains(icons[0].image.sprite, sprites);
        Assert.Same(kept, icons[1].image.sprite);
    }
}
