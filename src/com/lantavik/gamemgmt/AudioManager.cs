/*
 * Plays named sound effects and music themes through AudioSource components that it adds to its
 * own GameObject, one for each configured clip. Start builds those sources from the two inspector
 * arrays, and every later lookup goes by clip name and needs that source to exist. Themes also
 * carry a channel from 0 to 9, and PlayThemeInChannel swaps the theme in a channel by fading out
 * the one playing there in a coroutine before starting the next. The player-preference flags for
 * sounds and music are checked at each play call, and global muting goes through
 * AudioListener.volume.
 */
using System.Collections;
using UnityEngine;
using Sirenix.OdinInspector;


namespace com.lantavik.gamemgmt
{
    public class AudioManager : GameManagerModule
    {
        [Header("AudioManager ---------------")]
        [ListDrawerSettings(NumberOfItemsPerPage = 8)]
		public AudioManagerClip[] soundClips;
		[ListDrawerSettingsAttribute(NumberOfItemsPerPage = 8)]
		public AudioManagerClip[] themeClips;

		[HideInInspector]
		protected string moduleName = "AudioManager";

		/// <summary>
		/// When gameManager is null nothing is built, every clip keeps a null source, and all later
		/// lookups fail. isTheme comes from which array holds the entry, overriding any serialized
		/// value.
		/// </summary>
		private void Start()
		{
			if (gameManager != null)
			{
				foreach (AudioManagerClip s in soundClips)
				{
					if(s.clip != null && s.name.Length > 0)
					{
						s.isTheme = false;
						SetSound(s);					
					}
				}
				foreach (AudioManagerClip s in themeClips)
				{
					if(s.clip != null && s.name.Length > 0)
					{
						s.isTheme = true;
						SetSound(s);					
					}
				}
			}
		}

		/// <summary>
		/// Resets the listener to full volume and asks for "introMusic" on channel 0. With music
		/// off PlayTheme declines, so no theme is heard until SetMusic(true).
		/// </summary>
		public override void GMStart()
		{
			if (gameManager != null && gameManager.gamePlayerPrefs != null)
			{
				Log("Initialize " + (gameManager.gamePlayerPrefs.soundsSetting ? "sounds active": "sounds NOT active") + " / " + (gameManager.gamePlayerPrefs.musicSetting ? "music active" : "music NOT active"));
				SetVolume();
				OnStartFadeIn(2.0f);
				
			}
		}

		/// <summary>
		/// Copies the clip's settings onto a new source once. Later edits to the entry's volume
		/// reach the source only through ResetThemeChannelVolume. playOnAwake is off, so nothing
		/// sounds until a Play call.
		/// </summary>
		private void SetSound(AudioManagerClip sound)
		{
			sound.source = gameObject.AddComponent<AudioSource>();
			sound.source.clip = sound.clip;
			sound.source.volume = sound.volume;
			sound.source.pitch = sound.pitch;
			sound.source.playOnAwake = false;
			sound.source.loop = sound.loop;
		}

        /// <summary>
        /// Touches only the global listener, not individual sources or preference flags: true sets
        /// 0, and false sets 1.0, not any earlier level.
        /// </summary>
        public void TempMute(bool off)
        {
            if (!off)
            {
                AudioListener.volume = 1.0f;
            }
            else
            {
                AudioListener.volume = 0.0f;
            }
        }

		/// <summary>
		/// Stops every AudioSource FindObjectsOfType returns, including ones this manager did not
		/// create.
		/// </summary>
		public void StopAll()
		{
            AudioSource[] audioSources = FindObjectsOfType<AudioSource>();
			foreach (AudioSource audio in audioSources)
            {
                audio.Stop();
            }
		}

		/// <summary>
		/// Always 1.0, so this also cancels a TempMute(true).
		/// </summary>
		public void SetVolume()
		{
			AudioListener.volume = 1.0f;
		}
		
		/// <summary>
		/// Prints only when debugMode is set and appends Time.time; LogWarning below prints
		/// regardless.
		/// </summary>
		public void Log(string msg)
		{
			if (debugMode)
				Debug.Log("AudioManager: " + msg + " t" + Time.time);
		}
		
		public void LogWarning(string msg)
		{
			Debug.LogWarning("AudioManager: " + msg + " t" + Time.time);
		}

