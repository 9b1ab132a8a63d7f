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
        AudioManager am = GameManager.instance.audioManager;
        am.soundClips = am.soundClips.Concat(extra).ToArray();
        Engine.Run(0.5f);
        return am;
    }

    static AudioSource Src(AudioManager am, string name)
    {
        return am.soundClips.Concat(am.themeClips).First(c => c.name == name).source;
    }

    static AudioManagerTools Tools()
    {
        return new GameObject("Tools").AddComponent<AudioManagerTools>();
    }

    [Fact]
    public void SoundsPlayStopDelayedAndThroughTools()
    {
        AudioManager am = Boot();
        Assert.Same(Src(am, "button"), am.PlaySound("button"));
        Assert.True(Src(am, "button").isPlaying);
        am.StopSound("button");
        Assert.False(Src(am, "button").isPlaying);
        Assert.True(am.PlaySound("planeGo", true).isPlaying);
        am.PlaySoundOneShot("star_unlock");
        Assert.True(Src(am, "star_unlock").isPlaying);
        am.PlaySoundButton();
        Assert.True(Src(am, "button").isPlaying);
        am.PlaySoundDelayed("windUI", 0.5f);
        Engine.Run(0.3f);
        Assert.False(Src(am, "windUI").isPlaying);
        Engine.Run(0.3f);
        Assert.True(Src(am, "windUI").isPlaying);
        AudioSource own = new GameObject("Own").AddComponent<AudioSource>();
        own.clip = new AudioClip();
        am.PlayAudioSource(own);
        Assert.True(own.isPlaying);

        Engine.Reset();
        am = Boot();
        AudioManagerTools tools = Tools();
        tools.PlaySound("planeGo");
        Assert.True(Src(am, "planeGo").isPlaying);
        tools.StopSound("planeGo");
        Assert.False(Src(am, "planeGo").isPlaying);
        tools.PlaySound("button", true);
        tools.PlaySoundOneShot("windUI");
        Assert.True(Src(am, "button").isPlaying && Src(am, "windUI").isPlaying);
    }

    [Fact]
    public void SoundsUnknownEmptyNoClipAndSettingOff()
    {
        AudioManager am = Boot(new AudioManagerClip { name = "silent" });
        Assert.Null(am.PlaySound("nope"));
        Assert.Contains(Engine.log, l => l.StartsWith("Warning: ") && l.Contains("nope"));
        Assert.Null(am.PlaySound(""));
        Assert.Null(am.PlaySound("silent", true));
        Assert.Contains(Engine.log, l => l.StartsWith("Warning: ") && l.Contains("silent"));
        am.StopSound("nope");

        am.SetSounds(false);
        Assert.False(GameManager.instance.gamePlayerPrefs.soundsSetting);
        Assert.Null(am.PlaySound("button"));
        am.PlaySoundOneShot("planeGo");
        am.PlaySoundButton();
        am.PlaySoundDelayed("windUI", 0.2f);
        Tools().PlaySound("star_unlock");
        AudioSource own = new GameObject("Own").AddComponent<AudioSource>();
        own.clip = new AudioClip();
        am.PlayAudioSource(own);
        Engine.Run(0.5f);
        Assert.DoesNotContain(am.soundClips, c => c.source?.isPlaying == true);
        Assert.False(own.isPlaying);
        am.SetSounds(true);
        Assert.NotNull(am.PlaySound("button"));
    }

    [Fact]
    public void ThemesRestartSwitchWithFadeStopAndStopAll()
    {
        AudioManager am = Boot();
        AudioSource intro = Src(am, "introMusic"), jungle = Src(am, "jungleMusic");
        Assert.Equal("introMusic", am.GetThemePlayingInChannel(0).name);

        // Same theme on its channel: left running (not replayed), no fade.
        am.debugMode = true;
        am.PlayThemeInChannel("introMusic", 0);
        Engine.Run(0.5f);
        Assert.True(intro.isPlaying);
        Assert.DoesNotContain(Engine.log, l => l.Contains("Play theme"));
        Assert.Equal(1f, intro.volume);

        // Different theme: the old one fades 0.05 per 0.1 s, then stops at its own volume.
        am.PlayThemeInChannel("jungleMusic", 0);
        Engine.Run(0.5f);
        Assert.InRange(intro.volume, 0.65f, 0.8f);
        Assert.True(intro.isPlaying);
        Assert.False(jungle.isPlaying);
        Engine.Run(2f);
        Assert.False(intro.isPlaying);
        Assert.Equal(1f, intro.volume);
        Assert.True(jungle.isPlaying);
        Assert.Same(jungle, am.GetThemePlayingInChannel(0).source);

        am.StopTheme("jungleMusic");
        Assert.False(jungle.isPlaying);
        Assert.Same(intro, am.PlayTheme("introMusic").source);
        Assert.True(intro.isPlaying);
        am.PlayThemeInChannel("jungleMusic", 1);
        Assert.True(jungle.isPlaying);
        Assert.Equal(1, am.GetThemePlayingInChannel(1).channel);
        Assert.Null(am.PlayTheme("nope"));

        am.StopAllThemes();
        Engine.Run(0.5f);
        Assert.True(intro.isPlaying && jungle.isPlaying);
        Engine.Run(2f);
        Assert.False(intro.isPlaying || jungle.isPlaying);
        Assert.Equal(1f, jungle.volume);

        am.OnStartFadeIn(1f);
        Assert.Equal("introMusic", am.GetThemePlayingInChannel(0).name);
    }

    [Fact]
    public void MusicSettingAlternativeMusicMuteAndChannelVolume()
    {
        AudioManager am = Boot();
        AudioSource intro = Src(am, "introMusic"), jungle = Src(am, "jungleMusic");
        am.SetMusic(false);
        Engine.Run(2.5f);
        Assert.False(intro.isPlaying);
        Assert.Null(am.PlayTheme("jungleMusic"));
        am.PlayThemeInChannel("jungleMusic", 1);
        Assert.False(jungle.isPlaying);
        am.SetMusic(true);
        Assert.True(intro.isPlaying);

        // Unchanged setting without force: nothing; with force: the theme on channel 0.
        am.SetAlternativeMusic(true, "jungleMusic");
        Engine.Run(2.5f);
        Assert.False(jungle.isPlaying);
        am.SetAlternativeMusic(true, "jungleMusic", true);
        Engine.Run(2.5f);
        Assert.True(jungle.isPlaying);
        Assert.False(intro.isPlaying);
        Assert.Equal(0, am.GetThemePlayingInChannel(0).channel);
        am.SetAlternativeMusic(false, "jungleMusic");
        Engine.Run(2.5f);
        Assert.False(jungle.isPlaying);
        Assert.False(GameManager.instance.gamePlayerPrefs.musicSetting);
        Tools().SetAlternativeMusic("introMusic");
        Engine.Run(0.5f);
        Assert.False(intro.isPlaying);
        GameManager.instance.gamePlayerPrefs.musicSetting = true;
        Tools().SetAlternativeMusic("introMusic");
        Assert.True(intro.isPlaying);

        am.TempMute(true);
        Assert.Equal(0f, AudioListener.volume);
        am.TempMute(false);
        Assert.Equal(1f, AudioListener.volume);

        Assert.Equal(1f, am.RiseThemeChannelVolume(0));
        Assert.Equal(0.7f, am.LowThemeChannelVolume(0), 3);
        Assert.Equal(0f, am.LowThemeChannelVolume(0, 2f));
        Assert.True(am.ResetThemeChannelVolume(0));
        Assert.Equal(1f, intro.volume);
        Assert.False(am.ResetThemeChannelVolume(5));
        Assert.Equal(0f, am.RiseThemeChannelVolume(5));
    }
}
