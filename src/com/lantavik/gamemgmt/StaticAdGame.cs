/*
 * Asset holding one game's logo sprite, icon sprite and URL, created from the Unity menu
 * ScriptableObject/NewStaticAdGame.
 */
using UnityEngine;

namespace com.lantavik.gamemgmt
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "StaticAdGame", menuName = "ScriptableObject/NewStaticAdGame", order = 1)]
    public class StaticAdGame : ScriptableObject
    {
        public Sprite gameLogo = null;
        public Sprite gameIcon = null;
        public string gameUrl = null;
    }
}
