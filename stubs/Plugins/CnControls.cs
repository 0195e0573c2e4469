// Stand-in for CN Controls (CnControls): virtual axes and buttons by name, whose values are the touch input the host or a test sets.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CnControls
{
    public static class CnInputManager
    {
        private class Button
        {
            public bool Pressed;
            public bool PendingDown;
            public int DownFrame = -1;
        }

        private static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();
        private static readonly Dictionary<string, Button> Buttons = new Dictionary<string, Button>();

        // Stand-in only: the host/tests feed the touch controls here.
        public static void SetAxis(string axisName, float value)
        {
            Axes[axisName] = value;
        }

        public static void SetButton(string buttonName, bool pressed)
        {
            Button button = ButtonOf(buttonName);
            if (button.Pressed == pressed) return;
            button.Pressed = pressed;
            if (pressed) button.PendingDown = true;
        }

        // Stand-in only: releases every control.
        public static void Clear()
        {
            Axes.Clear();
            Buttons.Clear();
        }

        public static float GetAxis(string axisName)
        {
            float value;
            return Axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        public static bool GetButton(string buttonName)
        {
            return ButtonOf(buttonName).Pressed;
        }

        // A press counts during the first frame in which it is read.
        public static bool GetButtonDown(string buttonName)
        {
            Button button = ButtonOf(buttonName);
            if (button.PendingDown)
            {
                button.PendingDown = false;
                button.DownFrame = Time.frameCount;
            }
            return button.DownFrame == Time.frameCount;
        }

        // The fire buttons: true while the button is held (callers pair it with Input.GetKey).
        public static bool GetButtonClick(string buttonName)
        {
            return GetButton(buttonName) || GetButtonDown(buttonName);
        }

        private static Button ButtonOf(string buttonName)
        {
            Button button;
            if (!Buttons.TryGetValue(buttonName, out button))
            {
                button = new Button();
                Buttons[buttonName] = button;
            }
            return button;
        }
    }

    // The on-screen movement stick; its touches come from the host, so it raises pointer events and resets on request.
    public class SensitiveJoystick : MonoBehaviour
    {
        public string HorizontalAxisName = "CnHorizontal";
        public string VerticalAxisName = "CnVertical";
        public event Action pointerDown;
        public event Action pointerUp;

        // Stand-in only: a touch on the stick moves its axes.
        public void Press(Vector2 direction)
        {
            CnInputManager.SetAxis(HorizontalAxisName, direction.x);
            CnInputManager.SetAxis(VerticalAxisName, direction.y);
            if (pointerDown != null) pointerDown();
        }

        public void Release()
        {
            ResetPositions();
            if (pointerUp != null) pointerUp();
        }

        public void ResetPositions()
        {
            CnInputManager.SetAxis(HorizontalAxisName, 0f);
            CnInputManager.SetAxis(VerticalAxisName, 0f);
        }

        private void OnDisable()
        {
            ResetPositions();
        }
    }

    // The rotation touchpad.
    public class TouchpadWithJoystickControls : MonoBehaviour
    {
        public string HorizontalAxisName = "CnHorizontal1";
        public string VerticalAxisName = "CnVertical1";

        public void ResetPositions()
        {
            CnInputManager.SetAxis(HorizontalAxisName, 0f);
            CnInputManager.SetAxis(VerticalAxisName, 0f);
        }

        private void OnDisable()
        {
            ResetPositions();
        }
    }
}
