/*
 * Each time Initialize runs, binds the settings modal's music, sounds and vibration toggles to the
 * game manager and sets each toggle from the saved player setting. Initialize does nothing until
 * Start has taken the game manager instance.
 */
using UnityEngine;
using com.lantavik.ui;
using DG.Tweening;
using com.lantavik.gamemgmt;
using UnityEngine.UI;

namespace com.lantavik.travelchef {
	public class TCSettingsModal : GenericModalInitializer {

		[Header("DO NOT SET ----------------------")]
		public TravelChefGameManager gameManager;
		public GenericToggle musicToggle;
		public GenericToggle soundsToggle;
		public GenericToggle vibrationToggle;
		public GameObject vibrationGO;

		void Start() {
			gameManager = TravelChefGameManager.instance;
		}

		public override void Initialize() {

			if (gameManager == null) {
				return;
			}
			vibrationGO.SetActive(true);
			// The previous opening's listeners are removed first, so reopening the modal never
			// stacks duplicate handlers.
			musicToggle.onSwitchOn.RemoveAllListeners();
			musicToggle.onSwitchOff.RemoveAllListeners();
			musicToggle.onSwitchOn.AddListener(() => {
				// Turning music on in a scene whose name contains "World" plays the "jungleMusic"
				// track instead of the regular music. Turning it off always calls SetMusic(false,
				// false).
				if (!gameManager.loaderManager.currentSceneName.Contains("World"))
					gameManager.audioManager.SetMusic(true, false);
				else
					gameManager.audioManager.SetAlternativeMusic(true,"jungleMusic", false);
			});
			musicToggle.onSwitchOff.AddListener(() => {
				gameManager.audioManager.SetMusic(false, false);
			});
			// The handlers are attached before each toggle is set from its saved value.
			if (gameManager.GetPlayerPrefs().musicSetting) {
				musicToggle.DoSwitchOn();
			} else {
				musicToggle.DoSwitchOff();
			}

			soundsToggle.onSwitchOn.RemoveAllListeners();
			soundsToggle.onSwitchOff.RemoveAllListeners();
			soundsToggle.onSwitchOn.AddListener(() => {
				gameManager.audioManager.SetSounds(true, false);
			});
			soundsToggle.onSwitchOff.AddListener(() => {
				gameManager.audioManager.SetSounds(false, false);
			});
			if (gameManager.GetPlayerPrefs().soundsSetting) {
				soundsToggle.DoSwitchOn();
			} else {
				soundsToggle.DoSwitchOff();
			}

			vibrationToggle.onSwitchOn.RemoveAllListeners();
			vibrationToggle.onSwitchOff.RemoveAllListeners();
			vibrationToggle.onSwitchOn.AddListener(() => {
				gameManager.vibrationManager.SetVibration(true);
			});
			vibrationToggle.onSwitchOff.AddListener(() => {
				gameManager.vibrationManager.SetVibration(false);
			});
			if (gameManager.GetPlayerPrefs().vibrationSetting) {
				vibrationToggle.DoSwitchOn();
			} else {
				vibrationToggle.DoSwitchOff();
			}
		}
	}
}
