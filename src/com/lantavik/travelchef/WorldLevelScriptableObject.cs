/*
 * A level asset holding its number; TCPlayerPrefs uses these objects as keys for stars.
 */
using UnityEngine;

namespace com.lantavik.travelchef
{
    public class WorldLevelScriptableObject : ScriptableObject
    {
        public int levelNumber;
    }
}
