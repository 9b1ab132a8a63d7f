/*
 * Opens the GenericModal found on its own object in Awake, which replaces any assigned value. It
 * can first credit one supply box, both to the spendable total and to the collected counter. It
 * can also close the modal after autoCloseSeconds of real time, so a timeScale of 0 does not hold
 * it open.
 */
using System.Collections;
using UnityEngine;

namespace com.lantavik.travelchef
{
    /// <summary>
    /// Confirmation shown after a watched video; it grants the supply box reward.
    /// </summary>
    public class TCViewedVideoModal : MonoBehaviour
    {
        public GenericModal modal;
        public float autoCloseSeconds = 2f;

        void Awake()
        {
            modal = GetComponent<GenericModal>();
        }

        public void OpenModal(bool addSupplyBox, bool autoClose)
        {
            if (addSupplyBox)
            {
                TCPlayerPrefs prefs = TravelChefGameManager.instance.GetPlayerPrefs();
                prefs.PlayerTotalSupplyBoxes += 1;
                prefs.playerSupplyBoxesCollected.count += 1;
            }
            modal.DoModalOpen();
            if (autoClose)
            {
                StartCoroutine(AutoCloseCoroutine());
            }
        }

        private IEnumerator AutoCloseCoroutine()
        {
            yield return new WaitForSecondsRealtime(autoCloseSeconds);
            modal.DoModalCloseForced();
        }
    }
}
