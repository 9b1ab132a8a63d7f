/*
 * Installs TCPlayerPrefs before the base Awake, so GetPlayerPrefs can cast the shared prefs; prefs
 * already set to a plain GamePlayerPrefs would cast to null. Its own static instance hides the
 * base one and is set only when the base Awake kept this object, so both statics then point to the
 * same manager.
 */
using UnityEngine;
using com.lantavik.gamemgmt;
using com.lantavik.ui;

namespace com.lantavik.travelchef
{
    /// <summary>
    /// The game's manager: the shared modals, the config and the game's player prefs.
    /// </summary>
    public class TravelChefGameManager : GameManager
    {
        public static new TravelChefGameManager instance;

        public ModalsManagerHandler modalsManagerHandler;
        public GenericModal modalSettings;
        public GenericModal modalGetSupplyBox;
        public TCViewedVideoModal modalViewedVideo;
        public TCConfig config;
        public bool useHelpRequested;
        public bool autoOpenWorld;

        protected override void Awake()
        {
            if (gamePlayerPrefs == null)
            {
                gamePlayerPrefs = new TCPlayerPrefs();
            }
            base.Awake();
            if (GameManager.instance == this)
            {
                instance = this;
            }
        }

        public TCPlayerPrefs GetPlayerPrefs()
        {
            return gamePlayerPrefs as TCPlayerPrefs;
        }
    }
}
