using System;
using UnityEngine;

namespace torrelio.ui.mazemilitia
{
    /// <summary>
    /// A delayed local move of a UI element (UIAnimation); currentPosition is where it is reset to.
    /// </summary>
    [Serializable]
    public class PositionAnimationParameters
    {
        public GameObject uiElement;
        public Vector3 destinationPosition;
        public Vector3 currentPosition;
        public float positionAnimationTime;
        public float pAnimationStartDelay;
        public LeanTweenType positionTweenType;
    }
}
