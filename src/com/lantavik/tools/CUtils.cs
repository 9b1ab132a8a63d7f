using System;
using UnityEngine;

namespace com.lantavik.tools
{
    public static class CUtils
    {
        /// <summary>
        /// Purchase check: the flag is only set by a purchase of ad removal.
        /// </summary>
        public static bool IsAdsRemoved()
        {
            return PlayerPrefs.GetInt("ads_removed", 0) == 1;
        }

        /// <summary>
        /// True when at least seconds of real time have passed since SetActionTime(action);
        /// availableFirstTime when the action was never stamped.
        /// </summary>
        public static bool IsActionAvailable(string action, int seconds, bool availableFirstTime = false)
        {
            string key = ActionTimeKey(action);
            if (!PlayerPrefs.HasKey(key))
            {
                return availableFirstTime;
            }
            DateTime last = new DateTime(long.Parse(PlayerPrefs.GetString(key)));
            return (DateTime.Now - last).TotalSeconds >= seconds;
        }

        public static void SetActionTime(string action)
        {
            PlayerPrefs.SetString(ActionTimeKey(action), DateTime.Now.Ticks.ToString());
        }

        public static void OpenUrl(string url)
        {
            Application.OpenURL(url);
        }

        private static string ActionTimeKey(string action)
        {
            return "action_time_" + action;
        }
    }
}
