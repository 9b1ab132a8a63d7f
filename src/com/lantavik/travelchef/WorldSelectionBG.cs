/*
 * Switches the plane and back button objects on and off, and tints the background image with the
 * given world's selectionBGColor. Each method uses its own assigned reference.
 */
using UnityEngine;
using UnityEngine.UI;

namespace com.lantavik.travelchef
{
    /// <summary>
    /// Background of the world selection: plane, back button and the world's colour.
    /// </summary>
    public class WorldSelectionBG : MonoBehaviour
    {
        public GameObject plane;
        public GameObject backButton;
        public Image background;

        public void ShowPlane()
        {
            plane.SetActive(true);
        }

        public void HidePlane()
        {
            plane.SetActive(false);
        }

        public void ShowBackButton()
        {
            backButton.SetActive(true);
        }

        public void HideBackButton()
        {
            backButton.SetActive(false);
        }

        public void SetWorldInstant(WorldScriptableObject world)
        {
            background.color = world.selectionBGColor;
        }

        public void SetWorldTransition(WorldScriptableObject world)
        {
            background.color = world.selectionBGColor;
        }
    }
}
