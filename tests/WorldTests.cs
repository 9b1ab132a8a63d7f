/*
 * Tests the world selection screen: which world is focused at start, star counts and lock rules,
 * stepping between worlds, opening and closing a world's level list, the level cheat and the
 * full-game link. Open boots the game, replaces the configured worlds and stores the saved world
 * index. It then loads TC5World and gives each world panel its own sound, which Played checks. Two
 * frames after loading, the manager is returned for the test to drive.
 */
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
        TravelChefGameManager gameManager = TravelChefGameManager.instance;
        // Open(2, 0, 0, 0) makes three worlds numbered 1 to 3 that need no stars, each with three
        // levels, and saves index 2.
        gameManager.config.worlds = required.Select((r, i) => Program.World(i + 1, r, 3)).ToArray();
        gameManager.GetPlayerPrefs().currentWorldIdx = saved;
        SceneManager.LoadScene("TC5World");
        WorldSelectionManager worldSelectionManager = Object.FindObjectsOfType<WorldSelectionManager>()[0];
        // Sounds come from a three-entry array by index, so Open accepts at most three worlds.
        for (int i = 0; i < required.Length; i++)
            worldSelectionManager.worldsSelectionFG[i].animalSound = new[] { "button", "star_unlock", "windUI" }[i];
        Engine.Frame();
        Engine.Frame();
        return worldSelectionManager;
    }

    static bool Played(string sound) => TravelChefGameManager.instance.audioManager.GetSound(sound).source.isPlaying;
    static TCPlayerPrefs Prefs => TravelChefGameManager.instance.GetPlayerPrefs();

    [Fact]
    public void StartGoesToSavedWorldInstantlyWithJungleMusic()
    {
        WorldSelectionManager worldSelectionManager = Open(2, 0, 0, 0);
        // Saved index 2 focuses the third world at once. Each world is 1080 wide, so the content
        // sits at 2 × -1080 = -2160. The first world can only go next, the last only previous.
        Assert.Equal(2, worldSelectionManager.currentWorldIdx);
        Assert.Same(worldSelectionManager.worldsSelectionFG[2], worldSelectionManager.currentWorld);
        Assert.Equal(-2160f, worldSelectionManager.worldsContentRect.localPosition.x);
        Assert.Equal(worldSelectionManager.currentWorld.worldConfig.selectionBGColor, worldSelectionManager.worldSelectionBG.background.color);
        Animator firstWorldAnimator = worldSelectionManager.worldsSelectionFG[0].GetComponent<Animator>(),
            currentWorldAnimator = worldSelectionManager.currentWorld.GetComponent<Animator>();
        Assert.Equal("WorldFocus", currentWorldAnimator.lastPlayedState);
        Assert.Equal("WorldBlur", firstWorldAnimator.lastPlayedState);
        Assert.True(firstWorldAnimator.GetBool("canGoNext") && !firstWorldAnimator.GetBool("canGoPrev")
            && currentWorldAnimator.GetBool("canGoPrev") && !currentWorldAnimator.GetBool("canGoNext"));
        // The jungle theme replaces the intro theme within 2.5 s.
        Engine.Run(2.5f);
        Assert.Equal("jungleMusic", TravelChefGameManager.instance.audioManager.GetThemePlayingInChannel(0).name);

        // A saved index past the last world (3 with three worlds) falls back to world 0.
        worldSelectionManager = Open(3, 0, 0, 0);
        Assert.Equal(0, worldSelectionManager.currentWorldIdx);
        Assert.Equal(0f, worldSelectionManager.worldsContentRect.localPosition.x);
    }

    [Fact]
    public void WorldShowsStarsAndLockRules()
    {
        WorldSelectionManager worldSelectionManager = Open(0, 0, 3, 6);
        WorldSelectionFG world = worldSelectionManager.worldsSelectionFG[1];
        WorldScriptableObject worldConfig = world.worldConfig;
        // The second world has 2 stars on its first level out of 3 × 3 = 9. The first world's
        // single star does not show in its "2/9".
        Prefs.SetLevelStars(worldConfig.worldLevels[0], 2);
        Prefs.SetLevelStars(worldSelectionManager.worldsSelectionFG[0].worldConfig.worldLevels[0], 1);
        worldConfig.selectionFontColor = new Color(1, 0, 0);
        worldConfig.selectionFlagImage = new Sprite();
        worldConfig.selectionLockedImage = new Sprite();
        world.UpdateUI();
        Assert.Equal("2/9", world.unlockedStarsText.text);
        Assert.Equal("3", world.requiredStarsText.text);
        Assert.Equal("2", world.worldNumberText.text);
        Assert.Equal(worldConfig.selectionFontColor, world.worldNumberText.color);
        Assert.Equal(worldConfig.selectionBGColor, world.worldStarsBG.color);
        Assert.Same(worldConfig.selectionFlagImage, world.worldFlagImage.sprite);
        Assert.Same(worldConfig.selectionLockedImage, world.worldSelectionLockedImage.sprite);

        // Stars total 2 + 1 = 3 across worlds. That meets the second world's 3 but not the third
        // world's 6. forceUnlocked wins over forceLocked, and isAvailable false locks unless
        // forceUnlocked is set.
        Assert.False(world.IsLocked());
        Assert.True(worldSelectionManager.worldsSelectionFG[2].IsLocked());
        world.forceLocked = true;
        Assert.True(world.IsLocked());
        world.forceUnlocked = true;
        Assert.False(world.IsLocked());
        world.forceLocked = world.forceUnlocked = false;
        worldConfig.isAvailable = false;
        Assert.True(world.IsLocked());
        world.forceUnlocked = true;
        Assert.False(world.IsLocked());
    }

    [Fact]
    public void GoNextAndPrevMoveOneWorldWithinEnds()
    {
        WorldSelectionManager worldSelectionManager = Open(0, 0, 3, 0);
        // Each step moves the content by -1080 and saves the index in prefs.
        worldSelectionManager.worldsSelectionFG[0].GoNext();
        Assert.Equal(1, worldSelectionManager.currentWorldIdx);
        Assert.Equal(-1080f, worldSelectionManager.worldsContentRect.localPosition.x);
        Assert.Equal(worldSelectionManager.currentWorld.worldConfig.selectionBGColor, worldSelectionManager.worldSelectionBG.background.color);
        Assert.Equal(1, Prefs.currentWorldIdx);
        Assert.False(Played("star_unlock"));
        // The second GoNext is at the last world and changes nothing, so the index stays 2.
        worldSelectionManager.currentWorld.GoNext();
        worldSelectionManager.currentWorld.GoNext();
        Assert.Equal(2, worldSelectionManager.currentWorldIdx);
        Assert.Equal(-2160f, worldSelectionManager.worldsContentRect.localPosition.x);
        Assert.True(Played("windUI"));
        // GoPrev is ignored while a world is open.
        worldSelectionManager.OpenWorld();
        worldSelectionManager.currentWorld.GoPrev();
        Assert.Equal(2, worldSelectionManager.currentWorldIdx);
        worldSelectionManager.CloseWorld();
        // Three GoPrev calls from index 2 stop at 0.
        worldSelectionManager.currentWorld.GoPrev();
        worldSelectionManager.currentWorld.GoPrev();
        worldSelectionManager.currentWorld.GoPrev();
        Assert.Equal(0, worldSelectionManager.currentWorldIdx);
        Assert.Equal(0f, worldSelectionManager.worldsContentRect.localPosition.x);
        Assert.Equal(0, Prefs.currentWorldIdx);
        // GoNext on the manager is also ignored while a world is open.
        worldSelectionManager.OpenWorld();
        worldSelectionManager.GoNext();
        Assert.Equal(0, worldSelectionManager.currentWorldIdx);
    }

    [Fact]
    public void OpenWorldListsLevelsAndCloseWorldRestores()
    {
        WorldSelectionManager worldSelectionManager = Open(0, 0, 3);
        Animator animator = worldSelectionManager.GetComponent<Animator>();
        WorldSelectionBG worldSelectionBG = worldSelectionManager.worldSelectionBG;
        WorldSelectionFG secondWorld = worldSelectionManager.worldsSelectionFG[1];
        // The second world is trimmed to one level, which the list checks below rely on.
        secondWorld.worldConfig.worldLevels = secondWorld.worldConfig.worldLevels.Take(1).ToArray();
        secondWorld.forceUnlocked = true;
        // A panel that is not focused does not open, even when forced unlocked.
        secondWorld.OpenWorld(); // not focused
        secondWorld.forceUnlocked = false;
        // Opening plays planeGo, sets showLevelsScreen and hides the plane and the back button. It
        // lists three level items numbered 1 to 3 and shows 0 of 9 stars.
        worldSelectionManager.currentWorld.OpenWorld();
        Assert.True(Played("planeGo") && worldSelectionManager.currentWorld.isOpen
            && animator.GetBool("showLevelsScreen") && !animator.GetBool("showLevelsScreenFast"));
        Assert.False(secondWorld.isOpen || worldSelectionBG.plane.activeSelf || worldSelectionBG.backButton.activeSelf);
        Assert.Equal(new[] { "1", "2", "3" }, worldSelectionManager.worldLevelItems.Select(i => i.levelNumberText.text));
        Assert.Equal("0/9", worldSelectionManager.worldStarsUnlocked.text);
        // CloseWorld shows the plane and back button again and resets the time scale to 1, even
        // from 0.
        Time.timeScale = 0;
        worldSelectionManager.CloseWorld();
        Assert.True(worldSelectionBG.plane.activeSelf && worldSelectionBG.backButton.activeSelf
            && !worldSelectionManager.currentWorld.isOpen && !animator.GetBool("showLevelsScreen"));
        Assert.Equal(1f, Time.timeScale);
        // The fast variant sets only showLevelsScreenFast and also hides the plane.
        worldSelectionManager.currentWorld.OpenWorldFast();
        Assert.True(animator.GetBool("showLevelsScreenFast") && !animator.GetBool("showLevelsScreen") && !worldSelectionBG.plane.activeSelf);
        worldSelectionManager.CloseWorld();

        // locked (one level: the other items off): not opened, logged
        worldSelectionManager.GoNext();
        // Focusing the second world fills the list at once: item 0 holds its single level and the
        // other two items are off.
        Assert.Same(secondWorld.worldConfig.worldLevels[0], worldSelectionManager.worldLevelItems[0].level);
        Assert.Equal(new[] { true, false, false }, worldSelectionManager.worldLevelItems.Select(i => i.gameObject.activeSelf));
        // The second world needs 3 stars and has none. Both open paths refuse, and each logs
        // "World not available" once.
        secondWorld.OpenWorld();
        worldSelectionManager.OpenWorldFast();
        Assert.False(secondWorld.isOpen || animator.GetBool("showLevelsScreen") || animator.GetBool("showLevelsScreenFast"));
        Assert.Equal(2, Engine.log.Count(l => l == "Log: World not available World2"));
        // no levels: all items off
        secondWorld.worldConfig.worldLevels = new WorldLevelScriptableObject[0];
        // SetWorldLevels re-reads the emptied level array and turns every item off.
        worldSelectionManager.SetWorldLevels();
        Assert.DoesNotContain(worldSelectionManager.worldLevelItems, i => i.gameObject.activeSelf);

        // coming back from a level opens the saved world fast
        TravelChefGameManager.instance.autoOpenWorld = true;
        // autoOpenWorld makes the next TC5World load open the saved world fast, and the load
        // clears the flag.
        Prefs.currentWorldIdx = 0;
        SceneManager.LoadScene("TC5World");
        Engine.Frame();
        Engine.Frame();
        worldSelectionManager = Object.FindObjectsOfType<WorldSelectionManager>()[0];
        Assert.True(worldSelectionManager.currentWorld.isOpen && worldSelectionManager.GetComponent<Animator>().GetBool("showLevelsScreenFast"));
        Assert.False(TravelChefGameManager.instance.autoOpenWorld);
    }

    [Fact]
    public void Cheat1LevelStarsNextLevelAndUnlocksWorld()
    {
        WorldSelectionManager worldSelectionManager = Open(0, 0, 3, 6);
        worldSelectionManager.GoNext();
        worldSelectionManager.GoNext();
        worldSelectionManager.GoPrev();
        worldSelectionManager.GoPrev();
        worldSelectionManager.currentWorld.OpenWorld();
        // Each DoCheat1Level gives 3 stars to one level of the open world. One call gives 3 of 9
        // and unlocks the second world (needs 3). Three calls give 9 and unlock the third world
        // (needs 6).
        worldSelectionManager.DoCheat1Level();
        Assert.Equal("3/9", worldSelectionManager.currentWorld.unlockedStarsText.text);
        Assert.Equal("3/9", worldSelectionManager.worldStarsUnlocked.text);
        Assert.False(worldSelectionManager.worldsSelectionFG[1].IsLocked());
        Assert.True(worldSelectionManager.worldsSelectionFG[2].IsLocked());
        worldSelectionManager.DoCheat1Level();
        worldSelectionManager.DoCheat1Level();
        WorldLevelScriptableObject[] levels = worldSelectionManager.currentWorld.worldConfig.worldLevels;
        Assert.Equal(new[] { 3, 3, 3 }, levels.Select(Prefs.GetLevelStars));
        Assert.False(worldSelectionManager.worldsSelectionFG[2].IsLocked());
        // A fourth call, with every level already at 3 stars, leaves the total at 9.
        worldSelectionManager.DoCheat1Level();
        Assert.Equal(9, Prefs.playerTotalStars);
        Assert.Equal("9/9", worldSelectionManager.worldStarsUnlocked.text);
    }

    [Fact]
    public void GetFullGameOpensStores()
    {
        WorldSelectionManager worldSelectionManager = Open(0, 0);
        // The full-game button opens only the configured stores link.
        worldSelectionManager.currentWorld.OnGetFullGameClick();
        Assert.Equal(new[] { "https://example.com/stores" }, Engine.openedUrls);
    }
}
