using UnityEngine;

namespace com.lantavik.ui
{
    /// <summary>
    /// Called by the GenericModal on the same object each time it opens.
    /// </summary>
    public abstract class GenericModalInitializer : MonoBehaviour
    {
        public abstract void Initialize();
    }
}
