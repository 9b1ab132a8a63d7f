/*
 * Holds the help pointer that GamePlayManager.Start shows when help is paid for.
 */
using UnityEngine;

namespace com.lantavik.travelchef
{
    public class GameplayBoot : MonoBehaviour
    {
        public HelpPointerScriptTutorial helpPointerScriptTutorial;
    }
}
