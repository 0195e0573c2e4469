/*
 * Turns a menu player model with the horizontal input axis. A steady 30 degrees per second is
 * applied while the axis is non-zero. An extra input-driven offset is accumulated and then eased
 * back toward zero, so the model keeps turning briefly after the input is released.
 */
using UnityEngine;

namespace torrelio.ui.mazemilitia
{
    public class RotationPlayer : MonoBehaviour
    {
        float width;
        float hight;
        float Ratio;
        float RSpeed = 30f;
        float areVelocity;
        float cumulativeAxis;
        string horizontalString = "Horizontal";

        // Use this for initialization
        void Start()
        {
            width = Screen.width;
            hight = Screen.height;
            // Both sizes are stored as floats, so this is true division rather than integer
            // division.
            Ratio = width / hight;
        }

        // Update is called once per frame
        void Update()
        {
            if (CnControls.CnInputManager.GetAxis(horizontalString) > 0)
            {
                transform.Rotate(0, -RSpeed * Time.deltaTime, 0);
            }
            if (CnControls.CnInputManager.GetAxis(horizontalString) < 0)
            {
                transform.Rotate(0, RSpeed * Time.deltaTime, 0);
            }

            float axis = CnControls.CnInputManager.GetAxis(horizontalString) * Ratio * Time.deltaTime * 1.2f;
            // The offset grows with each frame's input and is applied in full before it is damped.
            cumulativeAxis += axis;


            transform.eulerAngles += new Vector3(0, -cumulativeAxis, 0);
            // SmoothDamp pulls the offset toward 0 with a smoothing time of 0.1 seconds.
            // areVelocity carries the damping speed between frames.
            cumulativeAxis = Mathf.SmoothDamp(cumulativeAxis, 0f, ref areVelocity, 0.1f);
        }
    }
}
