/*
 * Shows a randomly chosen sprite on a spinner image and keeps that image upright. A new sprite is
 * picked at Start and again each time the component is disabled, so the next showing may use a
 * different one. LateUpdate resets the image's world rotation every frame.
 */
using UnityEngine;
using UnityEngine.UI;

namespace com.lantavik.travelchef
{
    public class TCLoaderSpinnerIcon : MonoBehaviour
    {
        public Image image;
        public Sprite[] availableSprites;

        void Awake()
        {
            image = GetComponent<Image>();
        }

        void Start()
        {
            if (image != null && availableSprites.Length > 0)
            {
                image.sprite = availableSprites[Random.Range(0, availableSprites.Length)];
            }
        }

        void OnDisable()
        {
            Start();
        }

        void LateUpdate()
        {
            if (gameObject.activeInHierarchy && isActiveAndEnabled && image != null)
            {
                image.gameObject.transform.rotation = Quaternion.identity;
            }
        }
    }
}
