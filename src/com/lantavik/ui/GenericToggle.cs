/*
 * Each Do method sets isOn and fires the matching event, even when the state does not change.
 */
using UnityEngine;
using UnityEngine.Events;

namespace com.lantavik.ui
{
    public class GenericToggle : MonoBehaviour
    {
        public UnityEvent onSwitchOn = new UnityEvent();
        public UnityEvent onSwitchOff = new UnityEvent();
        public bool isOn;

        public void DoSwitchOn()
        {
            isOn = true;
            onSwitchOn.Invoke();
        }

        public void DoSwitchOff()
        {
            isOn = false;
            onSwitchOff.Invoke();
        }
    }
}
