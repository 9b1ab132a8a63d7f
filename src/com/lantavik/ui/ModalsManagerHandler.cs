/*
 * Opens the first modal in the array whose object name matches exactly, with no open action. It
 * wraps the close callback and drops the success flag. Null entries are skipped, and an unknown
 * name logs a warning and opens nothing.
 */
using UnityEngine;
using UnityEngine.Events;

namespace com.lantavik.ui
{
    /// <summary>
    /// Opens modals by the name of their object.
    /// </summary>
    public class ModalsManagerHandler : MonoBehaviour
    {
        public GenericModal[] modals;

        public void OpenModal(string modalName, UnityAction onClose)
        {
            foreach (GenericModal modal in modals)
            {
                if (modal != null && modal.gameObject.name == modalName)
                {
                    modal.ModalOpen(null, (bool success) =>
                    {
                        if (onClose != null)
                        {
                            onClose();
                        }
                    });
                    return;
                }
            }
            Debug.LogWarning("ModalsManagerHandler: modal not found " + modalName);
        }
    }
}
