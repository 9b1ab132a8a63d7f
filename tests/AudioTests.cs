/*
 * Checks the audio manager. Boot starts the game on Android, can append sound entries, and runs
 * half a second so the manager has a source per entry and the intro theme on channel 0. Source
 * finds an entry by name among sounds and themes and returns its AudioSource for the tests to
 * inspect. The sound and music settings in gamePlayerPrefs gate play calls, and theme changes fade
 * over frames, so Engine.Run decides when a change shows.
 */
using System.Linq;
using com.lantavik.gamemgmt;
using UnityEngine;
using Xunit;

public class AudioTests
{
    // Boots the game; extra sound entries are added before AudioManager.Start builds the sources.
    static AudioManager Boot(params AudioManagerClip[] extra)
    {
        Program.Start(RuntimePlatform.Android);
        AudioManager audioManager = GameManager.instance.audioManager;
        audioManager.soundClips = audioManager.soundClips.Concat(extra).ToArray();
        Engine.Run(0.5f);
        return audioManager;
    }

    static AudioSource Source(AudioManager audioManager, string name)
    {
        return audioManager.soundClips.Concat(audioManager.themeClips).First(c => c.name == name).source;
    }

    /// <summary>
    /// A fresh GameObject's AudioManagerTools; the tests expect its calls to reach the booted
    /// manager's sources.
    /// </summary>
    static AudioManagerTools Tools()
    {
        return new GameObject("Tools").AddComponent<AudioManagerTools>();
    }

    [Fact]
    public void SoundsPlayStopDelayedAndThroughTools()
    {
        AudioManager audioManager = Boot();
        // PlaySound returns the entry's own source rather than a new one.
        Assert.Same(Source(audioManager, "button"), audioManager.PlaySound("button"));
        Assert.True(Source(audioManager, "button").isPlaying);
        audioManager.StopSound("button");
        Assert.False(Source(audioManager, "button").isPlaying);
        Assert.True(audioManager.PlaySound("planeGo", true).isPlaying);
        audioManager.PlaySoundOneShot("star_unlock");
        Assert.True(Source(audioManager, "star_unlock").isPlaying);
        audioManager.PlaySoundButton();
        Assert.True(Source(audioManager, "button").isPlaying);
        // With a 0.5 s delay the sound is still silent at 0.3 s and playing by 0.6 s.
        audioManager.PlaySoundDelayed("windUI", 0.5f);
        Engine.Run(0.3f);
        Assert.False(Source(audioManager, "windUI").isPlaying);
        Engine.Run(0.3f);
        Assert.True(Source(audioManager, "windUI").isPlaying);
        AudioSource own = new GameObject("Own").AddComponent<AudioSource>();
        own.clip = new AudioClip();
        audioManager.PlayAudioSource(own);
        Assert.True(own.isPlaying);

        // Reset and boot again so the tools checks start from a new game.
        Engine.Reset();
        audioManager = Boot();
        AudioManagerTools tools = Tools();
        tools.PlaySound("planeGo");
        Assert.True(Source(audioManager, "planeGo").isPlaying);
        tools.StopSound("planeGo");
        Assert.False(Source(audioManager, "planeGo").isPlaying);
        tools.PlaySound("button", true);
        tools.PlaySoundOneShot("windUI");
        Assert.True(Source(audioManager, "button").isPlaying && Source(audioManager, "windUI").isPlaying);
    }

    [Fact]
    public void SoundsUnknownEmptyNoClipAndSettingOff()
    {
        AudioManager audioManager = Boot(new AudioManagerClip { name = "silent" });
        // An unknown name gives null and a warning naming it, an empty name gives null, and the
        // clip-less "silent" entry also gives null with a warning.
        Assert.Null(audioManager.PlaySound("nope"));
        Assert.Contains(Engine.log, l => l.StartsWith("Warning: ") && l.Contains("nope"));
        Assert.Null(audioManager.PlaySound(""));
        Assert.Null(audioManager.PlaySound("silent", true));
        Assert.Contains(Engine.log, l => l.StartsWith("Warning: ") && l.Contains("silent"));
        // Stopping an unknown sound is tolerated.
        audioManager.StopSound("nope");

        // Turning sounds off is stored in gamePlayerPrefs, and every play path below, including
        // delayed, tools and an outside source, then stays silent.
        audioManager.SetSounds(false);
        Assert.False(GameManager.instance.gamePlayerPrefs.soundsSetting);
        Assert.Null(audioManager.PlaySound("button"));
        audioManager.PlaySoundOneShot("planeGo");
        audioManager.PlaySoundButton();
        audioManager.PlaySoundDelayed("windUI", 0.2f);
        Tools().PlaySound("star_unlock");
        AudioSource own = new GameObject("Own").AddComponent<AudioSource>();
        own.clip = new AudioClip();
        audioManager.PlayAudioSource(own);
        Engine.Run(0.5f);
        Assert.DoesNotContain(audioManager.soundClips, c => c.source?.isPlaying == true);
        Assert.False(own.isPlaying);
        audioManager.SetSounds(true);
        Assert.NotNull(audioManager.PlaySound("button"));
    }

