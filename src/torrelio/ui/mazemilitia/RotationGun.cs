/*
 * Spins a menu model around its vertical axis every frame. The spin runs at 30 degrees per second,
 * and its direction depends on the sign of the horizontal input axis. An extra turn proportional
 * to the axis and the screen aspect ratio is added on top. The aspect ratio is computed once in
 * Start.
 */
using UnityEngine;
namespace torrelio.ui.mazemilitia
{
    public class RotationGun : MonoBehaviour
    {
        float width;
        float hight;
        float Ratio;
        float RSpeed = 30f;

        // Use this for initialization
        void Start()
        {
            width = Screen.width;
            hight = Screen.height;
            Ratio = width / hight;
        }

        // Update is called once per frame
        void Update()
        {
            if (CnControls.CnInputManager.GetAxis("Horizontal") >= 0)
            {
                transform.Rotate(0, -RSpeed * Time.deltaTime, 0);
            }
            if (CnControls.CnInputManager.GetAxis("Horizontal") < 0)
            {
                transform.Rotate(0, RSpeed * Time.deltaTime, 0);
            }

            // On a 1920×1080 screen the Ratio is about 1.78. A full-right axis of 1 at 60 fps
            // therefore adds about 1 × 1.78 × 0.0167 × 1.2 ≈ 0.036 degrees to the turn.
            float axis = CnControls.CnInputManager.GetAxis("Horizontal") * Ratio * Time.deltaTime * 1.2f;
            transform.eulerAngles += new Vector3(0, -axis, 0);
        }
    }
}