		/// <summary>
		/// Only stores the flag. Sounds already playing continue, and PlaySound and PlayAudioSource
		/// read the flag on each call. force skips the unchanged-value return, so the flag is
		/// written and logged again.
		/// </summary>
		public void SetSounds(bool active, bool force = false)
		{
			if(active == gameManager.gamePlayerPrefs.soundsSetting && !force)
				return;
		
			gameManager.gamePlayerPrefs.soundsSetting = active;
			
			Log("SetSounds(" + (active ? "true":"false") +")");
		}
		/// <summary>
		/// Off fades out channels 0–9 through StopAllThemes. On starts "introMusic" on channel 0.
		/// Passing the current value does nothing unless force is true.
		/// </summary>
		public void SetMusic(bool active, bool force = false)
		{		
			if(active == gameManager.gamePlayerPrefs.musicSetting && !force)
				return;
			
			gameManager.gamePlayerPrefs.musicSetting = active;
					
			if (!gameManager.gamePlayerPrefs.musicSetting)
			{
				StopAllThemes();
			}
			else
			{
				OnStartFadeIn(1.0f);
			}
			
			Log("SetMusic(" + (active ? "true":"false") +")");
		}

        /// <summary>
        /// Uses the same gate and off path as SetMusic, but when on it plays themeName on channel
        /// 0, fading out any other theme playing there.
        /// </summary>
        public void SetAlternativeMusic(bool active, string themeName, bool force = false)
        {
            if (active == gameManager.gamePlayerPrefs.musicSetting && !force)
                return;

            gameManager.gamePlayerPrefs.musicSetting = active;

            if (!gameManager.gamePlayerPrefs.musicSetting)
            {
                StopAllThemes();
            }
            else
            {
                SetVolume();
                PlayThemeInChannel(themeName, 0);
            }

            Log("SetMusic(" + (active ? "true" : "false") + ")");
        }

        /// <summary>
        /// Array.Find returns the first exact name match, so with duplicate names later entries are
        /// never reached. Returns null for an empty name, an empty array, no match, or a match
        /// without a source; the last two also log a warning.
        /// </summary>
        public AudioManagerClip GetSound(string soundName)
		{
			if(soundName == null || soundName.Length <= 0)
				return null;

			if(soundClips == null || soundClips.Length <= 0)
				return null;
			
			if(debugMode)
				Log("Get sound " + soundName);
			
			AudioManagerClip s = System.Array.Find(soundClips, sound => sound.name == soundName);
			if(s != null && s.source != null)
				return s;
			
			LogWarning("Sound not found " + soundName);
			return null;
		}

		public AudioManagerClip GetTheme(string soundName)
		{
			if(soundName == null || soundName.Length <= 0)
				return null;

			if(themeClips == null || themeClips.Length <= 0)
				return null;
			
			if(debugMode)
				Log("Get theme " + soundName);
			
			AudioManagerClip s = System.Array.Find(themeClips, sound => sound.name == soundName);
			if(s != null && s.source != null)
				return s;
			
			LogWarning("Theme not found " + soundName);
			return null;			
		}

		/// <summary>
		/// Returns the first theme in array order that is tagged with this channel and whose source
		/// is playing. The tag is the inspector value until PlayThemeInChannel overwrites it.
		/// </summary>
		public AudioManagerClip GetThemePlayingInChannel(int channel)
		{
			if (themeClips == null || themeClips.Length <= 0)
				return null;

			AudioManagerClip s = System.Array.Find(themeClips, sound => sound.channel == channel  && sound.source != null && sound.source.isPlaying == true);
			if (s != null && s.source != null)
				return s;
			
			return null;
		}

		/// <summary>
		/// Ignores playing state, so a stopped theme earlier in the array wins over a playing one
		/// tagged with the same channel.
		/// </summary>
		public AudioManagerClip GetThemeInChannel(int channel)
		{
			if (themeClips == null || themeClips.Length <= 0)
				return null;

			AudioManagerClip s = System.Array.Find(themeClips, sound => sound.channel == channel && sound.source != null);
			if (s != null && s.source != null)
				return s;
			
			return null;
		}

		/// <summary>
		/// Stop then Play restarts the theme from its start even if it was already playing. Returns
		/// null without playing when music is off or the theme isn't found, which tells callers
		/// whether to tag a channel.
		/// </summary>
		public AudioManagerClip PlayTheme(string soundName)
		{
			AudioManagerClip s = GetTheme(soundName);			
			
			if(gameManager.gamePlayerPrefs.musicSetting && s != null)
			{
				Log("Play theme " + soundName);
				s.source.Stop();
				s.source.Play();
				return s;
			}
			return null;
		}

		public void PlayThemeAndForget(string soundName)
		{
			PlayTheme(soundName);
		}

		public void StopTheme(string soundName)
		{
			AudioManagerClip s = GetTheme(soundName);
			if(s != null)
			{
				Log("Stop theme " + soundName);
				s.source.Stop();
			}
		}

