/*
 * Opens and resets a gate through a behaviour object chosen once in Awake from gateType. OpenGate
 * delegates to that behaviour, plays the configured sound through AudioManager and marks the gate
 * opened, so repeated calls do nothing until ResetGate runs. ResetGate asks the behaviour to undo
 * only if the gate was opened. It is subscribed to the game restart event two seconds after Start
 * begins and removed in OnDestroy.
 */
using UnityEngine;
using System.Collections;
using MovementEffects;
using System.Collections.Generic;


namespace Ixnenor.MazeMilitia.Gameplaycode
{

    public class GateController : MonobehaviorBase
    {
        /// <summary>
        /// The numeric values are explicit, so reordering the members won't change the values Unity
        /// has already stored for existing gates.
        /// </summary>
        public enum GateType
        {
            Simple = 0,
            SingleSlide = 1,
            DoubleSlide = 2,
            DoublePushDoor = 3
        }

        public float timeToOpen;
        #region variableDeclaration
        public GateType gateType;
        Quaternion _startingRotation;
        Rigidbody _rigidbody;
        Quaternion currentRotation;
        Quaternion targetRotation;
        public Transform gateDoors;
        public Transform leftDoor, rightDoor;
        /// <summary>
        /// Stays null if gateType holds a value no case matches, and OpenGate would then throw a
        /// NullReferenceException.
        /// </summary>
        public IGateOpenBehaviour gateOpenBehaviour;
        public string gateOpenSoundName;
        bool isGateOpened;
        #endregion
        public void OpenGate()
        {
            if (!isGateOpened)
            {
                DebugHelper.Log("Rotating Gate", GetType().Name);
                gateOpenBehaviour.OpenGate(this);
                // A null or empty sound name skips the sound; the gate still opens.
                if (!string.IsNullOrEmpty(gateOpenSoundName))
                    AudioManager.Instance.PlaySFX(gateOpenSoundName);
                isGateOpened = true;
            }
        }

        public void ResetGate()
        {
            if (isGateOpened)
            {
                gateOpenBehaviour.ResetGate(this);
            }
            // Cleared unconditionally, so resetting a closed gate only confirms the closed state.
            isGateOpened = false;
        }
        #region UnityFunctions
        void SetGateOpenBehaviour()
        {

            switch (gateType)
            {
                case GateType.Simple:

                    gateOpenBehaviour = new SimpleOpenBehaviour(this);
                    break;
                case GateType.SingleSlide:
                    gateOpenBehaviour = new SingleSlideOpenBehaviour(this);
                    break;
                case GateType.DoubleSlide:
                    gateOpenBehaviour = new DoubleSlideOpenBehaviour(this);
                    break;
                case GateType.DoublePushDoor:
                    gateOpenBehaviour = new DoublePushDoorOpenBehaviour(this);
                    break;
            }
        }

        public void Awake()
        {
            SetGateOpenBehaviour();
        }

        IEnumerator Start()
        {
            yield return new WaitForSeconds(2);
            GameManager.gameRestart += ResetGate;
        }

        void OnDestroy()
        {
            GameManager.gameRestart -= ResetGate;
        }

        IEnumerator<float> RotateGate(float angle)
        {
            currentRotation = myTransform.rotation;
            targetRotation = Quaternion.Euler(0, -angle, 0) * currentRotation;
            float i = 0;
            while (i < 1)
            {
                myTransform.rotation = Quaternion.Lerp(currentRotation, targetRotation, i);
                yield return 0;
                i += Time.deltaTime / timeToOpen;
            }
        }
        #endregion
    }
}
