using UnityEngine;

namespace com.lantavik.ui
{
    /// <summary>
    /// Marks a part that its GenericModal shows and hides.
    /// </summary>
    public class GenericModalChild : MonoBehaviour
    {
    }
}