		/// <summary>
		/// Three cases. If another theme plays in the channel, it fades out and soundName then
		/// starts, or nothing starts when soundName is null. If soundName itself already plays,
		/// nothing happens and there is no restart. If the channel is silent, soundName plays at
		/// once. Example: "introMusic" on channel 0 and "boss" requested gives a fade of about two
		/// seconds, then "boss" tagged channel 0.
		/// </summary>
		public void PlayThemeInChannel(string soundName, int channel = 0)
		{
			AudioManagerClip soundInChannel = GetThemePlayingInChannel(channel);
			if(soundInChannel != null && soundInChannel.name != soundName)
			{
				StartCoroutine(PlayThemeInChannelFadeCoroutine(soundName, channel, 0.1f));
			}
			else
			{			
				// A null or empty name on a silent channel does nothing, which is how
				// StopAllThemes passes over empty channels.
				if(soundName != null && soundName.Length > 0)
				{
					// Here the channel is either silent or already plays soundName, so only the
					// silent case starts playback.
					if(soundInChannel == null || soundInChannel.name != soundName)
					{
						AudioManagerClip s = PlayTheme(soundName);
						if(s != null)
						{
							// The tag lets later channel lookups find this theme. When PlayTheme
							// returned null (music off), no tag changes.
							s.channel = channel;
						}
					}
				}
			}
		}
		/// <summary>
		/// Lowers the volume by 0.05 every delay seconds of real time, so the fade runs even with
		/// Time.timeScale at 0. From 1.0 with a 0.1 s delay that is about 20 steps, about two
		/// seconds. A theme must be playing in the channel when it starts, which PlayThemeInChannel
		/// checks first.
		/// </summary>
		private IEnumerator PlayThemeInChannelFadeCoroutine(string soundName, int channel, float delay)
		{
			AudioManagerClip soundInChannel = GetThemePlayingInChannel(channel);

			float prevVolume = soundInChannel.source.volume;
			// Captured once, so the early exit below applies only to fades that began while music
			// was off.
			bool musicTurnedOff = !gameManager.gamePlayerPrefs.musicSetting;
			while(soundInChannel.source.volume > 0)
			{
				// The fade-out of the music turned off is dropped, and the theme left playing,
				// once the music is turned back on.
				if(soundName == null && musicTurnedOff && gameManager.gamePlayerPrefs.musicSetting)
				{
					soundInChannel.source.volume = prevVolume;
					yield break;
				}
				soundInChannel.source.volume -= 0.05f;
				yield return new WaitForSecondsRealtime(delay);
			}

			// The source is reused the next time this theme plays, so its volume is put back after
			// stopping; otherwise it would restart silent.
			soundInChannel.source.Stop();

			soundInChannel.source.volume = prevVolume;  // restore

			// A null name only stops. With a name, PlayTheme checks the music setting at this
			// later moment, not when the fade began.
			if(soundName != null && soundName.Length > 0)
			{
				AudioManagerClip s = PlayTheme(soundName);
				if(s != null)
				{
					s.channel = channel;
				}
			}
			yield return 0;
		}
		public void PlayAudioSource(AudioSource audioSource)
		{
			if(gameManager.gamePlayerPrefs.soundsSetting && audioSource != null)
			{
				audioSource.Play();
			}
		}
		/// <summary>
		/// Ignores the sounds setting and stops regardless.
		/// </summary>
		public void StopSound(string soundName)
		{
			AudioManagerClip s = GetSound(soundName);
			
			if( s != null)
			{
				s.source.Stop();
			}
		}
		/// <summary>
		/// oneShot goes through PlayOneShot, so repeated calls overlap instead of restarting the
		/// source. Returns the source when playback began, and null for an empty name, an unknown
		/// sound or sounds turned off.
		/// </summary>
		public AudioSource PlaySound(string soundName, bool oneShot = false)
		{
			if(soundName == null || soundName == string.Empty)
				return null;
			AudioManagerClip s = GetSound(soundName);
			if (s == null)
			{
				Debug.LogWarning("Cannot play sound: '" + soundName + "'. Sound not found.");
			}

			if (gameManager.gamePlayerPrefs.soundsSetting && s != null)
			{
                if (oneShot)
                {
                    s.source.PlayOneShot(s.source.clip);
                }
                else
                {
                    s.source.Play();
                }
				return s.source;
			}
			return null;
		}

		public void PlaySoundOneShot(string soundName)
		{
			PlaySound(soundName, true);
		}

		private IEnumerator PlaySoundCoroutine(string soundName, float delay)
		{
			yield return new WaitForSecondsRealtime(delay);
			PlaySound(soundName);
		}
		/// <summary>
		/// The delay is real time, so it still elapses while Time.timeScale is 0. The sounds
		/// setting is checked when it ends. A zero or negative delay plays at once.
		/// </summary>
		public void PlaySoundDelayed(string soundName, float delay)
		{
			if (delay > 0.0f)
			{
				StartCoroutine(PlaySoundCoroutine(soundName,delay));
			}
			else
			{
				PlaySound(soundName);
			}
		}

