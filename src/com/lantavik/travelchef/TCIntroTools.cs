/*
 * Forwards a "playNext" animation event on this object to the TCIntro found on this object or a
 * parent, which then shows the next intro scene.
 */
using UnityEngine;

namespace com.lantavik.travelchef
{
    public class TCIntroTools : MonoBehaviour
    {

        [Header("DO NOT SET ----------------------")]
        TCIntro introManager;
        Animator animator;

        void Awake()
        {
            introManager = GetComponentInParent<TCIntro>();
            animator = GetComponent<Animator>();
        }

        private void AnimationEvent(string eventName)
        {
            if (eventName == "playNext")
            {
                introManager.ShowNext();
            }
        }
    }
}
