using System.Linq;
using com.lantavik.travelchef;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class WorldTests
{
    // Boots, sets the worlds (required stars each, three levels) and the saved world, opens "TC5World".
    static WorldSelectionManager Open(int saved, params int[] required)
    {
        Program.Start(RuntimePlatform.Android);
        Engine.Run(0.5f);
        TravelChefGameManager gm = TravelChefGameManager.instance;
        gm.config.worlds = required.Select((r, i) => Program.World(i + 1, r, 3)).ToArray();
        gm.GetPlayerPrefs().currentWorldIdx = saved;
        SceneManager.LoadScene("TC5World");
        WorldSelectionManager m = Object.FindObjectsOfType<WorldSelectionManager>()[0];
        for (int i = 0; i < required.Length; i++)
            m.worldsSelectionFG[i].animalSound = new[] { "button", "star_unlock", "windUI" }[i];
        Engine.Frame();
        Engine.Frame();
        return m;
    }

    static bool Played(string sound) => TravelChefGameManager.instance.audioManager.GetSound(sound).source.isPlaying;
    static TCPlayerPrefs Prefs => TravelChefGameManager.instance.GetPlayerPrefs();

    [Fact]
    public void StartGoesToSavedWorldInstantlyWithJungleMusic()
    {
        WorldSelectionManager m = Open(2, 0, 0, 0);
        Assert.Equal(2, m.currentWorldIdx);
        Assert.Same(m.worldsSelectionFG[2], m.currentWorld);
        Assert.Equal(-2160f, m.worldsContentRect.localPosition.x);
        Assert.Equal(m.currentWorld.worldConfig.selectionBGColor, m.worldSelectionBG.background.color);
        Animator a0 = m.worldsSelectionFG[0].GetComponent<Animator>(), a2 = m.currentWorld.GetComponent<Animator>();
        Assert.Equal("WorldFocus", a2.lastPlayedState);
        Assert.Equal("WorldBlur", a0.lastPlayedState);
        Assert.True(a0.GetBool("canGoNext") && !a0.GetBool("canGoPrev") && a2.GetBool("canGoPrev") && !a2.GetBool("canGoNext"));
        Engine.Run(2.5f);
        Assert.Equal("jungleMusic", TravelChefGameManager.instance.audioManager.GetThemePlayingInChannel(0).name);

        m = Open(3, 0, 0, 0);
        Assert.Equal(0, m.currentWorldIdx);
        Assert.Equal(0f, m.worldsContentRect.localPosition.x);
    }

    [Fact]
    public void WorldShowsStarsAndLockRules()
    {
        WorldSelectionManager m = Open(0, 0, 3, 6);
        WorldSelectionFG w = m.worldsSelectionFG[1];
        WorldScriptableObject c = w.worldConfig;
        Prefs.SetLevelStars(c.worldLevels[0], 2);
        Prefs.SetLevelStars(m.worldsSelectionFG[0].worldConfig.worldLevels[0], 1);
        c.selectionFontColor = new Color(1, 0, 0);
        c.selectionFlagImage = new Sprite();
        c.selectionLockedImage = new Sprite();
        w.UpdateUI();
        Assert.Equal("2/9", w.unlockedStarsText.text);
        Assert.Equal("3", w.requiredStarsText.text);
        Assert.Equal("2", w.worldNumberText.text);
        Assert.Equal(c.selectionFontColor, w.worldNumberText.color);
        Assert.Equal(c.selectionBGColor, w.worldStarsBG.color);
        Assert.Same(c.selectionFlagImage, w.worldFlagImage.sprite);
        Assert.Same(c.selectionLockedImage, w.worldSelectionLockedImage.sprite);

        Assert.False(w.IsLocked());
        Assert.True(m.worldsSelectionFG[2].IsLocked());
        w.forceLocked = true;
        Assert.True(w.IsLocked());
        w.forceUnlocked = true;
        Assert.False(w.IsLocked());
        w.forceLocked = w.forceUnlocked = false;
        c.isAvailable = false;
        Assert.True(w.IsLocked());
        w.forceUnlocked = true;
        Assert.False(w.IsLocked());
    }

    [Fact]
    public void GoNextAndPrevMoveOneWorldWithinEnds()
    {
        WorldSelectionManager m = Open(0, 0, 3, 0);
        m.worldsSelectionFG[0].GoNext();
        Assert.Equal(1, m.currentWorldIdx);
        Assert.Equal(-1080f, m.worldsContentRect.localPosition.x);
        Assert.Equal(m.currentWorld.worldConfig.selectionBGColor, m.worldSelectionBG.background.color);
        Assert.Equal(1, Prefs.currentWorldIdx);
        Assert.False(Played("star_unlock"));
        m.currentWorld.GoNext();
        m.currentWorld.GoNext();
        Assert.Equal(2, m.currentWorldIdx);
        Assert.Equal(-2160f, m.worldsContentRect.localPosition.x);
        Assert.True(Played("windUI"));
        m.OpenWorld();
        m.currentWorld.GoPrev();
        Assert.Equal(2, m.currentWorldIdx);
        m.CloseWorld();
        m.currentWorld.GoPrev();
        m.currentWorld.GoPrev();
        m.currentWorld.GoPrev();
        Assert.Equal(0, m.currentWorldIdx);
        Assert.Equal(0f, m.worldsContentRect.localPosition.x);
        Assert.Equal(0, Prefs.currentWorldIdx);
        m.OpenWorld();
        m.GoNext();
        Assert.Equal(0, m.currentWorldIdx);
    }

    [Fact]
    public void OpenWorldListsLevelsAndCloseWorldRestores()
    {
        WorldSelectionManager m = Open(0, 0, 3);
        Animator a = m.GetComponent<Animator>();
        WorldSelectionBG bg = m.worldSelectionBG;
        WorldSelectionFG w1 = m.worldsSelectionFG[1];
        w1.worldConfig.worldLevels = w1.worldConfig.worldLevels.Take(1).ToArray();
        w1.forceUnlocked = true;
        w1.OpenWorld(); // not focused
        w1.forceUnlocked = false;
        m.currentWorld.OpenWorld();
        Assert.True(Played("planeGo") && m.currentWorld.isOpen && a.GetBool("showLevelsScreen") && !a.GetBool("showLevelsScreenFast"));
        Assert.False(w1.isOpen || bg.plane.activeSelf || bg.backButton.activeSelf);
        Assert.Equal(new[] { "1", "2", "3" }, m.worldLevelItems.Select(i => i.levelNumberText.text));
        Assert.Equal("0/9", m.worldStarsUnlocked.text);
        Time.timeScale = 0;
        m.CloseWorld();
        Assert.True(bg.plane.activeSelf && bg.backButton.activeSelf && !m.currentWorld.isOpen && !a.GetBool("showLevelsScreen"));
        Assert.Equal(1f, Time.timeScale);
        m.currentWorld.OpenWorldFast();
        Assert.True(a.GetBool("showLevelsScreenFast") && !a.GetBool("showLevelsScreen") && !bg.plane.activeSelf);
        m.CloseWorld();

        // locked (one level: the other items untouched): not opened, logged
        m.GoNext();
        Assert.Same(w1.worldConfig.worldLevels[0], m.worldLevelItems[0].level);
        Assert.Equal(new[] { "1", "2", "3" }, m.worldLevelItems.Select(i => i.levelNumberText.text));
        w1.OpenWorld();
        m.OpenWorldFast();
        Assert.False(w1.isOpen || a.GetBool("showLevelsScreen") || a.GetBool("showLevelsScreenFast"));
        Assert.Equal(2, Engine.log.Count(l => l == "Log: World not available World2"));
        // no levels: all items off
        w1.worldConfig.worldLevels = new WorldLevelScriptableObject[0];
        m.SetWorldLevels();
        Assert.DoesNotContain(m.worldLevelItems, i => i.gameObject.activeSelf);

        // coming back from a level opens the saved world fast
        TravelChefGameManager.instance.autoOpenWorld = true;
        Prefs.currentWorldIdx = 0;
        SceneManager.LoadScene("TC5World");
        Engine.Frame();
        Engine.Frame();
        m = Object.FindObjectsOfType<WorldSelectionManager>()[0];
        Assert.True(m.currentWorld.isOpen && m.GetComponent<Animator>().GetBool("showLevelsScreenFast"));
        Assert.False(TravelChefGameManager.instance.autoOpenWorld);
    }

    [Fact]
    public void Cheat1LevelStarsNextLevelAndUnlocksWorld()
    {
        WorldSelectionManager m = Open(0, 0, 3, 6);
        m.GoNext();
        m.GoNext();
        m.GoPrev();
        m.GoPrev();
        m.currentWorld.OpenWorld();
        m.DoCheat1Level();
        Assert.Equal("3/9", m.currentWorld.unlockedStarsText.text);
        Assert.Equal("3/9", m.worldStarsUnlocked.text);
        Assert.False(m.worldsSelectionFG[1].IsLocked());
        Assert.True(m.worldsSelectionFG[2].IsLocked());
        m.DoCheat1Level();
        m.DoCheat1Level();
        WorldLevelScriptableObject[] levels = m.currentWorld.worldConfig.worldLevels;
        Assert.Equal(new[] { 3, 3, 3 }, levels.Select(Prefs.GetLevelStars));
        Assert.False(m.worldsSelectionFG[2].IsLocked());
        m.DoCheat1Level();
        Assert.Equal(9, Prefs.playerTotalStars);
        Assert.Equal("9/9", m.worldStarsUnlocked.text);
    }

    [Fact]
    public void GetFullGameOpensStores()
    {
        WorldSelectionManager m = Open(0, 0);
        m.currentWorld.OnGetFullGameClick();
        Assert.Equal(new[] { "https://example.com/stores" }, Engine.openedUrls);
    }
}
