/*
 * Boots on Android and runs 1.5 s. Checks that the game manager singleton is the TravelChef one
 * with its audio, ads, loader and vibration managers set. Also checks that the API reports ready
 * in simulation mode with the demo user, and that the intro theme is playing on channel 0.
 */
using com.lantavik.gamemgmt;
using com.lantavik.travelchef;
using UnityEngine;
using Xunit;

// The engine and the game's singletons are static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests
{
    [Fact]
    public void BootHoldsModulesApiReadyAndIntroMusicOnChannel0()
    {
        Program.Start(RuntimePlatform.Android);
        Engine.Run(1.5f);

        GameManager gameManager = GameManager.instance;
        Assert.Same(TravelChefGameManager.instance, gameManager);
        Assert.NotNull(gameManager.audioManager);
        Assert.NotNull(gameManager.adsManager);
        Assert.NotNull(gameManager.loaderManager);
        Assert.NotNull(gameManager.vibrationManager);
        Assert.True(gameManager.IsLechuckApiReady());
        Assert.True(gameManager.lechuck.api.isSimulationMode());
        Assert.Equal("demo_user", gameManager.lechuck.api.currentUser.uid);
        AudioManagerClip theme = gameManager.audioManager.GetThemePlayingInChannel(0);
        Assert.Equal("introMusic", theme.name);
        Assert.True(theme.source.isPlaying);
    }
}
