/*
 * A world's data: its number and display string, star counts, selection screen colours and
 * sprites, and its levels. worldLevels starts as an empty array rather than null.
 */
using UnityEngine;

namespace com.lantavik.travelchef
{
    public class WorldScriptableObject : ScriptableObject
    {
        public int number;
        public string numberString;
        public int totalStars;
        public int requiredStars;
        public bool isAvailable = true;
        public Color selectionFontColor = Color.white;
        public Color selectionBGColor = Color.white;
        public Sprite selectionFlagImage;
        public Sprite selectionLogoImage;
        public Sprite selectionUnlockedImage;
        public Sprite selectionLockedImage;
        public WorldLevelScriptableObject[] worldLevels = new WorldLevelScriptableObject[0];
    }
}