    [Fact]
    public void ThemesRestartSwitchWithFadeStopAndStopAll()
    {
        AudioManager audioManager = Boot();
        AudioSource intro = Source(audioManager, "introMusic"), jungle = Source(audioManager, "jungleMusic");
        Assert.Equal("introMusic", audioManager.GetThemePlayingInChannel(0).name);

        // Same theme on its channel: left running (not replayed), no fade.
        audioManager.debugMode = true;
        // debugMode makes theme plays log "Play theme", so the absence of that line shows the
        // theme was not replayed.
        audioManager.PlayThemeInChannel("introMusic", 0);
        Engine.Run(0.5f);
        Assert.True(intro.isPlaying);
        Assert.DoesNotContain(Engine.log, l => l.Contains("Play theme"));
        Assert.Equal(1f, intro.volume);

        // Different theme: the old one fades 0.05 per 0.1 s, then stops at its own volume.
        audioManager.PlayThemeInChannel("jungleMusic", 0);
        // After 0.5 s about five steps have run, 1 − 5 × 0.05 = 0.75, and the range allows for
        // frame timing; the fade from 1 takes 20 steps, or 2 s, and jungleMusic starts only when
        // it ends.
        Engine.Run(0.5f);
        Assert.InRange(intro.volume, 0.65f, 0.8f);
        Assert.True(intro.isPlaying);
        Assert.False(jungle.isPlaying);
        Engine.Run(2f);
        Assert.False(intro.isPlaying);
        Assert.Equal(1f, intro.volume);
        Assert.True(jungle.isPlaying);
        Assert.Same(jungle, audioManager.GetThemePlayingInChannel(0).source);

        audioManager.StopTheme("jungleMusic");
        Assert.False(jungle.isPlaying);
        Assert.Same(intro, audioManager.PlayTheme("introMusic").source);
        Assert.True(intro.isPlaying);
        // Channel 1 plays alongside channel 0 and is reported as channel 1; an unknown theme gives
        // null.
        audioManager.PlayThemeInChannel("jungleMusic", 1);
        Assert.True(jungle.isPlaying);
        Assert.Equal(1, audioManager.GetThemePlayingInChannel(1).channel);
        Assert.Null(audioManager.PlayTheme("nope"));

        // StopAllThemes fades every playing theme: both still play after 0.5 s, and both stop by
        // 2.5 s with volume restored to 1.
        audioManager.StopAllThemes();
        Engine.Run(0.5f);
        Assert.True(intro.isPlaying && jungle.isPlaying);
        Engine.Run(2f);
        Assert.False(intro.isPlaying || jungle.isPlaying);
        Assert.Equal(1f, jungle.volume);

        // OnStartFadeIn brings introMusic back onto channel 0.
        audioManager.OnStartFadeIn(1f);
        Assert.Equal("introMusic", audioManager.GetThemePlayingInChannel(0).name);
    }

    [Fact]
    public void MusicSettingAlternativeMusicMuteAndChannelVolume()
    {
        AudioManager audioManager = Boot();
        AudioSource intro = Source(audioManager, "introMusic"), jungle = Source(audioManager, "jungleMusic");
        // With music off the intro fades out within 2.5 s, and theme plays on any channel give
        // null or stay silent; turning music back on restarts the intro at once.
        audioManager.SetMusic(false);
        Engine.Run(2.5f);
        Assert.False(intro.isPlaying);
        Assert.Null(audioManager.PlayTheme("jungleMusic"));
        audioManager.PlayThemeInChannel("jungleMusic", 1);
        Assert.False(jungle.isPlaying);
        audioManager.SetMusic(true);
        Assert.True(intro.isPlaying);

        // Unchanged setting without force: nothing; with force: the theme on channel 0.
        audioManager.SetAlternativeMusic(true, "jungleMusic");
        Engine.Run(2.5f);
        Assert.False(jungle.isPlaying);
        // Forced, jungleMusic replaces the intro on channel 0 after the fade.
        audioManager.SetAlternativeMusic(true, "jungleMusic", true);
        Engine.Run(2.5f);
        Assert.True(jungle.isPlaying);
        Assert.False(intro.isPlaying);
        Assert.Equal(0, audioManager.GetThemePlayingInChannel(0).channel);
        // Turning alternative music off stops it and also stores the music setting as off.
        audioManager.SetAlternativeMusic(false, "jungleMusic");
        Engine.Run(2.5f);
        Assert.False(jungle.isPlaying);
        Assert.False(GameManager.instance.gamePlayerPrefs.musicSetting);
        // Tools plays nothing while the music setting is off, and plays at once after the setting
        // is turned on directly.
        Tools().SetAlternativeMusic("introMusic");
        Engine.Run(0.5f);
        Assert.False(intro.isPlaying);
        GameManager.instance.gamePlayerPrefs.musicSetting = true;
        Tools().SetAlternativeMusic("introMusic");
        Assert.True(intro.isPlaying);

        // TempMute sets the listener volume to 0 and back to 1.
        audioManager.TempMute(true);
        Assert.Equal(0f, AudioListener.volume);
        audioManager.TempMute(false);
        Assert.Equal(1f, AudioListener.volume);

        // Rising from 1 stays capped at 1, lowering by the default step gives 0.7 (a step of 0.3),
        // and lowering by 2 clamps to 0.
        Assert.Equal(1f, audioManager.RiseThemeChannelVolume(0));
        Assert.Equal(0.7f, audioManager.LowThemeChannelVolume(0), 3);
        Assert.Equal(0f, audioManager.LowThemeChannelVolume(0, 2f));
        Assert.True(audioManager.ResetThemeChannelVolume(0));
        Assert.Equal(1f, intro.volume);
        // Channel 5 has no theme, so reset reports false and rise returns 0.
        Assert.False(audioManager.ResetThemeChannelVolume(5));
        Assert.Equal(0f, audioManager.RiseThemeChannelVolume(5));
    }
}
