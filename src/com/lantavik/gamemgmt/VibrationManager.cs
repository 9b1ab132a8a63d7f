/*
 * Stores the vibration setting in its gameManager's shared prefs, so gameManager must be set
 * first.
 */
using UnityEngine;

namespace com.lantavik.gamemgmt
{
    public class VibrationManager : GameManagerModule
    {
        public void SetVibration(bool on)
        {
            gameManager.gamePlayerPrefs.vibrationSetting = on;
            DebugLog("SetVibration(" + on + ")");
        }
    }
}
