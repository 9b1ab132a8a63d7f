/*
 * SetUp stores a level and shows its number as text; Clean drops the level and empties the text.
 * Both need levelNumberText assigned.
 */
using UnityEngine;
using UnityEngine.UI;

namespace com.lantavik.travelchef
{
    /// <summary>
    /// One level slot of the world levels screen.
    /// </summary>
    public class WorldLevelItem : MonoBehaviour
    {
        public WorldSelectionManager worldSelectionManager;
        public Text levelNumberText;
        public WorldLevelScriptableObject level;

        public void SetUp(WorldLevelScriptableObject level)
        {
            this.level = level;
            levelNumberText.text = level.levelNumber.ToString();
        }

        public void Clean()
        {
            level = null;
            levelNumberText.text = string.Empty;
        }
    }
}
