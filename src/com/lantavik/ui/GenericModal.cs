/*
 * Opening sets the flags, fires onOpenStart, runs a GenericModalInitializer on the same object if
 * there is one, activates every GenericModalChild below the modal, and fires onOpenComplete. A
 * forced close fires onCloseStart, closes any open linked modals first, hides the children, and
 * runs the close callback from ModalOpen once with false. MakeInvisible hides the children without
 * closing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace com.lantavik.ui
{
    /// <summary>
    /// Opens and closes by showing and hiding its GenericModalChild objects; its own object stays
    /// active so the modal scripts on it can run coroutines.
    /// </summary>
    public class GenericModal : MonoBehaviour
    {
        public List<GenericModal> linkedGenericModals = new List<GenericModal>();
        public UnityEvent onOpenStart = new UnityEvent();
        public UnityEvent onOpenComplete = new UnityEvent();
        public UnityEvent onCloseStart = new UnityEvent();
        public bool isOpen;
        public bool isInvisible;

        private UnityAction<bool> onClose;

        public void ModalOpen(UnityAction onOpen, UnityAction<bool> onClose)
        {
            // Each call replaces the stored callback, so opening again before a close drops the
            // earlier one.
            this.onClose = onClose;
            if (onOpen != null)
            {
                onOpen();
            }
            DoModalOpen();
        }

        public void DoModalOpen()
        {
            isOpen = true;
            // Opening always clears invisibility, and calling it on an open modal runs the
            // initializer again.
            isInvisible = false;
            onOpenStart.Invoke();

            GenericModalInitializer initializer = GetComponent<GenericModalInitializer>();
            if (initializer != null)
            {
                initializer.Initialize();
            }

            SetChildrenActive(true);
            onOpenComplete.Invoke();
        }

        public void DoModalCloseForced()
        {
            onCloseStart.Invoke();

            // Linked modals that are already closed are skipped.
            foreach (GenericModal linked in linkedGenericModals)
            {
                if (linked != null && linked.isOpen)
                {
                    linked.DoModalCloseForced();
                }
            }

            SetChildrenActive(false);
            isOpen = false;

            // Cleared before the call, so the callback runs once even if it reopens the modal.
            UnityAction<bool> callback = onClose;
            onClose = null;
            if (callback != null)
            {
                callback(false);
            }
        }

        public void ResetModal()
        {
            isOpen = false;
            isInvisible = false;
            SetChildrenActive(false);
        }

        public void MakeInvisible()
        {
            isInvisible = true;
            SetChildrenActive(false);
        }

        public void MakeVisible()
        {
            isInvisible = false;
            // While the modal is closed, its children stay hidden.
            SetChildrenActive(isOpen);
        }

        private void SetChildrenActive(bool active)
        {
            // Passing true also finds inactive children, which is what lets a hidden modal show
            // them again.
            foreach (GenericModalChild child in GetComponentsInChildren<GenericModalChild>(true))
            {
                // Never this modal's own object.
                if (child.gameObject != gameObject)
                {
                    child.gameObject.SetActive(active);
                }
            }
        }
    }
}
