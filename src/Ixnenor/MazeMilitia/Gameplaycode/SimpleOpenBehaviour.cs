/*
 * Swings a single gate leaf open by a quarter turn and snaps it back. The constructor records the
 * leaf's starting local rotation. OpenGate tweens the leaf and, on completion, disables the
 * collider found in its children. ResetGate restores the rotation, re-enables that collider and
 * clears the opening flag.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class SimpleOpenBehaviour : IGateOpenBehaviour
    {
        private Quaternion _startingLocalRotation;
        private bool _isGateOpening;

        public SimpleOpenBehaviour(GateController gateController)
        {
            _startingLocalRotation = gateController.gateDoors.localRotation;
        }

        private void EnableDoorCollider(bool isEnabled, GateController gateController)
        {
            gateController.gateDoors.GetComponentInChildren<Collider>().enabled = isEnabled;
        }

        public void OpenGate(GateController gateController)
        {
            if (!_isGateOpening)
            {
                _isGateOpening = true;
                // The target is relative to the current angles: local Euler angles of (0, 30, 0)
                // tween to (0, -60, 0).
                LeanTween.rotateLocal(gateController.gateDoors.gameObject, gateController.gateDoors.localEulerAngles + new Vector3(0, -90, 0), gateController.timeToOpen)
                    .setEase(LeanTweenType.easeInOutSine).setOnComplete(() =>
                    {
                        EnableDoorCollider(false, gateController);
                        _isGateOpening = false;
                    });
            }
        }



        public void ResetGate(GateController gateController)
        {
            LeanTween.cancel(gateController.gateDoors.gameObject);
            gateController.gateDoors.localRotation = _startingLocalRotation;
            EnableDoorCollider(true, gateController);
            _isGateOpening= false;
        }
    }
}
