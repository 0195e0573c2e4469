using System;
using UnityEngine;

namespace torrelio.ui.mazemilitia
{
    /// <summary>
    /// A delayed local rotation of a UI element (UIAnimation), in Euler angles; currentRotation is
    /// where it is reset to.
    /// </summary>
    [Serializable]
    public class RotationAnimationParameters
    {
        public GameObject uiElement;
        public Vector3 destinationRotation;
        public Vector3 currentRotation;
        public float rotationAnimationTime;
        public float rAnimationStartDelay;
        public LeanTweenType rotationTweenType;
    }
}
