/*
 * Spins the loading image every frame and lets callers change its message.
 */
using UnityEngine;
using UnityEngine.UI;

namespace com.clans.UI
{
    public class LoadingImage : MonoBehaviour
    {
        public Image loadingImage;
        public Text loadingText;
        public float speed = 0.25f;

        void Update()
        {
            // Rotates clockwise by speed degrees per second. With the default of 0.25, a full turn
            // takes 360 / 0.25 = 1440 seconds.
            loadingImage.transform.Rotate(0, 0, -Time.deltaTime * speed);
        }

        public void SetLoadingText(string message)
        {
            loadingText.text = message;
        }
    }
}
