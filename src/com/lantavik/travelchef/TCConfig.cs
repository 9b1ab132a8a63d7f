using UnityEngine;

namespace com.lantavik.travelchef
{
    /// <summary>
    /// Game configuration: store links and the worlds in selection order.
    /// </summary>
    [System.Serializable]
    [CreateAssetMenu(fileName = "TCConfig", menuName = "ScriptableObject/NewTCConfig", order = 1)]
    public class TCConfig : ScriptableObject
    {
        public string urlStores;
        public string urlAppStore;
        public string urlGooglePlay;
        public WorldScriptableObject[] worlds;
    }
}
