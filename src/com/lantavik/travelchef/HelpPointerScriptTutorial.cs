/*
 * ShowTutorial and HideTutorial switch the pointer object on and off, and do nothing while no
 * pointer is assigned. TraceTutorial logs the flag and the pointer's own activeSelf, which ignores
 * its parents.
 */
using UnityEngine;

namespace com.lantavik.travelchef
{
    /// <summary>
    /// The help pointer of a level; showTutorial marks a tutorial level.
    /// </summary>
    public class HelpPointerScriptTutorial : MonoBehaviour
    {
        public bool showTutorial;
        public GameObject pointer;

        public void ShowTutorial()
        {
            if (pointer != null)
            {
                pointer.SetActive(true);
            }
        }

        public void HideTutorial()
        {
            if (pointer != null)
            {
                pointer.SetActive(false);
            }
        }

        public void TraceTutorial()
        {
            Debug.Log("HelpPointerScriptTutorial: showTutorial " + showTutorial + ", pointer shown " + (pointer != null && pointer.activeSelf));
        }
    }
}
