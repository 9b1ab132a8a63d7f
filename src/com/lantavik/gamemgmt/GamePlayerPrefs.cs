namespace com.lantavik.gamemgmt
{
    /// <summary>
    /// Player settings, kept in memory only.
    /// </summary>
    public class GamePlayerPrefs
    {
        public bool soundsSetting = true;
        public bool musicSetting = true;
        public bool vibrationSetting = true;
    }
}