		/// <summary>
		/// Passing null into each channel 0–9 fades out whatever theme plays there, each in its own
		/// coroutine, and leaves silent channels alone. This matches the 0–9 range of
		/// AudioManagerClip.channel.
		/// </summary>
		public void StopAllThemes()
		{
			PlayThemeInChannel(null, 0);
			PlayThemeInChannel(null, 1);
			PlayThemeInChannel(null, 2);
			PlayThemeInChannel(null, 3);
			PlayThemeInChannel(null, 4);
			PlayThemeInChannel(null, 5);
			PlayThemeInChannel(null, 6);
			PlayThemeInChannel(null, 7);
            PlayThemeInChannel(null, 8);
            PlayThemeInChannel(null, 9);
		}
		public void OnStartFadeIn(float duration)
		{
			SetVolume();
			PlayThemeInChannel("introMusic", 0);
		}
		public void OnEndFadeIn()
		{
		}
		public void OnStartFadeOut(float duration)
		{
		}
		public void OnEndFadeOut()
		{
        }
		public void PlaySoundButton()
		{
			PlaySoundOneShot("button");
		}

		/// <summary>
		/// Restores the inspector volume on the first theme tagged with the channel, playing or
		/// not, undoing Rise and Low. Returns false when no theme carries the tag.
		/// </summary>
		public bool ResetThemeChannelVolume(int channel)
		{
			AudioManagerClip theme = GetThemeInChannel(channel);

			if (theme != null)
			{
				theme.source.volume = theme.volume;
				return true;
			}
			return false;
		}
		/// <summary>
		/// Adds riseValue and returns what the source then reports, e.g. 0.5 becomes 0.8 with the
		/// default. 0 is also returned when no theme is tagged with the channel.
		/// </summary>
		public float RiseThemeChannelVolume(int channel,float riseValue = 0.3f)
		{
			AudioManagerClip theme = GetThemeInChannel(channel);

			if (theme != null)
			{
				theme.source.volume += riseValue;
				return theme.source.volume;
			}
			return 0.0f;
		}

		/// <summary>
		/// Mirrors RiseThemeChannelVolume by subtracting; 0 again also means no theme in the
		/// channel.
		/// </summary>
		public float LowThemeChannelVolume(int channel, float lowValue = 0.3f)
		{
			AudioManagerClip theme = GetThemeInChannel(channel);

			if (theme != null)
			{
				theme.source.volume -= lowValue;
				return theme.source.volume;
			}
			return 0.0f;
		}
	}

	/// <summary>
	/// One inspector entry per sound or theme. name is the lookup key, while isTheme and source are
	/// filled in by AudioManager.Start.
	/// </summary>
	[System.Serializable]
	public class AudioManagerClip
	{
		public string name;
		public bool loop;
		[HideInInspector]
		public bool isTheme;
		public AudioClip clip;
		[Range(0,9)]
		public int channel;

		[Range(0f, 1f)]
		public float volume = 1f;
		[Range(.1f, 3f)]
		public float pitch = 1f;
		[HideInInspector]
		public AudioSource source;
	}

    /// <summary>
    /// Forwards each call to GameManager.instance.audioManager, looked up anew every call through
    /// the gameManager property.
    /// </summary>
    public class AudioManagerTools : MonoBehaviour
    {
        public GameManager gameManager
        {
            get { return GameManager.instance; }
        }

        public void PlaySound(string soundName, bool oneShot = false)
        {
            gameManager.audioManager.PlaySound(soundName, oneShot);
        }

        /// <summary>
        /// A call with one string binds here rather than to the two-parameter overload, since C#
        /// prefers the candidate that needs no default filled in.
        /// </summary>
        public void PlaySound(string soundName)
        {
            gameManager.audioManager.PlaySound(soundName, false);
        }

        public void StopSound(string soundName)
        {
            gameManager.audioManager.StopSound(soundName);
        }

        public void PlaySoundOneShot(string soundName)
        {
            gameManager.audioManager.PlaySoundOneShot(soundName);
        }

        /// <summary>
        /// Passes the current music setting with force true, so the setting stays the same but is
        /// re-applied: with music on, channel 0 switches to themeName; with music off, all channels
        /// fade out.
        /// </summary>
        public void SetAlternativeMusic(string themeName)
        {
            gameManager.audioManager.SetAlternativeMusic(gameManager.gamePlayerPrefs.musicSetting, themeName, true);
        }

    }
}
